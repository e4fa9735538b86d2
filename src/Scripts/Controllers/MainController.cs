/*
 * Runs the scene's screen flow. The static singleton i is set in Awake, which also caches camera
 * sizes in static fields. Menu buttons start coroutines that play the menu's hide animation, wait
 * 0.6 s, then fade in the dim overlay. The fade's completion callback swaps which world object is
 * active, and going back to the menu runs ShowDimm then HideDimm in reverse. Pause, resume and
 * reset coordinate the game world, the character and their dialogs, toggling
 * Physics2D.autoSimulation around them. Update sends Escape to the exit dialog on the menu, or to
 * the pause flow in game.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MainController : MonoBehaviour
{
    public GameObject menuBackGround;

    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static MainController i;

    #region Game references
    [Space, Header("Game references")]
    public MenuWorldController menuWorldController;
    public ShopController shopWorldController;
    public AchievementsControllerView achievementsControllerView;
    public GameWorldController gameWorldController;
    public CharacterController characterController;
    public InfoController infoController;
    #endregion

    [Space]
    public Image dimmReference;

    public static float CAMERA_W;
    public static float CAMERA_H;
    public static float CAMERA_ASPECT;
    public Vector2 referenceResolution = new Vector2(1920, 1080);
    /// <summary>
    /// Created lazily on first read and shared by every instance through the static backing field.
    /// </summary>
    public static Hashtable skeletonDataCacheStringKey
    {
        get
        {
            if (_skeletonDataCacheStringKey == null)
                _skeletonDataCacheStringKey = new Hashtable();
            return _skeletonDataCacheStringKey;
        }
    }
    public static Hashtable skeletonDataCacheByteKey
    {
        get
        {
            if (_skeletonDataCacheByteKey == null)
                _skeletonDataCacheByteKey = new Hashtable();
            return _skeletonDataCacheByteKey;
        }
    }
    private static Hashtable _skeletonDataCacheStringKey;
    private static Hashtable _skeletonDataCacheByteKey;
    /// <summary>
    /// Both are black, differing only in alpha; the dim overlay tweens between them.
    /// </summary>
    Color invisible = new Color(0, 0, 0, 0);
    Color visible = new Color(0, 0, 0, 1);

    public Camera mainCam;

    public bool canPause = true;
    public bool wasSaved = false;

    /// <summary>
    /// Time.time when the exit dialog was last opened; Update ignores Escape for 0.2 s after it, so
    /// a quick second press does not confirm the exit at once.
    /// </summary>
    private float lastExitDialogTime = 0;
    private void Awake()
    {
        if (i == null)
        {
            i = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }

        CAMERA_H = Camera.main.orthographicSize;
        CAMERA_ASPECT = Camera.main.aspect;
        // orthographicSize is half the view height, so this is the half-width in world units; size
        // 5 at aspect 16/9 gives about 8.89.
        CAMERA_W = CAMERA_ASPECT * CAMERA_H;
        Application.targetFrameRate = 60;

        mainCam = Camera.main;

        Debug.Log("CAMERA DATA. W: " + CAMERA_W + " H: " + CAMERA_H + " A: " + CAMERA_ASPECT);
    }

    private void Start()
    {
        // Applies the saved sound preference at startup by showing the off icon and muting.
        if (!PlayerController.Data.sounds)
        {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOffSprite;
            SoundManager.i.MuteAllSounds();
            PlayerController.Data.sounds = false;
        }
    }

    public void OnPlayClicked()
    {
        StartCoroutine(HideMenuShowGameCoroutine());
    }

    public void OnInfoClicked()
    {
        StartCoroutine(HideMenuShowInfoCoroutine());
    }

    public void OnShopClicked()
    {
        StartCoroutine(HideMenuShowShopCoroutine());
    }

    public void OnAchievementsClicked()
    {
        StartCoroutine(HideMenuShowAchievementsCoroutine());
    }

    /// <summary>
    /// Flips the sound setting, updates the icon and the SoundManager state, and saves right away
    /// so the choice persists.
    /// </summary>
    public void OnSoundsClicked()
    {
        if (PlayerController.Data.sounds)
        {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOffSprite;
            SoundManager.i.MuteAllSounds();
            PlayerController.Data.sounds = false;
        }
        else
        {
            menuWorldController.soundsImage.sprite = menuWorldController.soundsOnSprite;
            PlayerController.Data.sounds = true;
            SoundManager.i.UnMuteAllSounds();
            SoundManager.i.playMenuMusic();
        }

        PlayerController.Save();
    }

    public void OnPauseClicked()
    {
        if (characterController.CanPause)
        {
            PauseInGame();
        }
    }


    /// <summary>
    /// Charges the price at index continueCount of GameConfig.continuePrices, so that count must be
    /// a valid index. Coins collected this run are used first, and the rest comes from the saved
    /// balance. With price 100, 30 run coins and 200 saved, the first test fails and the second
    /// passes. restOfPrice is then 70, run coins drop to 0 and saved coins to 130. Data.coins is
    /// changed here but not saved.
    /// </summary>
    public void OnContinueClicked()
    {
        if (gameWorldController.COINS_COLLECTED >= GameConfig.continuePrices[gameWorldController.continueCount])
        {
            gameWorldController.reloadCoinsCollected(-GameConfig.continuePrices[gameWorldController.continueCount]);
        }
        else if (PlayerController.Data.coins + gameWorldController.COINS_COLLECTED >= GameConfig.continuePrices[gameWorldController.continueCount])
        {
            int restOfPrice = GameConfig.continuePrices[gameWorldController.continueCount] - gameWorldController.COINS_COLLECTED;
            gameWorldController.reloadCoinsCollected(-gameWorldController.COINS_COLLECTED);
            PlayerController.Data.coins -= restOfPrice;
        }
        else if (PlayerController.Data.coins >= GameConfig.continuePrices[gameWorldController.continueCount])
        {
            PlayerController.Data.coins -= GameConfig.continuePrices[gameWorldController.continueCount];
        }
        else
        {
            Debug.Log("Tu by som nemal nikdy prist");
        }
        Debug.Log("Continue game");
        gameWorldController.rewind(2f);
    }

    /// <summary>
    /// Time scale goes back to 1 first, because DOTween uses scaled time by default and the dim
    /// fade would not advance at 0.
    /// </summary>
    public void OnBackToMenuClicked()
    {
        Time.timeScale = 1;
        if (gameWorldController.gameObject.activeInHierarchy)
        {
            gameWorldController.StopMoving();
            characterController.StopMoving(true);
            SoundManager.i.playMenuMusic();
        }
        // Fades to black over 0.5 s, then swaps to the menu while the screen is hidden, then fades
        // back over 1.5 s. HideDimm sees the game world already inactive, so it turns the menu
        // background on.
        ShowDimm(0.5f, () =>
        {
            if (gameWorldController.gameObject.activeInHierarchy)
                gameWorldController.gameObject.SetActive(false);
            if (shopWorldController.gameObject.activeInHierarchy)
                shopWorldController.gameObject.SetActive(false);
            if (achievementsControllerView.gameObject.activeInHierarchy)
                achievementsControllerView.gameObject.SetActive(false);
            if (infoController.gameObject.activeInHierarchy)
                infoController.gameObject.SetActive(false);

            menuWorldController.gameObject.SetActive(true);

            HideDimm(1.5f, () =>
            {

            });
        });
    }

    public void OnContinueRefuseClicked()
    {
        wasSaved = true;
        // The run score is kills times 5, plus the whole-number part of the distance, plus coins
        // collected. For example 10 kills, 123.7 distance and 40 coins gives 50 + 123 + 40 = 213.
        i.gameWorldController.CURRENT_SCORE = i.gameWorldController.ENEMIES_KILLED * 5 + (int)i.gameWorldController.TOTAL_DISTANCE + i.gameWorldController.COINS_COLLECTED;

        if (PlayerController.Data.maxScore < i.gameWorldController.CURRENT_SCORE)
        {
            PlayerController.Data.maxScore = i.gameWorldController.CURRENT_SCORE;
        }
        // Results are shown and coins transferred only once the continue dialog has finished
        // hiding.
        gameWorldController.continueDialog.HideDialog(() =>
        {
            gameWorldController.resultDialog.ShowDialog();
            gameWorldController.transferCoinsToPlayer();
        });
    }

    public void PauseInGame()
    {
        characterController.pauseCharacter();
        gameWorldController.PauseMoving();
        // Turning off automatic 2D physics freezes bodies while paused; ResumeInGame turns it back
        // on.
        Physics2D.autoSimulation = false;
        gameWorldController.pauseDialog.ShowDialog();
    }

    /// <summary>
    /// Only shows the pause dialog and sets canPause; the world and character are not paused here.
    /// </summary>
    public void OnApplicationPauseCustom()
    {
        gameWorldController.pauseDialog.ShowDialog();
        canPause = true;
    }

    public void ResumeInGame()
    {
        // Ignored unless the pause dialog is showing. Physics and movement restart in the hide
        // callback, after the dialog animation has finished.
        if (gameWorldController.pauseDialog.dialogVisible)
        {
            Time.timeScale = 1f;
            gameWorldController.pauseDialog.HideDialog(() =>
            {
                Physics2D.autoSimulation = true;
                gameWorldController.StartMoving();
                characterController.resumeCharacter();
            });
        }
    }

    public void OnResetClicked()
    {
        // Physics stays off through the reset, and this method does not turn it back on. The
        // character is reset only in the callback that runs once the game world has finished
        // resetting.
        Physics2D.autoSimulation = false;
        if (gameWorldController.resultDialog.dialogVisible)
        {
            gameWorldController.resultDialog.HideDialog(() =>
            {
                gameWorldController.resetGameWorld(() =>
                {
                    characterController.resetCharacter();
                }
                );
            });
        }
    }

    public void PreStartGame()
    {
        // Clears tracks 0 to 2 with zero mix time so no earlier animation blends in, then loops
        // "Standing" on track 0.
        characterController.skeletonAnimation.state.SetEmptyAnimation(0, 0);
        characterController.skeletonAnimation.state.SetEmptyAnimation(1, 0);
        characterController.skeletonAnimation.state.SetEmptyAnimation(2, 0);
        characterController.skeletonAnimation.state.SetAnimation(0, "Standing", true);
    }

    public void StartGame(bool fromContinue = false)
    {
        if (!fromContinue)
        {
            // runID goes up only for a new run, not for a continue; it is not saved here.
            PlayerController.Data.runID++;
        }
        gameWorldController.StartMoving();
        characterController.StartMoving();
    }

    public void stopGameWorld()
    {
        gameWorldController.StopMoving();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            Time.timeScale = 1;
        }

        // Each frame the exit dialog is open on the menu, time scale is forced back to 1.
        if (menuWorldController.isActiveAndEnabled && menuWorldController.exitDialog.dialogVisible)
        {
            Time.timeScale = 1;
        }

        #region INPUT EXIT APLIKACIE
        // The return stops the game-world Escape check from also running in the same frame. A
        // second Escape while the dialog is visible quits.
        if (Input.GetKeyDown(KeyCode.Escape) && menuWorldController.isActiveAndEnabled && Time.time >= lastExitDialogTime + 0.2f)
        {
            if (menuWorldController.exitDialog.dialogVisible)
            {
                OnExitConfirmClicked();
                return;
            }
            else
            {
                lastExitDialogTime = Time.time;
                menuWorldController.exitDialog.ShowDialog();
                return;
            }
        }
        #endregion

        #region INPUT EXIT PAUZA
        // In game, Escape leaves to the menu when the pause dialog is open, and otherwise asks to
        // pause, which still depends on CanPause.
        if (Input.GetKeyDown(KeyCode.Escape) && gameWorldController.isActiveAndEnabled && Time.time >= lastExitDialogTime + 0.2f)
        {
            if (gameWorldController.pauseDialog.dialogVisible)
            {
                OnBackToMenuClicked();
            }
            else
            {
                Debug.Log("Escape Pause");
                OnPauseClicked();
            }
        }
        #endregion
    }

    public void OnExitConfirmClicked()
    {
        Debug.Log("Should Exit");
        // Keeps the best score and hands run coins to the player before quitting; Application.Quit
        // has no effect in the editor.
        if (PlayerController.Data.maxScore < i.gameWorldController.CURRENT_SCORE)
        {
            PlayerController.Data.maxScore = i.gameWorldController.CURRENT_SCORE;
        }
        gameWorldController.transferCoinsToPlayer();
        Application.Quit();
    }
    public void OnExitCancelClicked()
    {
        menuWorldController.exitDialog.HideDialog(() =>
        {
        });
    }



    /// <summary>
    /// Each of the four HideMenuShow coroutines follows the same steps. It hides the menu
    /// background, starts the menu hide animation, waits 0.6 s for it to play, then fades in the
    /// dim and swaps the active view under it.
    /// </summary>
    private IEnumerator HideMenuShowShopCoroutine()
    {

        menuBackGround.SetActive(false);
        menuWorldController.HideMainMenu();
        yield return new WaitForSeconds(0.6f);
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            shopWorldController.gameObject.SetActive(true);
        });
    }

    private IEnumerator HideMenuShowAchievementsCoroutine()
    {

        menuBackGround.SetActive(false);
        menuWorldController.HideMainMenu();
        yield return new WaitForSeconds(0.6f);
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            achievementsControllerView.gameObject.SetActive(true);
        });
    }

    private IEnumerator HideMenuShowGameCoroutine()
    {
        menuBackGround.SetActive(false);
        // Only the path into the game passes true, so menu music stops just when a run is about to
        // start.
        menuWorldController.HideMainMenu(true);
        yield return new WaitForSeconds(0.6f);
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            gameWorldController.gameObject.SetActive(true);
        });
    }

    private IEnumerator HideMenuShowInfoCoroutine()
    {
        menuBackGround.SetActive(false);
        menuWorldController.HideMainMenu();
        yield return new WaitForSeconds(0.6f);
        ShowDimm(0.3f, () =>
        {
            menuWorldController.gameObject.SetActive(false);
            infoController.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// The overlay blocks raycasts during the fade so controls underneath can't be clicked.
    /// onComplete is called with no null check once the color tween ends.
    /// </summary>
    public void ShowDimm(float transitionTime, System.Action onComplete)
    {
        dimmReference.raycastTarget = true;
        dimmReference.DOColor(visible, transitionTime).OnComplete(() =>
        {
            onComplete();
        });
    }

    /// <summary>
    /// Raycasts are released as soon as the fade-out starts. The menu background is switched at
    /// once, not when the tween ends, based on whether the game world is active at this moment.
    /// </summary>
    public void HideDimm(float transitionTime, System.Action onComplete)
    {
        dimmReference.raycastTarget = false;
        dimmReference.DOColor(invisible, transitionTime).OnComplete(() =>
        {
            onComplete();
        });

        if (gameWorldController.gameObject.activeInHierarchy)
        {
            menuBackGround.SetActive(false);
        }
        else
        {
            menuBackGround.SetActive(true);
        }


    }
}
