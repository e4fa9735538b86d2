/*
 * Runs the upgrade shop screen, where coins buy three upgrades: immortality, double coins and
 * lives. Every read and write goes through the shared PlayerController.Data record, and each
 * purchase is stored with PlayerController.Save. Opening the shop shows its canvas items, fills in
 * the coin and best-distance labels, and lights a glow on each upgrade the player can afford. Each
 * purchase handler charges the price, raises the level, redraws all bars and price labels through
 * reloadAllBars, then works out the glows again. When a level reaches its cap, reloadAllBars swaps
 * the button for claimed text and reports upgrade achievements.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ShopController : MonoBehaviour
{
    /// <summary>
    /// Level caps for each upgrade. They are static, so every shop instance shares them and Unity's
    /// inspector does not serialize them.
    /// </summary>
    [Space]
    public static int immortalitySteps = 5;
    public static int doubleCoinsSteps = 5;
    public static int livesSteps = 3;

    public Text totalCoins;
    public Text maxDistance;

    [Space]
    public Text immortalityPriceText;
    public Text doubleCoinsPriceText;
    public Text livesPriceText;

    [Space]
    public RectTransform immortalityBar;
    public RectTransform doubleCoinsBar;
    public RectTransform livesBar;
    [Space]
    public Sprite immortalityBarSprite;

    [Space]
    public GameObject[] glow;
    [Space]
    public GameObject immortalityBtn;
    public GameObject doubleCoinsBtn;
    public GameObject livesBtn;
    public GameObject immortalityBtnBg;
    public GameObject doubleCoinBtnBg;
    public GameObject liveBtnBg;
    /// <summary>
    /// Uses the same index order as glow: 0 immortality, 1 lives, 2 double coins.
    /// </summary>
    public GameObject[] claimedText;
    [Space]
    public GameObject shopCanvasItems;

    private void OnEnable()
    {
        shopCanvasItems.SetActive(true);
        StartCoroutine(ShowShopCoroutine());
        // Fades the dimming overlay out over 1.5 seconds; the completion callback does nothing.
        MainController.i.HideDimm(1.5f, () =>
        {

        });
        UpdateGlowStatus();
    }

    /// <summary>
    /// An upgrade's glow is on only when that upgrade is below its cap and its next price, read
    /// from the GameConfig table at the current level, is no more than the player's coins. Lives is
    /// checked against a literal cap of 3 rather than livesSteps.
    /// </summary>
    private void UpdateGlowStatus()
    {

        if (PlayerController.Data.immortalityUpgradeLevel < immortalitySteps && GameConfig.immortalityUpgradePrices[PlayerController.Data.immortalityUpgradeLevel] <= PlayerController.Data.coins)
        {

            glow[0].SetActive(true);
        }
        else
        {
            glow[0].SetActive(false);
        }
        if (PlayerController.Data.livesUpgradeLevel < 3 && GameConfig.livesUpgradePrices[PlayerController.Data.livesUpgradeLevel] <= PlayerController.Data.coins)
        {

            glow[1].SetActive(true);
        }
        else
        {
            glow[1].SetActive(false);
        }
        if (PlayerController.Data.doubleCoinsUpgradeLevel < doubleCoinsSteps && GameConfig.doubleCoinsUpgradePrices[PlayerController.Data.doubleCoinsUpgradeLevel] <= PlayerController.Data.coins)
        {

            glow[2].SetActive(true);
        }
        else
        {
            glow[2].SetActive(false);
        }
    }

    void Start()
    {
        // Runs once, on the first enable; later purchases redraw the bars themselves.
        reloadAllBars();
    }

    private void OnDisable()
    {
        shopCanvasItems.SetActive(false);
    }

    /// <summary>
    /// Fills the labels at once. The 0.5 second wait has nothing after it.
    /// </summary>
    IEnumerator ShowShopCoroutine()
    {
        totalCoins.text = PlayerController.Data.coins + "";
        maxDistance.text = PlayerController.Data.maxScore + "";
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// On a failed purchase, nothing is charged and the level does not change. The cap check below
    /// runs after either branch, so the bar sprite and glow stay right even when the screen already
    /// sits at max.
    /// </summary>
    public void OnImmortalityClicked()
    {
        // The price is looked up at the current level, which is the price of the next step.
        if (GameConfig.immortalityUpgradePrices[PlayerController.Data.immortalityUpgradeLevel] <= PlayerController.Data.coins)
        {
            substractAndReloadPrice(GameConfig.immortalityUpgradePrices[PlayerController.Data.immortalityUpgradeLevel]);
            PlayerController.Data.immortalityUpgradeLevel++;
            reloadAllBars();
            SoundManager.i.playUISound(SoundManager.UiSound.UPGRADE);
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_IMMORTALITY);
            PlayerController.Save();
        }
        else
        {
            // When the player cannot afford it, the price label shakes and flashes red for four
            // loops. DORewind then returns the label to its state before the tween, which clears
            // the red.
            immortalityPriceText.GetComponent<RectTransform>().DOShakePosition(0.15f, 2f, 180, 90);
            immortalityPriceText.DOColor(Color.red, 0.15f).SetLoops(4).OnComplete(() =>
            {
                immortalityPriceText.DORewind(true);
            });
        }

        // A capped bar is shown with immortalityBarSprite.
        if (PlayerController.Data.immortalityUpgradeLevel == immortalitySteps)
        {
            immortalityBar.GetComponent<Image>().sprite = immortalityBarSprite;
            glow[0].SetActive(false);
        }
        // Glows are worked out again from the new coin total, because a purchase can put other
        // upgrades out of reach.
        UpdateGlowStatus();
    }

    /// <summary>
    /// Works like OnImmortalityClicked, but the lives level counts from one. It is treated as maxed
    /// at 4, which fills all livesSteps (3) bar segments.
    /// </summary>
    public void OnLivesClicked()
    {
        if (GameConfig.livesUpgradePrices[PlayerController.Data.livesUpgradeLevel] <= PlayerController.Data.coins)
        {
            Debug.Log("A: " + (PlayerController.Data.livesUpgradeLevel - 1));
            substractAndReloadPrice(GameConfig.livesUpgradePrices[PlayerController.Data.livesUpgradeLevel]);
            PlayerController.Data.livesUpgradeLevel++;
            reloadAllBars();
            SoundManager.i.playUISound(SoundManager.UiSound.UPGRADE);
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_LIVES);
            PlayerController.Save();
        }
        else
        {
            livesPriceText.GetComponent<RectTransform>().DOShakePosition(0.15f, 2f, 180, 90);
            livesPriceText.DOColor(Color.red, 0.15f).SetLoops(4).OnComplete(() =>
            {
                livesPriceText.DORewind(true);
            });
        }
        // A lives level of 4 is the capped state: 4 - 1 = 3 = livesSteps.
        if (PlayerController.Data.livesUpgradeLevel == 4)
        {
            livesBar.GetComponent<Image>().sprite = immortalityBarSprite;
            glow[1].SetActive(false);
        }
        UpdateGlowStatus();
    }

    /// <summary>
    /// Works like OnImmortalityClicked, using the double-coins price table and doubleCoinsSteps.
    /// </summary>
    public void OnDoubleCoinsClicked()
    {
        if (GameConfig.doubleCoinsUpgradePrices[PlayerController.Data.doubleCoinsUpgradeLevel] <= PlayerController.Data.coins)
        {
            substractAndReloadPrice(GameConfig.doubleCoinsUpgradePrices[PlayerController.Data.doubleCoinsUpgradeLevel]);
            PlayerController.Data.doubleCoinsUpgradeLevel++;
            reloadAllBars();
            SoundManager.i.playUISound(SoundManager.UiSound.UPGRADE);
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS);
            PlayerController.Save();
        }
        else
        {
            doubleCoinsPriceText.GetComponent<RectTransform>().DOShakePosition(0.15f, 2f, 180, 90);
            doubleCoinsPriceText.DOColor(Color.red, 0.15f).SetLoops(4).OnComplete(() =>
            {
                doubleCoinsPriceText.DORewind(true);
            });

        }
        if (PlayerController.Data.doubleCoinsUpgradeLevel == doubleCoinsSteps)
        {
            doubleCoinsBar.GetComponent<Image>().sprite = immortalityBarSprite;
            glow[2].SetActive(false);
        }
        UpdateGlowStatus();
    }

    /// <summary>
    /// Full bar width in UI units at the cap.
    /// </summary>
    public float maxBarWidth = 322.3f;

    /// <summary>
    /// Sets the width to currentLevel / maxLevel of maxBarWidth and keeps the height. For example,
    /// level 2 of 5 gives 2 × (322.3 / 5) = 128.92. The resize tweens over 0.12 seconds.
    /// </summary>
    public void setBar(RectTransform bar, int currentLevel, int maxLevel)
    {
        Debug.Log("Current: " + currentLevel + " " + maxLevel);
        float oneLevelWidth = maxBarWidth / maxLevel;
        bar.DOSizeDelta(new Vector2(currentLevel * oneLevelWidth, bar.sizeDelta.y), 0.12f).SetEase(Ease.InOutBounce);
    }
    /// <summary>
    /// For each upgrade, this either hides the buy button and its background and shows the claimed
    /// text (when maxed), or writes the next price into the label. It then reports achievements.
    /// </summary>
    public void reloadAllBars()
    {
        setBar(immortalityBar, PlayerController.Data.immortalityUpgradeLevel, immortalitySteps);
        setBar(doubleCoinsBar, PlayerController.Data.doubleCoinsUpgradeLevel, doubleCoinsSteps);
        // Lives uses level - 1, so the starting lives level of 1 shows an empty bar.
        setBar(livesBar, PlayerController.Data.livesUpgradeLevel - 1, livesSteps);

        if (PlayerController.Data.doubleCoinsUpgradeLevel >= doubleCoinsSteps)
        {
            doubleCoinsBtn.SetActive(false);
            doubleCoinBtnBg.SetActive(false);
            claimedText[2].SetActive(true);
        }
        else
        {
            doubleCoinsPriceText.text = GameConfig.doubleCoinsUpgradePrices[PlayerController.Data.doubleCoinsUpgradeLevel] + "";
        }
        if (PlayerController.Data.immortalityUpgradeLevel >= immortalitySteps)
        {
            immortalityBtn.SetActive(false);
            immortalityBtnBg.SetActive(false);
            claimedText[0].SetActive(true);
        }
        else
        {
            immortalityPriceText.text = GameConfig.immortalityUpgradePrices[PlayerController.Data.immortalityUpgradeLevel] + "";
        }
        if (PlayerController.Data.livesUpgradeLevel - 1 >= livesSteps)
        {
            livesBtn.SetActive(false);
            liveBtnBg.SetActive(false);
            claimedText[1].SetActive(true);
        }
        else
        {
            livesPriceText.text = GameConfig.livesUpgradePrices[PlayerController.Data.livesUpgradeLevel] + "";
        }
        // Checks whether a button is hidden by its maxed state. activeInHierarchy is also false
        // when any parent is inactive, so these checks assume the shop hierarchy is active. They
        // run on every reload, so a maxed upgrade reports its achievement again each time.
        if (!livesBtn.activeInHierarchy)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_LIVES);
        }
        if (!immortalityBtn.activeInHierarchy)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_IMMORTALITY);
        }
        if (!doubleCoinsBtn.activeInHierarchy)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_DOUBLE_COINS);
        }
        if (!livesBtn.activeInHierarchy && !immortalityBtn.activeInHierarchy && !doubleCoinsBtn.activeInHierarchy)
        {
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.UPGRADE_ALL);
        }
    }

    /// <summary>
    /// Records the spend as an achievement with the price as its amount, takes the price from the
    /// coins, and updates the coin label. It does not save; the callers save after they raise the
    /// level.
    /// </summary>
    private void substractAndReloadPrice(int price)
    {
        AchievementsController.i.processAchievement(price, AchievementsController.AchievementType.SPEND_COINS);
        PlayerController.Data.coins -= price;
        totalCoins.text = PlayerController.Data.coins + "";
    }
}
