/*
 * Builds the scrolling list of achievement rows, keeps their IDs and texts in step with the list
 * order, and scrolls to the level the player should look at. Start creates the groups and does the
 * first reload, and later enables reload again. Claiming a row refreshes the coin label through
 * refreshCoinsInAchievements.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AchievementsControllerView : MonoBehaviour
{
    public Text totalCoins;
    public Text maxDistance;
    public string[] achievementTextKeys;

    public System.Collections.Generic.List<AchievementEntry> achievementEntryList;
    [Space]
    public GameObject achievementGroup;

    [Space]
    public GameObject achievCanvasItems;
    /// <summary>
    /// Vertical spacing between groups; the scroll math below divides by a fixed 4149 that does not
    /// change with it.
    /// </summary>
    public int groupHeight = 461;

    public ScrollRect achievScrollRect;
    public RectTransform achievScrollContent;

    private bool firstRun = true;

    private int firstUnclaimedLevel = -1;

    private void OnEnable()
    {
        achievCanvasItems.SetActive(true);
        StartCoroutine(ShowAchievementsCoroutine());

        // Unity calls OnEnable before Start on the first activation, before the list has been
        // built, so Start does that first reload instead.
        if (!firstRun)
        {
            reloadAllAchievementEntries();
        }


        MainController.i.HideDimm(1.5f, () => { });
    }

    private void OnDisable()
    {
        achievCanvasItems.SetActive(false);
    }

    private void Start()
    {
        achievScrollContent.sizeDelta = new Vector2(achievScrollContent.sizeDelta.x, 10 * groupHeight);

        // The loop starts at 1, so nine copies are added, each placed ii * groupHeight below the
        // original. Each copy's first three children are appended in order, and the reload then
        // sets each row's ID to its list index.
        for (int ii = 1; ii < 10; ++ii)
        {
            RectTransform newGroup = Instantiate(achievementGroup, achievScrollContent, false).GetComponent<RectTransform>();

            newGroup.localPosition -= new Vector3(0, ii * groupHeight, 0);

            achievementEntryList.Add(newGroup.GetChild(0).GetComponent<AchievementEntry>());
            achievementEntryList.Add(newGroup.GetChild(1).GetComponent<AchievementEntry>());
            achievementEntryList.Add(newGroup.GetChild(2).GetComponent<AchievementEntry>());
        }

        reloadAllAchievementEntries();

        firstRun = false;
    }

    private void reloadAllAchievementEntries()
    {
        firstUnclaimedLevel = -1;
        for (int ii = 0; ii < achievementEntryList.Count; ++ii)
        {
            achievementEntryList[ii].localizedText.localizedKey = achievementTextKeys[ii];
            achievementEntryList[ii].ID = ii;
            if (achievementEntryList[ii].reloadAchievementEntry() && firstUnclaimedLevel == -1)
            {
                // Zero-based level of the first claimable row, e.g. ID 4 gives 1.
                firstUnclaimedLevel = ii / 3;
            }
        }

        // set the scroll view to last or last unclaimed level
        for (int ii = 1; ii < 11; ++ii)
        {
            if (PlayerController.Data.achievementsLevel == ii)
            {
                if (firstUnclaimedLevel == -1)
                {
                    // A verticalNormalizedPosition of 1 is the top; e.g. level 4 with nothing to
                    // claim and a groupHeight of 461 gives 1 - 3 * 461 / 4149 ≈ 0.667.
                    achievScrollRect.verticalNormalizedPosition = 1 - ((ii - 1f) * groupHeight) / (4149f);
                }
                else
                {
                    achievScrollRect.verticalNormalizedPosition = 1 - ((firstUnclaimedLevel * groupHeight)) / (4149f);
                }

                Debug.Log("Scroll pos: " + achievScrollRect.verticalNormalizedPosition);

                // Child 3 of each group is shown only on the current level's group.
                achievScrollContent.GetChild(ii - 1).GetChild(3).gameObject.SetActive(true);
            }
            else
            {
                achievScrollContent.GetChild(ii - 1).GetChild(3).gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator ShowAchievementsCoroutine()
    {
        refreshCoinsInAchievements();

        maxDistance.text = "" + PlayerController.Data.maxScore;
        yield return new WaitForSeconds(.5f);
    }

    public void refreshCoinsInAchievements()
    {
        totalCoins.text = "" + PlayerController.Data.coins;
    }
}
