/*
 * Runs the game without a window and drives it from text commands. Main takes the save folder from
 * the first argument, builds the scene and steps one frame. It then reads stdin line by line and
 * prints one reply per non-blank line. run picks a command by its name and word count. click, call
 * and screen read the built scene kept in the shared scene field. Most commands that change the
 * game step one more frame, so their reply comes after the game has reacted. quit is set by the
 * quit command or by Application.quitting, and it ends both the read loop and a wait that is still
 * running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The start: does Unity's part. Builds the scene, then reads the player's commands from stdin,
// one a line, and runs frames of 1/60 s. An optional argument names the save folder.
public static class Program
{
    /// <summary>
    /// Set once in Main, before any command runs; click, call, screen and world all read from it.
    /// </summary>
    private static SceneBuilder scene;
    private static bool quit;

    public static void Main(string[] args)
    {
        if (args.Length > 0)
            Application.persistentDataPath = args[0];
        // Lets a quit started inside the game, such as from the exit dialog, stop the read loop
        // and cut a running wait short.
        Application.quitting += () => quit = true;
        scene = SceneBuilder.Build();
        Engine.Step();
        Console.WriteLine("Save file: " + Application.persistentDataPath + "/save.gd");
        string line;
        // Ends at end of input, when ReadLine gives null, or once quit is set.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries keeps runs of spaces from making empty words, so a blank line
            // gives no words and prints nothing.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0)
                Console.WriteLine(run(words));
        }
    }

    private static string run(string[] words)
    {
        // The key joins the name and the word count, so "wait 2" becomes "wait/2". A bare "wait"
        // becomes "wait/1", matches no case and prints the help text.
        switch (words[0] + "/" + words.Length)
        {
            case "wait/2":
                // The invariant culture makes "." the decimal point, and AllowThousands accepts
                // "1,000" as 1000.
                if (!double.TryParse(words[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double seconds))
                    return "not a number of seconds: " + words[1];
                // For example, 0.5 s becomes 30 frames and 2 s becomes 120. Math.Round rounds
                // halves to even, so 0.5 frames rounds to 0.
                int frames = (int)Math.Round(seconds * 60);
                // The loop stops early if the game quits, but the reply still echoes the requested
                // seconds.
                for (int i = 0; i < frames && !quit; i++)
                    Engine.Step();
                return "waited " + words[1] + " s";
            case "key/2":
                // ignoreCase lets "space" match KeyCode.Space.
                if (!Enum.TryParse(words[1], true, out KeyCode key))
                    return "no key " + words[1];
                Input.Press(key);
                Engine.Step();
                return "pressed " + words[1];
            case "click/2":
                return click(words[1]);
            case "pause/1":
            case "resume/1":
                // Only "pause" or "resume" reach this line, so the flag is true only for pause.
                // Adding "d" to the reply gives "paused" or "resumed".
                Engine.ApplicationPause(words[0] == "pause");
                Engine.Step();
                return "application " + words[0] + "d";
            case "call/3":
                return call(words[1], words[2]);
            case "screen/1":
                return screen();
            case "quit/1":
                quit = true;
                return "bye";
            default:
                return "commands: wait <seconds>, key <KeyCode>, click <button>, pause, resume, call <object> <method>, screen, quit";
        }
    }

    private static string click(string name)
    {
        Button button;
        // "claimN" picks the Nth achievement entry's claim button, counting from 1, so "claim1" is
        // entries[0]. A number out of range leaves button null. A name like "claimx", with no
        // number after "claim", falls through to the named lookup.
        if (name.StartsWith("claim") && int.TryParse(name.Substring(5), out int id))
        {
            var entries = scene.main.achievementsControllerView.achievementEntryList;
            button = id >= 1 && id <= entries.Count ? entries[id - 1].claimBtn : null;
        }
        else
        {
            scene.buttons.TryGetValue(name, out button);
        }
        if (button == null)
            return "no button " + name + "; buttons: " + string.Join(", ", scene.buttons.Keys) + ", claim1..claim30";
        // A button inside a dialog whose dialogVisible is false still counts as hidden, even if
        // the button itself is active and interactable.
        if (!button.isActiveAndEnabled || !button.interactable || hiddenDialogs().Exists(d => Array.IndexOf(d.GetComponentsInChildren<Button>(), button) >= 0))
            return name + " is not clickable now";
        // Calls the click listeners directly, with no pointer event, then steps one frame so the
        // reply reflects the result.
        button.onClick.Invoke();
        Engine.Step();
        return "clicked " + name;
    }

    private static string call(string objectName, string methodName)
    {
        // Passing true also searches inactive objects. The first MonoBehaviour whose object has
        // the given name and a public parameterless method is the one called.
        foreach (MonoBehaviour mb in scene.root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            // Type.EmptyTypes matches only the overload that takes no parameters.
            MethodInfo method = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
            if (mb.name == objectName && method != null)
            {
                method.Invoke(mb, null);
                Engine.Step();
                return "called " + objectName + "." + methodName;
            }
        }
        return "no public method " + methodName + " on " + objectName;
    }

    // What a player sees of the run: speed, the character's animation, lives, power-ups, and the holes, obstacles and collectables ahead (distance from the character).
    private static string world(GameWorldController game)
    {
        float x = scene.character.transform.position.x;
        Spine.TrackEntry animation = scene.character.skeletonAnimation.state.GetCurrent(0);
        // GetCurrent gives null when track 0 has no animation, so the ?. makes the animation part
        // empty.
        string text = "\nspeed: " + game.SPEED.ToString("F1", CultureInfo.InvariantCulture) + ", animation: " + animation?.Animation.Name
            + "\nlives: " + game.LIVES + (game.immortalityIndicator.enabled ? ", immortality" : "") + (game.doubleCoinsIndicator.enabled ? ", double coins" : "") + "\nahead:";
        foreach (Movable m in game.groundContainer.content)
        {
            if (((Ground)m).groundState == GroundContainer.GroundState.DAMAGED && m.getRightBoundPosition() > x)
                text += " hole@" + (m.getLeftBoundPosition() + m.getObjectWidth() / 2 - x).ToString("F1", CultureInfo.InvariantCulture);
        }
        foreach (Movable m in game.obstacleContainer.content)
        {
            // Lists only pieces that canBeMet still accepts, whose right edge is ahead of the
            // character and whose left edge is below CAMERA_W. The distance is measured to the
            // left edge.
            if (ObstacleContainer.canBeMet(m) && m.getRightBoundPosition() > x && m.getLeftBoundPosition() < MainController.CAMERA_W)
                text += " " + m.prefabPath + "@" + (m.getLeftBoundPosition() - x).ToString("F1", CultureInfo.InvariantCulture);
        }
        return text;
    }

    private static GameDialog[] dialogs()
    {
        GameWorldController game = scene.main.gameWorldController;
        return new[] { scene.main.menuWorldController.exitDialog, game.pauseDialog, game.continueDialog, game.resultDialog };
    }

    private static List<GameDialog> hiddenDialogs()
    {
        return new List<GameDialog>(dialogs()).FindAll(d => !d.dialogVisible);
    }

    private static string screen()
    {
        MainController main = scene.main;
        // The first active controller in this order names the screen. If none is active, the
        // screen is "none".
        string shown = main.menuWorldController.isActiveAndEnabled ? "menu" : main.shopWorldController.isActiveAndEnabled ? "shop"
            : main.achievementsControllerView.isActiveAndEnabled ? "achievements" : main.infoController.isActiveAndEnabled ? "info"
            : main.gameWorldController.isActiveAndEnabled ? "game" : "none";
        SoundManager sounds = SoundManager.i;
        string text = "screen: " + shown + "\nsounds: " + (PlayerController.Data.sounds ? "on" : "off")
            + (sounds.menuMusicSource.isPlaying && !sounds.menuMusicSource.mute ? ", menu music" : "")
            + (sounds.gameMusicSource.isPlaying && !sounds.gameMusicSource.mute ? ", game music" : "")
            + (main.menuWorldController.newAchievementImage.gameObject.activeInHierarchy && main.menuWorldController.newAchievementImage.localScale.x > 0 ? "\nnew achievement badge" : "");
        if (shown == "game")
            text += world(main.gameWorldController);
        // Collects the texts of hidden dialogs so the list below leaves them out.
        List<Text> hidden = new List<Text>();
        foreach (GameDialog dialog in hiddenDialogs())
            hidden.AddRange(dialog.GetComponentsInChildren<Text>());
        foreach (GameDialog dialog in dialogs())
        {
            if (dialog.dialogVisible)
                text += "\ndialog: " + dialog.name;
        }
        // Without includeInactive, texts on inactive objects are skipped; disabled Text components
        // are skipped by the check below.
        foreach (Text t in scene.root.GetComponentsInChildren<Text>())
        {
            if (t.enabled && !hidden.Contains(t))
                text += "\n  " + t.name + ": " + t.text;
        }
        return text;
    }
}
