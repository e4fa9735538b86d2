/*
 * Renders one achievement row from the saved player data and lets the player claim its reward.
 * Awake wires the claim button to the controller. reloadAchievementEntry restyles the row from the
 * achievement stored at index ID, as claimed, claimable or not yet achieved, and as locked or
 * unlocked by level. The view assigns ID before calling reload, so ID must match the index in
 * PlayerController.Data.achievements.
 */
using DG.Tweening;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

public class AchievementEntry : MonoBehaviour
{
    public int ID;
    public Button claimBtn;
    public Sprite disabledBtnImage;
    public Sprite enabledBtnImage;
    public Image backgroundBtnImage;
    public Image buttonGlow;
    public Image coinImage;
    public LocalizedText localizedText;
    public Text reward;
    public Text progress;
    private Color unlockedColor;


    private void Awake()
    {
        // Order matters: the claim flags the achievement and adds coins, then the row is redrawn
        // and the coin label refreshed, and only then is the player data saved.
        claimBtn.onClick.AddListener(() =>
        {
            AchievementsController.i.claimAchievement(ID);
            reloadAchievementEntry();
            MainController.i.achievementsControllerView.refreshCoinsInAchievements();
            PlayerController.Save();
        });
        // Cyan tint applied to the texts of claimed rows.
        unlockedColor = new Color(55f / 255f, 236f / 255f, 253f / 255f, 1f);
    }

    // reload all graphics objects on stored sprite
    //returns true only if there is any unclaimed achievement (i.e. somewhere scroll to this level)
    public bool reloadAchievementEntry()
    {
        AchievementsController.Achievement achievement = PlayerController.Data.achievements[ID];

        if (achievement.claimed)
        {
            // The button shrinks to zero over 0.1 seconds and is deactivated only when the tween
            // completes; nothing in this method reactivates it.
            claimBtn.transform.DOScale(0, 0.1f).OnComplete(() => { claimBtn.gameObject.SetActive(false); });
            backgroundBtnImage.gameObject.SetActive(false);
            coinImage.gameObject.SetActive(false);
            buttonGlow.gameObject.SetActive(false);
            reward.color = unlockedColor;
            progress.color = unlockedColor;
            localizedText.textObject.color = unlockedColor;
            reward.text = "✔";
            progress.text = achievement.value + "/" + achievement.goal;
        }
        else
        {
            // Achieved but unclaimed: a full-opacity button with glow, the only branch that makes
            // the button interactable.
            if (achievement.achieved)
            {
                backgroundBtnImage.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
                claimBtn.image.color = new Color(255f / 255f, 255f / 255f, 255f / 255f);
                claimBtn.image.sprite = enabledBtnImage;
                buttonGlow.gameObject.SetActive(true);
                claimBtn.interactable = true;
            }
            else
            {
                backgroundBtnImage.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 0.25f);
                claimBtn.image.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 0.25f);
                claimBtn.image.sprite = disabledBtnImage;
                buttonGlow.gameObject.SetActive(false);
                claimBtn.interactable = false;
            }

            reward.text = "" + achievement.reward;
            progress.text = achievement.value + "/" + achievement.goal;
        }

        // There are three entries per level, so a row is unlocked when achievementsLevel * 3 > ID;
        // e.g. at level 2, IDs 0 to 5 pass and ID 6, the first row of level 3, falls to the grey
        // branch.
        if (PlayerController.Data.achievementsLevel * 3 > ID && achievement.claimed)
        {
            reward.color = unlockedColor;
            progress.color = unlockedColor;
            localizedText.textObject.color = unlockedColor;
        }
        else if (PlayerController.Data.achievementsLevel * 3 > ID)
        {
            reward.color = Color.white;
            progress.color = Color.white;
            localizedText.textObject.color = Color.white;
        }
        else
        {
            coinImage.color = new Color(75f / 255f, 75f / 255f, 75f / 255f);
            reward.color = new Color(75f / 255f, 75f / 255f, 75f / 255f);
            progress.color = new Color(75f / 255f, 75f / 255f, 75f / 255f);
            localizedText.textObject.color = new Color(75f / 255f, 75f / 255f, 75f / 255f);
        }

        // True for a claimable row; the view uses this to find the first level to scroll to.
        return achievement.achieved && !achievement.claimed;
    }
}
