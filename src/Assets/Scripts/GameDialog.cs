/*
 * Slides one of three in-game dialogs (pause, continue, result) between a hidden and a visible
 * local position with DOTween and fades a dim image behind it. ShowDialog fills the texts for its
 * type from the shared game world state on MainController before the slide starts. When the slide
 * ends, a pause dialog freezes time, and a result dialog starts the result music and the
 * ResultAnimator coroutine. ResultAnimator brings the result rows in one after another, counts the
 * total score up frame by frame, then drops the stamp and enables the buttons. Update lets a touch
 * or left click end the count early through the skip flags. HideDialog reverses the slide and, for
 * a result dialog, moves the rows back up so the next show can animate them again.
 */
using DG.Tweening;
using SmartLocalization;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameDialog : MonoBehaviour
{

    public enum GameDialogType
    {
        PAUSE,
        RESULT,
        CONTINUE
    }
    /// <summary>
    /// Targets for the slide tweens; GameWorldController also snaps each dialog to hiddenPosition
    /// directly before a countdown.
    /// </summary>
    public Vector3 hiddenPosition;
    public Vector3 visiblePosition;

    /// <summary>
    /// Cached in Awake; ShowDialog and HideDialog tween it, so neither can run before Awake.
    /// </summary>
    private RectTransform t;

    public ParticleSystem particle;
    /// <summary>
    /// Set at the start of ShowDialog and cleared only at the end of the hide tween, so repeated
    /// show or hide calls while a tween runs are ignored by the guards.
    /// </summary>
    [Space]
    public bool dialogVisible;

    /// <summary>
    /// Chooses which branches run in ShowDialog, its completion callback and HideDialog; the fields
    /// under each header are read only for the matching type.
    /// </summary>
    public GameDialogType type;

    #region ContinueDialog
    [Space]
    [Header("Continue dialog only")]
    public Text continuePrice;
    public Text totalCoins;
    public Text totalCoins2;
    public Text plus;
    #endregion

    #region ResultDialog
    [Space]
    [Header("Result")]
    public Transform enemiesKilled;
    public Transform distanceRun;
    public Transform goldGained;
    public Transform totalGained;
    public Text enemiesKilledVal;
    public Text distanceRunVal;
    public Text goldGainedVal;
    public Text totalGainedVal;
    public Text stampText;
    public Transform stamp;
    #endregion
    #region ButtonsHolder
    [Space]
    public GameObject noButton;
    public GameObject yesButton;
    #endregion
    [Space]
    public Image dialogDim;

    [Space]
    public ParticleSystem[] fireParticles;

    private void Awake()
    {
        t = this.GetComponent<RectTransform>();
    }

    public void ShowDialog(float showDelay = 0f)
    {
        if (dialogVisible) return;
        dialogVisible = true;
        dialogDim.enabled = true;
        // Fades the dim to about 39% alpha over 0.1 s; HideDialog fades it back to 0 and then
        // disables it.
        dialogDim.DOFade(0.392f,0.1f).OnComplete(() =>
        {
        });
        PlayParticles();
        if (type == GameDialogType.CONTINUE)
        {
            Debug.Log("Continue");
            // The price is indexed by the number of continues already used in this run;
            // GameWorldController increases continueCount in rewind and resets it to 0 in
            // resetGameWorld.
            continuePrice.text = "" + GameConfig.continuePrices[MainController.i.gameWorldController.continueCount];
            totalCoins.text = PlayerController.Data.coins + " ";
            // Coins from the current run are not yet part of PlayerController.Data.coins, because
            // transferCoinsToPlayer adds them later, so they appear as a separate plus amount, and
            // only when there are any.
            if (MainController.i.gameWorldController.COINS_COLLECTED > 0)
            {
                totalCoins2.enabled = true;
                plus.enabled = true;
                totalCoins2.text = MainController.i.gameWorldController.COINS_COLLECTED + " ";
            }
            else
            {
                plus.enabled = false;
                totalCoins2.enabled = false;
            }
            // The yes button is shown when saved coins plus this run's coins cover the price. For
            // example, a price of 100 with 60 saved and 45 collected gives 105, so the button is
            // shown.
            if (GameConfig.continuePrices[MainController.i.gameWorldController.continueCount] <= PlayerController.Data.coins + MainController.i.gameWorldController.COINS_COLLECTED)
            {
                yesButton.SetActive(true);
            }
            else
            {
                yesButton.SetActive(false);
            }
        }
        if (type == GameDialogType.RESULT)
        {
            Debug.Log("Result");
            // Both buttons stay hidden until ResultAnimator finishes and enables them.
            yesButton.SetActive(false);
            noButton.SetActive(false);
            // Each kill is worth 5 points, the same weight as in the score formula below.
            enemiesKilledVal.text = MainController.i.gameWorldController.ENEMIES_KILLED + " x 5";
            distanceRunVal.text = "" + (int)MainController.i.gameWorldController.TOTAL_DISTANCE;
            goldGainedVal.text = "" + MainController.i.gameWorldController.COINS_COLLECTED;

            // A run without a bonus counts toward RUN_WITHOUT_BONUS as well as DISTANCE.
            if (!MainController.i.gameWorldController.usedBonus)
            {
                AchievementsController.i.processAchievement((int)MainController.i.gameWorldController.TOTAL_DISTANCE, AchievementsController.AchievementType.DISTANCE, AchievementsController.AchievementType.RUN_WITHOUT_BONUS);
            }
            else
            {
                AchievementsController.i.processAchievement((int)MainController.i.gameWorldController.TOTAL_DISTANCE, new AchievementsController.AchievementType[] { AchievementsController.AchievementType.DISTANCE });
            }



            // The score is recomputed only when wasSaved is false, and otherwise the existing
            // CURRENT_SCORE is kept. The flag is cleared right after, so it affects this one
            // result. For example, 10 kills, 250.7 m and 30 coins give 50 + 250 + 30 = 330.
            if (!MainController.i.wasSaved)
            {
                MainController.i.gameWorldController.CURRENT_SCORE = (MainController.i.gameWorldController.ENEMIES_KILLED * 5 + (int)MainController.i.gameWorldController.TOTAL_DISTANCE + MainController.i.gameWorldController.COINS_COLLECTED);
            }

            MainController.i.wasSaved = false;

            if (PlayerController.Data.maxScore < MainController.i.gameWorldController.CURRENT_SCORE) PlayerController.Data.maxScore = MainController.i.gameWorldController.CURRENT_SCORE;

            // The first matching rule picks the stamp text. So 45 kills gives NO_MERCY even at 400
            // m, and 25 kills at 350 m gives WHAT_A_THIEF rather than BRUTAL.
            if (MainController.i.gameWorldController.ENEMIES_KILLED > 40)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("NO_MERCY");
            }
            else if (MainController.i.gameWorldController.TOTAL_DISTANCE > 300f)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("WHAT_A_THIEF");
            }
            else if (MainController.i.gameWorldController.ENEMIES_KILLED > 20)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("BRUTAL");
            }
            else if (MainController.i.gameWorldController.noEnemyHits && MainController.i.gameWorldController.TOTAL_DISTANCE >= 100f)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("UNTOUCHABLE");
            }
            else if (MainController.i.gameWorldController.TOTAL_DISTANCE >= 100f)
            {
                stampText.text = LanguageManager.Instance.GetTextValue("EPIC");
            }
            else
            {
                stampText.text = LanguageManager.Instance.GetTextValue("GOOD");
            }

            // The total starts at 0 and ResultAnimator counts it up to CURRENT_SCORE.
            totalGainedVal.text = 0 + "";
        }
        // Time runs at normal speed during the slide. A pause dialog freezes it only in the
        // completion callback, once the dialog is in place.
        Time.timeScale = 1f;
        t.DOLocalMove(visiblePosition, 0.1f * Time.unscaledDeltaTime).SetDelay(showDelay).OnComplete(() =>
        {
            dialogVisible = true;
            if (type == GameDialogType.PAUSE) Time.timeScale = 0f;
            if (type == GameDialogType.RESULT)
            {
                SoundManager.i.playResultMusic();
                StartCoroutine(ResultAnimator());
            }
        });
    }

    public void HideDialog(System.Action onComplete = null)
    {
        if (!dialogVisible) return;
        dialogDim.DOFade(0f, 0.1f).OnStart(() =>
        {
            Debug.Log("Start Do Fade");
        }).OnComplete(() =>
        {
            dialogDim.enabled = false;
        });
        t.DOLocalMove(hiddenPosition, 0.1f).OnStart(() =>
        {
            Debug.Log("Start Do Move");
        }).OnComplete(() =>
        {
            StopParticles();
            // Each result row and its value are moved 1600 units along their own up axis and reset
            // to scale 1, so that the DOLocalMoveY calls in ResultAnimator bring them down again
            // on the next show.
            if (type == GameDialogType.RESULT)
            {
                enemiesKilled.Translate(new Vector3(0, 1600, 0));
                enemiesKilled.localScale = new Vector3(1, 1, 1);

                enemiesKilledVal.transform.Translate(new Vector3(0, 1600, 0));
                enemiesKilledVal.transform.localScale = new Vector3(1, 1, 1);

                distanceRun.Translate(new Vector3(0, 1600, 0));
                distanceRun.localScale = new Vector3(1, 1, 1);

                distanceRunVal.transform.Translate(new Vector3(0, 1600, 0));
                distanceRunVal.transform.localScale = new Vector3(1, 1, 1);

                goldGained.Translate(new Vector3(0, 1600, 0));
                goldGained.localScale = new Vector3(1, 1, 1);

                goldGainedVal.transform.Translate(new Vector3(0, 1600, 0));
                goldGainedVal.transform.localScale = new Vector3(1, 1, 1);

                stamp.transform.Translate(new Vector3(0, 1600, 0));
                stamp.transform.localScale = new Vector3(1, 1, 1);
            }
            t.localPosition = hiddenPosition;
            // onComplete runs before dialogVisible is cleared, so a call from it to ShowDialog on
            // this same dialog returns at the guard.
            onComplete?.Invoke();
            dialogVisible = false;
        });
    }

    /// <summary>
    /// Each row pair tweens to its target local Y and to scale 1 over 0.15 s. The 0.12 s waits
    /// between rows make consecutive tweens overlap, and a hit sound marks each row.
    /// </summary>
    private IEnumerator ResultAnimator()
    {
        enemiesKilled.DOLocalMoveY(133, 0.15f);
        enemiesKilled.DOScale(1, 0.15f);

        enemiesKilledVal.transform.DOLocalMoveY(133, 0.15f);
        enemiesKilledVal.transform.DOScale(1, 0.15f);

        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);
        distanceRun.DOLocalMoveY(52, 0.15f);
        distanceRun.DOScale(1, 0.15f);

        distanceRunVal.transform.DOLocalMoveY(52, 0.15f);
        distanceRunVal.transform.DOScale(1, 0.15f);
        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);
        goldGained.DOLocalMoveY(-32, 0.15f);
        goldGained.DOScale(1, 0.15f);

        goldGainedVal.transform.DOLocalMoveY(-32, 0.15f);
        goldGainedVal.transform.DOScale(1, 0.15f);
        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_123);
        totalGained.DOLocalMoveY(0, 0.15f);
        totalGained.DOScale(1, 0.15f);

        totalGainedVal.transform.DOLocalMoveY(0, 0.15f);
        totalGainedVal.transform.DOScale(1, 0.15f);
        yield return new WaitForSeconds(0.12f);
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_HIT_4);
        yield return new WaitForSeconds(0.1f);
        // The count aims to last about 2.9 s at the current frame rate: at 60 fps that is about
        // 174 steps, so a score of 870 adds 5 per frame. When the score is below the step count,
        // it instead adds 1 per frame for CURRENT_SCORE frames, and a score of 0 skips the loop.
        int maxSteps = (int)(2.9f / Time.deltaTime);
        float scoreDeltaInc = (float)MainController.i.gameWorldController.CURRENT_SCORE / maxSteps;
        float scoreVal = 0;
        if (scoreDeltaInc < 1)
        {
            scoreDeltaInc = 1;
            maxSteps = MainController.i.gameWorldController.CURRENT_SCORE;
        }
        SoundManager.i.playUISound(SoundManager.UiSound.SCORE_COUNT);
        // canSkip opens the window in which Update may set skip. After skip is set, the remaining
        // steps run without yielding and finish within the same frame.
        canSkip = true;
        for (int i = 0; i < maxSteps; i++)
        {
            scoreVal += scoreDeltaInc;
            totalGainedVal.text = ((int)scoreVal).ToString();
            if (!skip) yield return new WaitForEndOfFrame();
        }
        // Both flags are cleared so the next result count starts without a skip.
        canSkip = false;
        skip = false;

        SoundManager.i.stopScoreCountSound();
        // The final text comes straight from CURRENT_SCORE, since the accumulated float value may
        // differ from it after truncation.
        totalGainedVal.text = MainController.i.gameWorldController.CURRENT_SCORE + "";
        stamp.DOLocalMoveY(-537, 0.2f);
        // The stamp shrinks as it drops, and the particles, the stamp sound and the anchor shake
        // start only when the scale tween completes.
        stamp.DOScale(0.5f, 0.2f).OnComplete(() =>
        {
            particle.Play();
            SoundManager.i.playUISound(SoundManager.UiSound.SCORE_STAMP);
            t.DOShakeAnchorPos(0.25f, 75f, 25, 90f, false, true);
        });
        // The buttons are enabled as soon as the stamp tweens start, not when they end.
        yesButton.SetActive(true);
        noButton.SetActive(true);
    }
    private bool skip;
    private bool canSkip;
    /// <summary>
    /// Any touch or held left mouse button sets skip, but only while canSkip is true during the
    /// count.
    /// </summary>
    void Update()
    {
        if (canSkip)
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                skip = true;
            }
        }
    }
    private void PlayParticles()
    {
    }

    private void StopParticles()
    {
    }
}
