/*
 * Animates the main menu in and out. Each time the object is enabled, a coroutine waits until
 * PlayerController.Data exists, fills the coin and best-score labels, and rewinds the item paths
 * and background tweens to their start. It then resets the background transform, reports maxed
 * upgrades to AchievementsController and shows or hides the new-achievement badge. HideMainMenu
 * plays the item paths forward, and the background move and scale follow 0.15 s later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MenuWorldController : MonoBehaviour
{
    //OVLADANIE UI
    public DOTweenPath[] menuItemPaths;

    [Space]
    public DOTweenPath moveBackgroundPath;
    public DOTweenAnimation scaleBackground;
    [Space]
    public GameObject menuCanvasItems;
    public Text totalCoins;
    public Text maxScore;

    [Space]
    public Image soundsImage;
    public Sprite soundsOnSprite;
    public Sprite soundsOffSprite;

    [Space]
    public RectTransform newAchievementImage;

    public GameDialog exitDialog;

    public GameObject enemyPreCache;

    /// <summary>
    /// OnEnable runs each time MainController activates the menu again, so the labels and tweens
    /// are refreshed on every return.
    /// </summary>
    private void OnEnable()
    {
        menuCanvasItems.SetActive(true);
        StartCoroutine(ShowMainMenuCoroutine());
    }

    private void OnDisable()
    {
        // The reference can already be gone while objects are being torn down.
        if (menuCanvasItems == null)
            return;
        menuCanvasItems.SetActive(false);
    }

    private void Start()
    {
        SoundManager.i.playMenuMusic();
        if(enemyPreCache != null)
            DestroyImmediate(enemyPreCache);
    }

    IEnumerator ShowMainMenuCoroutine()
    {
        Debug.Log("ShowMainMenuCoroutine");
        yield return new WaitForEndOfFrame();

        // Polls once per frame until PlayerController.Awake has assigned Data.
        while (PlayerController.Data == null)
        {
            yield return new WaitForEndOfFrame();
        }

        totalCoins.text = PlayerController.Data.coins + "";
        maxScore.text = PlayerController.Data.maxScore + "";

        for (int i = 0; i < menuItemPaths.Length; i++)
        {
            menuItemPaths[i].DORewind();
        }
        moveBackgroundPath.DORewind();
        scaleBackground.DORewind();

        // After the rewinds, the background scale and position are also set back to fixed starting
        // values.
        moveBackgroundPath.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        moveBackgroundPath.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 2.5f);

        //ACHIEVMENT UPGRADE



        if (PlayerController.Data.livesUpgradeLevel - 1 >= ShopController.livesSteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_LIVES);
        }
        if (PlayerController.Data.immortalityUpgradeLevel >= ShopController.immortalitySteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_IMMORTALITY);
        }
        if (PlayerController.Data.doubleCoinsUpgradeLevel >= ShopController.doubleCoinsSteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS);
        }
        // When all three upgrades are maxed, UPGRADE_ALL is reported along with 5000 toward
        // SPEND_COINS. These checks run on every menu show.
        if (PlayerController.Data.doubleCoinsUpgradeLevel >= ShopController.doubleCoinsSteps && PlayerController.Data.immortalityUpgradeLevel >= ShopController.immortalitySteps && PlayerController.Data.livesUpgradeLevel - 1 >= ShopController.livesSteps)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_ALL);
            AchievementsController.i.processAchievement(5000, AchievementsController.AchievementType.SPEND_COINS);
        }
        checkNewAchievement();
    }

    public void HideMainMenu(bool stopMenuMusic = false)
    {
        if (stopMenuMusic)
        {
            SoundManager.i.stopMenuMusic();
        }
        StartCoroutine(HideMainMenuCoroutine());
    }

    IEnumerator HideMainMenuCoroutine()
    {
        for (int i = 0; i < menuItemPaths.Length; i++)
        {
            menuItemPaths[i].DOPlay();
        }
        yield return new WaitForSeconds(0.15f);
        moveBackgroundPath.DOPlay();
        scaleBackground.DOPlay();
    }

    /// <summary>
    /// The badge scales up if any achievement is achieved but not yet claimed, and shrinks to 0
    /// otherwise.
    /// </summary>
    void checkNewAchievement()
    {
        for (int i = 0; i < PlayerController.Data.achievements.Count; i++)
        {
            if (PlayerController.Data.achievements[i].achieved && !PlayerController.Data.achievements[i].claimed)
            {
                newAchievementImage.DOScale(1, 0.15f);
                return;
            }
        }
        newAchievementImage.DOScale(0, 0.15f);
    }
}
