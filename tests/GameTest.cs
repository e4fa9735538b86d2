using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: its own save folder, a clean engine, fresh singletons; Data is the save the next build loads
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh temp folder per test, deleted in Dispose.
    /// </summary>
    protected readonly string dir = Directory.CreateTempSubdirectory().FullName;
    protected SceneBuilder scene;

    protected GameTest()
    {
        Application.persistentDataPath = dir;
        // A fixed culture, so a language taken from the system is English unless a test sets
        // another.
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        reset();
        PlayerController.Data = new PlayerController.PlayerData();
    }

    protected static PlayerController.PlayerData data => PlayerController.Data;
    protected GameWorldController world => scene.gameWorld;

    private static void reset()
    {
        Engine.Reset();
        MainController.i = null;
        SoundManager.i = null;
        AchievementsController.i = null;
        PlayerController.PlayerInstance = null;
        PlayerController.Data = null;
        // Looked up by name: renaming the field makes GetField return null and SetValue throw.
        typeof(GameWorldController).GetField("MOVE_WORLD", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // A fixed seed, so random draws repeat from run to run.
        UnityEngine.Random.InitState(7);
    }

    protected void save(Action<PlayerController.PlayerData> change)
    {
        change(data);
        PlayerController.Save();
    }

    protected void build()
    {
        reset();
        scene = SceneBuilder.Build();
        Engine.Step();
    }

    protected static void step(float seconds)
    {
        // Rounds up, unlike the host's wait: 0.01 s still steps one frame.
        for (int i = 0; i < seconds * 60; i++)
            Engine.Step();
    }

    protected void click(string name)
    {
        // Unlike the host's click, this does not check whether the button is active or its dialog
        // visible.
        scene.buttons[name].onClick.Invoke();
        Engine.Step();
    }

    protected static void key(KeyCode key)
    {
        Input.Press(key);
        Engine.Step();
    }

    // A run under way (instructions already seen); the generator spawns nothing, the test places what it needs
    protected void startRun(Action<PlayerController.PlayerData> change = null)
    {
        save(d => { d.firstStart = false; change?.Invoke(d); });
        build();
        // Puts spawning and holes far out of reach.
        world.worldGenerator.spawnStartDistance = world.worldGenerator.holeStartDistance = 1e9f;
        click("play");
        step(4.5f);
    }

    // Places a prefab dx ahead of the character, as the generator spawns
    protected void put(string path, float dx)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path), world.obstacleContainer.transform);
        go.transform.localPosition += new Vector3(scene.character.transform.localPosition.x + dx, 0, 0);
        // Appended unsorted, so left-to-right order holds only while each put lies beyond the
        // previous ones.
        world.obstacleContainer.content.Add(go.GetComponent<Movable>());
    }

    protected void die()
    {
        // One life left, so the obstacle one unit ahead ends the run.
        world.LIVES = 1;
        put(world.worldGenerator.obstaclePaths[0], 1f);
        step(0.5f);
    }

    protected static bool playing(string clip)
    {
        return SoundManager.i.audioSources.Exists(s => s.isPlaying && s.clip.name.StartsWith(clip));
    }

    public void Dispose()
    {
        reset(); // the scene saves as it goes: into this folder, before it is deleted
        Directory.Delete(dir, true);
    }
}
