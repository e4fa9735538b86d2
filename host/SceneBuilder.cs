/*
 * Creates the object tree the game's controllers expect and assigns their public fields from the
 * objects it makes. build starts by creating the camera and the shared controller object. It then
 * builds each screen through small helpers that create a child, add components and return them for
 * wiring. Next comes the world part, and last a reflection pass that fills any still-empty sprite,
 * audio clip or particle fields. Click handlers are attached as each button is made and are also
 * kept in a name-keyed dictionary. Prefab templates live under a second inactive holder and are
 * registered with Resources by path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Does what Unity's scene would: builds the objects the scripts imply under one root, wires their
// fields and buttons, then activates the root. The world part is in SceneBuilder.World.cs.
public partial class SceneBuilder
{
    /// <summary>
    /// Stays inactive until the last step of build; the camera, canvas, screens and world all hang
    /// under it.
    /// </summary>
    public GameObject root;
    /// <summary>
    /// A separate holder for prefab templates, kept outside root, so build fills it with
    /// placeholders on its own and never activates it.
    /// </summary>
    public GameObject prefabs;
    public MainController main;
    public GameWorldController gameWorld;
    /// <summary>
    /// Set by buildWorld when it creates the character.
    /// </summary>
    public CharacterController character;
    /// <summary>
    /// Holds only buttons built with a click handler, keyed by object name; a later button with the
    /// same name replaces the earlier entry.
    /// </summary>
    public Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    public static SceneBuilder Build()
    {
        SceneBuilder scene = new SceneBuilder();
        scene.build();
        return scene;
    }

    #region Helpers
    /// <summary>
    /// When RectTransform is requested, it is passed to the constructor so the object is created
    /// with it, and it is skipped in the loop. SetParent with false keeps the new object's default
    /// local position, rotation and scale under its parent.
    /// </summary>
    public static GameObject child(Transform parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new[] { typeof(RectTransform) } : new Type[0]);
        go.transform.SetParent(parent, false);
        foreach (Type type in components)
        {
            if (type != typeof(RectTransform))
                go.AddComponent(type);
        }
        return go;
    }

    public static T add<T>(Transform parent, string name) where T : Component
    {
        return child(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Creates a sprite with only a name and a size, width by height, which is 1 x 1 by default.
    /// </summary>
    public static Sprite blank(string name, float width = 1f, float height = 1f)
    {
        return Sprite.Create(name, new Vector2(width, height));
    }

    /// <summary>
    /// The template's name is the path itself. It sits under the inactive prefabs holder and is
    /// registered under that path, which is how Resources.Load(path) in buildWorld finds it.
    /// </summary>
    public GameObject prefab(string path)
    {
        GameObject go = child(prefabs.transform, path);
        Resources.Register(path, go);
        return go;
    }

    /// <summary>
    /// Screens use active = false for their canvas items, which is how those items stay hidden
    /// until shown.
    /// </summary>
    private static RectTransform ui(Transform parent, string name, bool active = true)
    {
        GameObject go = child(parent, name, typeof(RectTransform));
        go.SetActive(active);
        return (RectTransform)go.transform;
    }

    private static Image image(Transform parent, string name)
    {
        return child(parent, name, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    }

    private static Text text(Transform parent, string name, string value = "")
    {
        Text t = child(parent, name, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        t.text = value;
        return t;
    }

    /// <summary>
    /// The LocalizedText points back at its own Text and holds the key, such as PLAY or ACH_1, so
    /// the shown text comes from LocalizedText rather than from text.
    /// </summary>
    private static Text label(Transform parent, string name, string key)
    {
        Text t = text(parent, name);
        LocalizedText localized = t.gameObject.AddComponent<LocalizedText>();
        localized.localizedKey = key;
        localized.textObject = t;
        return t;
    }

    /// <summary>
    /// Passing null skips both the listener and the dictionary entry, as the achievement Claim
    /// buttons do.
    /// </summary>
    private Button button(Transform parent, string name, UnityAction onClick)
    {
        GameObject go = child(parent, name, typeof(RectTransform), typeof(Image), typeof(Button));
        Button b = go.GetComponent<Button>();
        b.image = go.GetComponent<Image>();
        if (onClick != null)
        {
            b.onClick.AddListener(onClick);
            buttons[name] = b;
        }
        return b;
    }
    #endregion

    private void build()
    {
        root = new GameObject("Scene");
        // Deactivated before anything is added beneath it, so no component under it is enabled
        // until the end of build.
        root.SetActive(false);
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        Camera camera = add<Camera>(root.transform, "Main Camera");
        // A half height of 5.4 at 16:9 gives a half width of 5.4 * 16 / 9 = 9.6, the screen span
        // the world layout assumes.
        camera.orthographicSize = 5.4f;
        camera.aspect = 16f / 9f;

        // One object carries four controllers. SoundManager is filled right away and
        // MainController through the screens below.
        GameObject controllers = child(root.transform, "Controllers", typeof(PlayerController), typeof(AchievementsController), typeof(SoundManager), typeof(MainController));
        main = controllers.GetComponent<MainController>();
        buildSounds(controllers.GetComponent<SoundManager>());

        Transform canvas = ui(root.transform, "Canvas");
        main.menuBackGround = image(root.transform, "MenuBackground").gameObject;
        main.menuWorldController = buildMenu(canvas);
        main.shopWorldController = buildShop(canvas);
        main.achievementsControllerView = buildAchievements(canvas);
        main.infoController = buildInfo(canvas);
        main.gameWorldController = gameWorld = buildGame(canvas);
        // Dimm is fully transparent and not a raycast target, so it blocks no clicks.
        main.dimmReference = image(canvas, "Dimm");
        main.dimmReference.color = new Color(0, 0, 0, 0);
        main.dimmReference.raycastTarget = false;

        // Has to follow buildGame, because buildWorld works through gameWorld and main.
        buildWorld();
        // Runs after all wiring, because it fills only fields that are still null. prefabs is
        // filled separately since it is not under root.
        fillPlaceholders(root.transform);
        fillPlaceholders(prefabs.transform);
        root.SetActive(true);
    }

    /// <summary>
    /// The five pooled sources sit on the holder object itself. The two music sources each get a
    /// child object of their own and are set to loop.
    /// </summary>
    private void buildSounds(SoundManager sounds)
    {
        Transform holder = child(sounds.transform, "AudioSources").transform;
        for (int i = 0; i < 5; i++)
            sounds.audioSources.Add(holder.gameObject.AddComponent<AudioSource>());
        sounds.menuMusicSource = add<AudioSource>(holder, "MenuMusic");
        sounds.gameMusicSource = add<AudioSource>(holder, "GameMusic");
        sounds.menuMusicSource.loop = sounds.gameMusicSource.loop = true;
    }

    private MenuWorldController buildMenu(Transform canvas)
    {
        MenuWorldController menu = add<MenuWorldController>(root.transform, "Menu");
        Transform items = ui(canvas, "MenuCanvasItems");
        menu.menuCanvasItems = items.gameObject;
        menu.totalCoins = text(items, "TotalCoins");
        menu.maxScore = text(items, "MaxScore");
        List<DOTweenPath> paths = new List<DOTweenPath>();
        string[] names = { "play", "shop", "achievements", "info" };
        UnityAction[] actions = { main.OnPlayClicked, main.OnShopClicked, main.OnAchievementsClicked, main.OnInfoClicked };
        // names and actions are parallel arrays: item i gets action i, and its label key is the
        // upper-cased name, so "play" gives "PLAY".
        for (int i = 0; i < names.Length; i++)
        {
            Button b = button(items, names[i], actions[i]);
            label(b.transform, names[i] + "Label", names[i].ToUpperInvariant());
            // Each menu item gets a 0.4 s path with a single waypoint at x -1400.
            DOTweenPath path = b.gameObject.AddComponent<DOTweenPath>();
            path.duration = 0.4f;
            path.wayPoints.Add(new Vector3(-1400, 0, 0));
            paths.Add(path);
        }
        menu.menuItemPaths = paths.ToArray();
        menu.soundsImage = button(items, "sounds", main.OnSoundsClicked).image;
        menu.newAchievementImage = (RectTransform)image(items, "NewAchievement").transform;

        // The background is a plain child of the menu controller, not a canvas item. Its path and
        // its scale tween both last 0.6 s, and the scale ends at 1.3 on x and y.
        GameObject background = child(menu.transform, "Background");
        menu.moveBackgroundPath = background.AddComponent<DOTweenPath>();
        menu.moveBackgroundPath.duration = 0.6f;
        menu.moveBackgroundPath.wayPoints.Add(new Vector3(0, -2, 2.5f));
        menu.scaleBackground = background.AddComponent<DOTweenAnimation>();
        menu.scaleBackground.duration = 0.6f;
        menu.scaleBackground.endValueV3 = new Vector3(1.3f, 1.3f, 1f);

        // The exit dialog uses the PAUSE dialog type, with its yes and no buttons bound to the
        // exit handlers.
        menu.exitDialog = dialog(items, "ExitDialog", GameDialog.GameDialogType.PAUSE, "EXIT_QUESTION", "exitYes", main.OnExitConfirmClicked, "exitNo", main.OnExitCancelClicked);
        return menu;
    }

    // A screen's controller, inactive until it is shown, and its canvas items.
    private T screen<T>(Transform canvas, string name, out Transform items) where T : MonoBehaviour
    {
        T controller = add<T>(root.transform, name);
        controller.gameObject.SetActive(false);
        // Canvas items are named after the screen, such as ShopCanvasItems, and start inactive
        // like the controller.
        items = ui(canvas, name + "CanvasItems", false);
        return controller;
    }

    private ShopController buildShop(Transform canvas)
    {
        ShopController shop = screen<ShopController>(canvas, "Shop", out Transform items);
        shop.shopCanvasItems = items.gameObject;
        shop.totalCoins = text(items, "TotalCoins");
        shop.maxDistance = text(items, "MaxScore");
        string[] names = { "immortality", "lives", "doubleCoins" };
        UnityAction[] actions = { shop.OnImmortalityClicked, shop.OnLivesClicked, shop.OnDoubleCoinsClicked };
        string[] keys = { "UPGRADE_IMMORTALITY", "UPGRADE_LIVES", "UPGRADE_DOUBLE_COINS" };
        GameObject[] btns = new GameObject[3];
        GameObject[] bgs = new GameObject[3];
        Text[] prices = new Text[3];
        RectTransform[] bars = new RectTransform[3];
        shop.glow = new GameObject[3];
        shop.claimedText = new GameObject[3];
        // Row i uses names[i], actions[i] and keys[i] and fills slot i of each array, so the
        // assignments below read slot 0 as immortality, slot 1 as lives and slot 2 as double
        // coins.
        for (int i = 0; i < 3; i++)
        {
            Transform row = ui(items, names[i] + "Row");
            label(row, names[i] + "Label", keys[i]);
            bgs[i] = image(row, names[i] + "BtnBg").gameObject;
            btns[i] = button(row, names[i], actions[i]).gameObject;
            prices[i] = text(btns[i].transform, names[i] + "Price");
            bars[i] = (RectTransform)image(row, names[i] + "Bar").transform;
            // Each bar starts at zero width and 30 high.
            bars[i].sizeDelta = new Vector2(0, 30);
            shop.glow[i] = image(row, names[i] + "Glow").gameObject;
            // The claimed text starts hidden in every row.
            shop.claimedText[i] = label(row, names[i] + "Claimed", "CLAIMED").gameObject;
            shop.claimedText[i].SetActive(false);
        }
        shop.immortalityBtn = btns[0];
        shop.livesBtn = btns[1];
        shop.doubleCoinsBtn = btns[2];
        shop.immortalityBtnBg = bgs[0];
        shop.liveBtnBg = bgs[1];
        shop.doubleCoinBtnBg = bgs[2];
        shop.immortalityPriceText = prices[0];
        shop.livesPriceText = prices[1];
        shop.doubleCoinsPriceText = prices[2];
        shop.immortalityBar = bars[0];
        shop.livesBar = bars[1];
        shop.doubleCoinsBar = bars[2];
        button(items, "shopBack", main.OnBackToMenuClicked);
        return shop;
    }

    private AchievementsControllerView buildAchievements(Transform canvas)
    {
        AchievementsControllerView view = screen<AchievementsControllerView>(canvas, "Achievements", out Transform items);
        view.achievCanvasItems = items.gameObject;
        view.totalCoins = text(items, "TotalCoins");
        view.maxDistance = text(items, "MaxScore");
        view.achievementTextKeys = new string[30];
        // Keys run from ACH_1 to ACH_30; the three entries built below show the first three.
        for (int i = 0; i < 30; i++)
            view.achievementTextKeys[i] = "ACH_" + (i + 1);
        view.achievScrollRect = items.gameObject.AddComponent<ScrollRect>();
        view.achievScrollContent = ui(items, "ScrollContent");
        view.achievScrollContent.sizeDelta = new Vector2(1200, 461);
        RectTransform group = ui(view.achievScrollContent, "Group");
        view.achievementGroup = group.gameObject;
        for (int i = 0; i < 3; i++)
        {
            // Builds three entries with IDs 0 to 2, each showing the key at the same index.
            AchievementEntry entry = child(group, "Entry", typeof(RectTransform), typeof(AchievementEntry)).GetComponent<AchievementEntry>();
            entry.ID = i;
            entry.backgroundBtnImage = image(entry.transform, "ButtonBackground");
            // With null, the Claim button gets no listener here and is not added to buttons.
            entry.claimBtn = button(entry.transform, "Claim", null);
            entry.buttonGlow = image(entry.transform, "ButtonGlow");
            entry.coinImage = image(entry.transform, "Coin");
            Text description = label(entry.transform, "Description", view.achievementTextKeys[i]);
            entry.localizedText = description.GetComponent<LocalizedText>();
            entry.reward = text(entry.transform, "Reward");
            entry.progress = text(entry.transform, "Progress");
            view.achievementEntryList.Add(entry);
        }
        image(group, "LevelMarker");
        button(items, "achievementsBack", main.OnBackToMenuClicked);
        return view;
    }

    private InfoController buildInfo(Transform canvas)
    {
        InfoController info = screen<InfoController>(canvas, "Info", out Transform items);
        info.infoCanvasItems = items.gameObject;
        label(items, "InfoText", "INFO_TEXT");
        button(items, "infoBack", main.OnBackToMenuClicked);
        return info;
    }

    private GameWorldController buildGame(Transform canvas)
    {
        GameWorldController game = screen<GameWorldController>(canvas, "GameWorld", out Transform items);
        game.gameCanvasItems = items.gameObject;
        game.fpsText = text(items, "Fps");
        game.countDownText = text(items, "CountDown");
        game.distanceText = text(items, "Distance", "0 m");
        game.coinsText = text(items, "Coins", "0");
        // The instructions panel starts hidden; the button inside it calls
        // OnIngameInstructionHide.
        game.ingameInstructions = ui(items, "IngameInstructions", false);
        label(button(game.ingameInstructions, "instructions", game.OnIngameInstructionHide).transform, "TapToStart", "TAP_TO_START");
        game.pauseBtn = (RectTransform)button(items, "pause", main.OnPauseClicked).transform;
        game.livesIndicators = new Image[4];
        for (int i = 0; i < 4; i++)
            game.livesIndicators[i] = image(items, "Life" + i);
        game.immortalityIndicator = image(items, "ImmortalityIndicator");
        game.doubleCoinsIndicator = image(items, "DoubleCoinsIndicator");
        // Both bar holders start inactive, and buildWorld later sets the bars' full width.
        game.imortalityBarHolder = ui(items, "ImmortalityBarHolder", false).gameObject;
        game.imortalityBar = (RectTransform)image(game.imortalityBarHolder.transform, "ImmortalityBar").transform;
        game.doubleCoinsBarHolder = ui(items, "DoubleCoinsBarHolder", false).gameObject;
        game.doubleCoinsBar = (RectTransform)image(game.doubleCoinsBarHolder.transform, "DoubleCoinsBar").transform;

        // Each dialog gets a type, a question key and a pair of yes and no handlers. The result
        // dialog passes a null key, so it gets no question label.
        game.pauseDialog = dialog(items, "PauseDialog", GameDialog.GameDialogType.PAUSE, "PAUSE", "resume", main.ResumeInGame, "pauseMenu", main.OnBackToMenuClicked);
        game.continueDialog = dialog(items, "ContinueDialog", GameDialog.GameDialogType.CONTINUE, "CONTINUE_QUESTION", "continue", main.OnContinueClicked, "refuse", main.OnContinueRefuseClicked);
        game.resultDialog = dialog(items, "ResultDialog", GameDialog.GameDialogType.RESULT, null, "playAgain", main.OnResetClicked, "resultMenu", main.OnBackToMenuClicked);
        return game;
    }

    private GameDialog dialog(Transform parent, string name, GameDialog.GameDialogType type, string questionKey, string yesName, UnityAction yes, string noName, UnityAction no)
    {
        GameDialog d = child(parent, name, typeof(RectTransform), typeof(GameDialog), typeof(ParticleSystem)).GetComponent<GameDialog>();
        d.type = type;
        // The dialog starts parked 1500 above its parent's centre, which is the position it keeps
        // as hidden.
        d.hiddenPosition = new Vector3(0, 1500, 0);
        d.transform.localPosition = d.hiddenPosition;
        d.particle = d.GetComponent<ParticleSystem>();
        // The dim is a sibling under parent rather than a child of the dialog, so it does not move
        // with the dialog. It starts transparent and disabled.
        d.dialogDim = image(parent, name + "Dim");
        d.dialogDim.color = new Color(0, 0, 0, 0);
        d.dialogDim.enabled = false;
        if (questionKey != null)
            label(d.transform, name + "Question", questionKey);
        d.yesButton = button(d.transform, yesName, yes).gameObject;
        d.noButton = button(d.transform, noName, no).gameObject;
        // Only CONTINUE dialogs get the price and coin texts, and only RESULT dialogs get the
        // result rows and the stamp.
        if (type == GameDialog.GameDialogType.CONTINUE)
        {
            d.continuePrice = text(d.transform, "ContinuePrice");
            d.totalCoins = text(d.transform, "TotalCoins");
            d.plus = text(d.transform, "Plus", "+");
            d.totalCoins2 = text(d.transform, "RunCoins");
        }
        if (type == GameDialog.GameDialogType.RESULT)
        {
            string[] keys = { "ENEMIES_KILLED", "DISTANCE", "GOLD", "TOTAL" };
            // These are row offsets, one per key. Each label and value is placed 1600 above its
            // row: DISTANCE, for example, sits at y 52 + 1600 = 1652, with the label at x -200 and
            // the value at x 200.
            float[] rows = { 133, 52, -32, 0 };
            Transform[] labels = new Transform[4];
            Text[] values = new Text[4];
            for (int i = 0; i < 4; i++)
            {
                labels[i] = label(d.transform, keys[i], keys[i]).transform;
                labels[i].localPosition = new Vector3(-200, rows[i] + 1600, 0);
                values[i] = text(d.transform, keys[i] + "Value");
                values[i].transform.localPosition = new Vector3(200, rows[i] + 1600, 0);
            }
            // Labels and values are assigned in the keys' order: enemies, distance, gold, total.
            d.enemiesKilled = labels[0];
            d.distanceRun = labels[1];
            d.goldGained = labels[2];
            d.totalGained = labels[3];
            d.enemiesKilledVal = values[0];
            d.distanceRunVal = values[1];
            d.goldGainedVal = values[2];
            d.totalGainedVal = values[3];
            d.stamp = ui(d.transform, "Stamp");
            d.stamp.localPosition = new Vector3(0, 1063, 0);
            d.stampText = text(d.stamp, "StampText");
        }
        return d;
    }

    // Fills the plain references a scene would hold: blank sprites and audio clips named after
    // their fields, and a particle system on the object that needs one.
    private static void fillPlaceholders(Transform parent)
    {
        // Passing true includes components on inactive objects, which takes in every screen under
        // the still-inactive root.
        foreach (MonoBehaviour mb in parent.GetComponentsInChildren<MonoBehaviour>(true))
        {
            foreach (FieldInfo field in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // Only public instance fields of UnityEngine.Object types that are still null are
                // touched. Fields that are already wired keep their values.
                if (!typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || (UnityEngine.Object)field.GetValue(mb) != null)
                    continue;
                // Placeholder names capitalise the field name, so startSprite becomes StartSprite.
                string name = char.ToUpperInvariant(field.Name[0]) + field.Name.Substring(1);
                // Sprites get a 1 x 1 blank sprite. Audio clips get 44100 samples on one channel
                // at 44100 Hz, one second long. Particle fields reuse the object's own
                // ParticleSystem when it has one, as dialogs do, and otherwise add one. Fields of
                // any other type stay null.
                if (field.FieldType == typeof(Sprite))
                    field.SetValue(mb, blank(name));
                else if (field.FieldType == typeof(AudioClip))
                    field.SetValue(mb, AudioClip.Create(name, 44100, 1, 44100, false));
                else if (field.FieldType == typeof(ParticleSystem))
                    field.SetValue(mb, mb.GetComponent<ParticleSystem>() ?? mb.gameObject.AddComponent<ParticleSystem>());
            }
        }
    }
}
