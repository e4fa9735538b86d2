/*
 * Runs the scrolling game world. While a static flag is set, Update moves every content container
 * by a speed-scaled amount each frame, adds up the distance and periodically notifies the world
 * generator. The class also holds the run counters (coins, distance, lives, kills, score), updates
 * the lives HUD and hides the three GameDialog instances when it is disabled. A run starts through
 * Start or OnEnable, and startGameCountDown then unloads assets and hands off to MainController.
 * After a continue, rewind moves the containers back and restarts play, and resetGameWorld
 * rebuilds the default scene for a new run. Coins from a run are kept apart until
 * transferCoinsToPlayer adds them to the saved player data.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameWorldController : MonoBehaviour
{

    public GroundContainer groundContainer;
    public WallContainer wallContainer;
    public ObstacleContainer obstacleContainer;
    public RaisedGroundContainer raisedGroundContainer;
    public SnowOnGroundContainer snowOnGroundContainer;
    /// <summary>
    /// Static, so IsWorldMoving can read it without an instance. StartMoving sets it, and
    /// PauseMoving and StopMoving clear it.
    /// </summary>
    private static bool MOVE_WORLD;
    /// <summary>
    /// World units per second before the per-container coefficients. resetGameWorld sets it to 9,
    /// and speedIncreaseCoroutine raises it gradually.
    /// </summary>
    [Space]
    public float SPEED = 2f;

    [Space]
    public WorldGenerator worldGenerator;
    [Space]
    public float FPS;
    public Text fpsText;
    [Space]
    [Header("Characer Related")]
    public int COINS_COLLECTED;
    public float TOTAL_DISTANCE;
    public int LIVES;
    public int ENEMIES_KILLED;
    public int CURRENT_SCORE;
    public bool noEnemyHits = true;
    public bool usedBonus;
    /// <summary>
    /// Stays true until Start runs, so the first OnEnable skips the reset that Start handles
    /// itself.
    /// </summary>
    [Space]
    private bool firstRun = true;
    [Space]
    public DefaultScene defaultScene;
    public GameObject gameCanvasItems;
    [Space]
    [Header("Gameplay UI references")]
    public Text countDownText;
    public Text distanceText;

    /// <summary>
    /// Converts scrolled world units into displayed metres, and the two frame intervals below limit
    /// how often the distance text and the generator are updated.
    /// </summary>
    [Space]
    public float distanceMultiplicator = 0.5f;
    public int uiDistanceUpdateFrame = 5;
    public int notifyUpdateFrame = 10;
    public Text coinsText;

    public Transform ingameInstructions;

    public GameDialog pauseDialog;
    public GameDialog continueDialog;
    public GameDialog resultDialog;


    public RectTransform pauseBtn;
    public int continueCount = 0;
    [Space]
    [Header("PowerUP indicators")]
    public Image[] livesIndicators;
    public Image immortalityIndicator;
    public Image doubleCoinsIndicator;
    public GameObject imortalityBarHolder;
    public GameObject doubleCoinsBarHolder;
    public RectTransform imortalityBar;
    public RectTransform doubleCoinsBar;
    public Sprite fullLifeSprite;
    public Sprite emptyLifeSprite;
    /// <summary>
    /// Cooldown in seconds, counted down in Update. Non-reset addLife calls are dropped while it is
    /// positive, and every completed addLife restarts it at 0.1 s.
    /// </summary>
    public float pickUpCD = 0.1f;
    [Space]
    public WindZone mistWindZone;

    [Header("Relative to world speed")]
    public float foregroundSpeedCoef = 1f;
    public float wallSpeedCoef = 1f;
    private float lastTimeDelta;

    void OnEnable()
    {
        gameCanvasItems.SetActive(true);
        if (!firstRun)
        {

            Debug.Log("GWC-not first run");

            COINS_COLLECTED = 0;
            resetGameWorld();
            SoundManager.i.playGameMusic();

        }
    }
    /// <summary>
    /// Hides any visible dialog and banks this run's coins whenever the object is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (pauseDialog.dialogVisible)
        {
            pauseDialog.HideDialog(() => { });
        }
        if (continueDialog.dialogVisible)
        {
            continueDialog.HideDialog(() => { });
        }
        if (resultDialog.dialogVisible)
        {
            resultDialog.HideDialog(() => { });
        }
        transferCoinsToPlayer();
        if (gameCanvasItems != null) gameCanvasItems.SetActive(false);
    }
    void OnApplicationFocus(bool focus)
    {
        Debug.Log("Focuse " + focus);
    }
    /// <summary>
    /// On resume while the world is moving, MainController handles the return. On pause, if pausing
    /// is allowed, canPause is cleared first, so a repeated pause event before it is set again does
    /// nothing.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        Debug.Log("Focuse " + pause);
        if (!pause && GameWorldController.IsWorldMoving())
        {
            Debug.Log("Focuse B");
            MainController.i.OnApplicationPauseCustom();
        }
        if (pause && MainController.i.canPause)
        {
            MainController.i.canPause = false;
            MainController.i.OnPauseClicked();
        }
    }
    /// <summary>
    /// The generator subscribes to each container's out-of-screen event here, since Start runs once
    /// per object and re-enabling it does not add duplicate handlers.
    /// </summary>
    void Start()
    {
        groundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        wallContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        obstacleContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        raisedGroundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;
        snowOnGroundContainer.outOfScreenEvent += worldGenerator.notifyGenerator;

        firstRun = false;
        addLife(true);

        immortalityIndicator.enabled = false;
        doubleCoinsIndicator.enabled = false;

        // The pause button starts hidden, and startGameCountDown scales it in at the end.
        pauseBtn.DOScale(0, 0.15f);

        SoundManager.i.playGameMusic();

        // On the very first start the instructions are shown instead of the countdown, and
        // OnIngameInstructionHide starts the countdown with the short wait.
        if (PlayerController.Data.firstStart)

        {
            ingameInstructions.gameObject.SetActive(true);
            PlayerController.Data.firstStart = false;
        }
        else
        {
            StartCoroutine(startGameCountDown(false, false));
        }
    }

    /// <summary>
    /// Forces a garbage collection and waits for UnloadUnusedAssets to finish, then waits 1 s
    /// unless shortWait is set. A normal start calls StartGame from the HideDimm callback and turns
    /// on 2D physics 2.3 s after HideDimm begins, while a continue starts at once through
    /// PreStartGame.
    /// </summary>
    private IEnumerator startGameCountDown(bool fromContinue = false, bool shortWait = false)
    {
        System.GC.Collect();

        AsyncOperation unloader = Resources.UnloadUnusedAssets();

        while (!unloader.isDone)
        {
            Debug.Log("Unloading Resources");
            yield return new WaitForEndOfFrame();
        }

        if (!shortWait)
        {
            yield return new WaitForSeconds(1);
        }
        // All three dialogs are snapped to their hidden positions without a tween.
        pauseDialog.transform.localPosition = pauseDialog.hiddenPosition;
        continueDialog.transform.localPosition = continueDialog.hiddenPosition;
        resultDialog.transform.localPosition = resultDialog.hiddenPosition;

        if (!fromContinue)
        {
            MainController.i.HideDimm(2, () => { MainController.i.StartGame(fromContinue); });
            yield return new WaitForSeconds(0.3f);
            yield return new WaitForSeconds(2);
            Physics2D.autoSimulation = true;
        }
        else
        {
            MainController.i.PreStartGame();
            MainController.i.StartGame(fromContinue);
        }
        pauseBtn.DOScale(1, 0.25f);
    }

    public void OnIngameInstructionHide()
    {
        ingameInstructions.DOScale(0, 0.25f).SetEase(Ease.OutBounce).OnComplete(() =>
        {
            ingameInstructions.gameObject.SetActive(false);
            StartCoroutine(startGameCountDown(false, true));
        });
    }



    void Update()
    {
        FPS = 1f / Time.deltaTime;
        pickUpCD -= Time.deltaTime;
        if (MOVE_WORLD)
        {
            mistWindZone.windMain = SPEED * 0.7f;
            // The distance per frame is SPEED times the average of this frame's and the previous
            // frame's delta time, which evens out single-frame spikes. For example, SPEED 9 with
            // deltas of 0.016 and 0.018 gives 9 × 0.017 = 0.153 units.
            float delta = SPEED / (1f / ((Time.deltaTime + lastTimeDelta) / 2f));
            groundContainer.moveContent(delta);
            wallContainer.moveContent(delta * wallSpeedCoef);
            obstacleContainer.moveContent(delta);
            raisedGroundContainer.moveContent(delta);
            snowOnGroundContainer.moveContent(delta);

            // With distanceMultiplicator 0.5, the 0.153 units above add about 0.077 m.
            TOTAL_DISTANCE += delta * distanceMultiplicator;
            if (Time.frameCount % uiDistanceUpdateFrame == 0)
            {
                distanceText.text = ((int)TOTAL_DISTANCE) + " m";
            }
            if (Time.frameCount % notifyUpdateFrame == 0)
            {
                worldGenerator.notifyGenerator(TOTAL_DISTANCE);
            }
        }
        // Updated on every frame, moving or not, so the first moving frame averages with a real
        // previous delta.
        lastTimeDelta = Time.deltaTime;
    }

    /// <summary>
    /// Counts a continue, dims the screen at once and rewinds for the given number of seconds.
    /// </summary>
    public void rewind(float time)
    {
        continueCount++;
        MainController.i.ShowDimm(0f, () => { });
        StartCoroutine(rewindCoroutine(time));

        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.CONTINUE, -1f);
    }

    /// <summary>
    /// Saves, grants a life, hides the continue dialog, revives the character and rearranges the
    /// containers. It then moves the character and every container backwards each frame for time
    /// seconds, and finally notifies the generator and restarts the countdown as a continue.
    /// </summary>
    private IEnumerator rewindCoroutine(float time)
    {
        PlayerController.Save();
        MainController.i.gameWorldController.addLife();
        MainController.i.HideDimm(2.5f, () => { });
        continueDialog.HideDialog(() => { });
        float startTime = Time.time;
        MainController.i.characterController.reviveCharacter();
        coinsText.text = "" + COINS_COLLECTED;
        obstacleContainer.beforeRewind();
        groundContainer.pushLastAtTheBeginning();
        wallContainer.pushLastAtTheBeginning();
        snowOnGroundContainer.pushLastAtTheBeginning();

        while (startTime + time > Time.time)
        {

            // Each frame moves -8.5 / time / FPS, so at a steady frame rate the total is about
            // -8.5 units whatever the duration. For example, time 1 s at 60 fps moves about -0.142
            // per frame.
            float delta = -8.5f / time / FPS;
            MainController.i.characterController.moveCharacterTransform(delta);
            groundContainer.rewindMoveContent(delta);
            wallContainer.rewindMoveContent(delta);
            obstacleContainer.rewindMoveContent(delta);
            raisedGroundContainer.rewindMoveContent(delta);
            snowOnGroundContainer.rewindMoveContent(delta);

            yield return new WaitForEndOfFrame();
        }
        worldGenerator.notifyGenerator(obstacleContainer);
        yield return new WaitForEndOfFrame();
        StartCoroutine(startGameCountDown(true, false));
    }

    public void StartMoving()
    {
        MOVE_WORLD = true;
    }

    public void PauseMoving()
    {
        MOVE_WORLD = false;
        mistWindZone.windMain = 0;
    }

    public void StopMoving()
    {
        MOVE_WORLD = false;
        mistWindZone.windMain = 0;
    }

    /// <summary>
    /// Sets COINS_COLLECTED to 0 right after adding it, so the several callers (disable, reset)
    /// cannot add the same coins twice.
    /// </summary>
    public void transferCoinsToPlayer()
    {
        PlayerController.Data.coins += COINS_COLLECTED;
        COINS_COLLECTED = 0;
        PlayerController.Save();
    }

    /// <summary>
    /// The work runs inside the ShowDimm callback, after the screen is dimmed, so onComplete runs
    /// at the end of that callback and not when this method returns.
    /// </summary>
    public void resetGameWorld(System.Action onComplete = null)
    {
        MainController.i.ShowDimm(0.1f, () =>
        {
            pauseBtn.DOScale(0, 0.15f);
            transferCoinsToPlayer();

            TOTAL_DISTANCE = 0;
            COINS_COLLECTED = 0;
            ENEMIES_KILLED = 0;
            CURRENT_SCORE = 0;
            continueCount = 0;
            noEnemyHits = true;
            usedBonus = false;
            addLife(true);
            immortalityIndicator.enabled = false;
            doubleCoinsIndicator.enabled = false;
            SPEED = 9f;
            distanceText.text = ((int)TOTAL_DISTANCE) + " m";
            coinsText.text = "" + 0;
            groundContainer.destroyAllChildObjects();
            wallContainer.destroyAllChildObjects();
            obstacleContainer.destroyAllChildObjects();
            raisedGroundContainer.destroyAllChildObjects();
            snowOnGroundContainer.destroyAllChildObjects();

            GameObject currentHolder = null;

            bool addToWallContainer = false;

            wallContainer.worldPool.Clear();

            // Entries are instantiated in list order. An entry whose prefab starts with "." opens
            // a new WorldPool holder under the previous entry's parent, so such an entry cannot be
            // first in the list. Each later entry without a parent goes into the current holder
            // and is added to wallContainer.worldPool. An entry whose prefab is exactly "." is a
            // marker only and creates nothing.
            for (int i = 0; i < defaultScene.defaultList.Count; i++)
            {
                addToWallContainer = false;
                DefaultScene.DefaultEntry entry = defaultScene.defaultList[i];

                if (entry.prefab.StartsWith("."))
                {
                    currentHolder = new GameObject("WorldPool");
                    currentHolder.transform.parent = defaultScene.defaultList[i - 1].parent;
                    currentHolder.transform.localPosition = Vector3.zero;
                }

                if (entry.parent == null && currentHolder != null)
                {
                    entry.parent = currentHolder.transform;
                    addToWallContainer = true;
                }

                if (!entry.prefab.Equals("."))
                {
                    GameObject go = Instantiate(Resources.Load(entry.prefab), entry.parent) as GameObject;

                    if (addToWallContainer) wallContainer.worldPool.Add(go.GetComponent<Movable>());

                    go.transform.localPosition = new Vector3(entry.localPosition.x, entry.localPosition.y, entry.localPosition.z);
                }
            }

            // The generator and the containers are reset only after the default scene is rebuilt,
            // so that reloadComponents sees the new children.
            worldGenerator.resetWorldGenerator();

            groundContainer.reloadComponents();
            wallContainer.reloadComponents();
            obstacleContainer.reloadComponents();
            raisedGroundContainer.reloadComponents();
            snowOnGroundContainer.reloadComponents();

            StartCoroutine(startGameCountDown(false, false));

            onComplete?.Invoke();
        });
    }

    public void increaseSpeed(float newSpeed, float timeToIncrease = 2f)
    {
        StartCoroutine(speedIncreaseCoroutine(newSpeed, timeToIncrease));
    }

    private IEnumerator speedIncreaseCoroutine(float newSpeed, float timeToIncrease)
    {
        float oldSpeed = SPEED;
        float speedDiff = newSpeed - oldSpeed;
        // The difference is spread over timeToIncrease seconds at the current FPS. For example,
        // going from 9 to 12 over 2 s at 60 fps adds 0.025 per frame for about 120 frames. A
        // target at or below the current speed ends at once.
        float deltaInc = speedDiff / FPS / timeToIncrease;

        while (SPEED < oldSpeed + speedDiff)
        {
            SPEED += deltaInc;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// A reset sets lives to the maximum of 1 plus the lives upgrade level and ignores the
    /// cooldown. Otherwise a call during the cooldown is dropped, and lives never go above the
    /// maximum.
    /// </summary>
    public void addLife(bool reset = false)
    {
        if (reset)
        {
            LIVES = 1 + PlayerController.Data.livesUpgradeLevel;
        }
        else
        {
            if (pickUpCD > 0)
            {
                return;
            }
            if (LIVES < 1 + PlayerController.Data.livesUpgradeLevel)
            {
                LIVES++;
            }
        }
        pickUpCD = 0.1f;
        Debug.Log("New lives: " + LIVES);
        reloadLivesIndicators();
    }

    public void reloadCoinsCollected(int coinsDelta)
    {
        COINS_COLLECTED += coinsDelta;
        Debug.Log("Reload coins collected: " + COINS_COLLECTED + " " + coinsDelta);
        coinsText.text = "" + COINS_COLLECTED;
    }

    /// <summary>
    /// Slots below LIVES get the full sprite, slots from LIVES up to the maximum get a faded empty
    /// sprite, and other enabled slots are restored to full and hidden. For example, LIVES 2 with
    /// upgrade level 2 on 5 slots gives slots 0–1 full, slot 2 faded and slots 3–4 hidden.
    /// </summary>
    private void reloadLivesIndicators()
    {
        Debug.Log("LIVES: " + LIVES + "Lvl:  (" + PlayerController.Data.livesUpgradeLevel + ")");

        for (int i = 0; i < livesIndicators.Length; i++)
        {
            if (i < LIVES)
            {
                livesIndicators[i].color = new Color(1, 1, 1, 1);
                livesIndicators[i].sprite = fullLifeSprite;
                livesIndicators[i].enabled = true;
            }
            else if (i >= LIVES && i < 1 + PlayerController.Data.livesUpgradeLevel)
            {
                livesIndicators[i].sprite = emptyLifeSprite;
                livesIndicators[i].color = new Color(1, 1, 1, 0.2f);
                livesIndicators[i].enabled = true;
            }
            else if (livesIndicators[i].enabled)
            {
                livesIndicators[i].color = new Color(1, 1, 1, 1);
                livesIndicators[i].sprite = fullLifeSprite;
                livesIndicators[i].enabled = false;
            }
        }
    }

    public void removeAllLives()
    {
        LIVES = 0;
        MainController.i.mainCam.DOShakePosition(0.15f, 3, 10, 90, true);
        reloadLivesIndicators();
    }

    /// <summary>
    /// Shakes the camera, counts the loss for achievements and returns true once LIVES is 0 or
    /// below.
    /// </summary>
    public bool removeLife()
    {
        LIVES--;
        MainController.i.mainCam.DOShakePosition(0.15f, 3, 10, 90, true);

        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.LOSE_LIVES, -1f);

        reloadLivesIndicators();
        return LIVES <= 0;
    }

    public static bool IsWorldMoving() { return MOVE_WORLD; }
}
