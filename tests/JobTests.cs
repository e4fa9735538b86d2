/*
 * Plays the game through the GameTest helpers. Each test writes save data, builds the scene, and
 * then drives it with button clicks, key presses and steps of whole seconds at 60 frames each.
 * Then it checks texts, sounds, saved data and world state. The order matters: save comes before
 * build, because the build loads that save. Load is called afterwards to prove a change reached
 * the file. Theories run the same test once per InlineData row.
 */
using System;
using System.Globalization;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;
using Type = AchievementsController.AchievementType;

// One test a job of DESIGN.md's list, played through the program
public class JobTests : GameTest
{
    /// <summary>
    /// Row one: achievement 3 not achieved, so the badge x scale is 0. Row two: achieved, so the
    /// scale is 1.
    /// </summary>
    [Theory]
    [InlineData(false, 0f)]
    [InlineData(true, 1f)]
    public void J01_start_shows_coins_best_score_badge_and_music(bool achieved, float badge)
    {
        // Written before build so that the menu shows these loaded values.
        save(d => { d.coins = 120; d.maxScore = 77; d.achievements[3].achieved = achieved; });
        build();
        step(0.5f);
        MenuWorldController menu = scene.main.menuWorldController;
        Assert.Equal("120", menu.totalCoins.text);
        Assert.Equal("77", menu.maxScore.text);
        Assert.Equal(badge, menu.newAchievementImage.localScale.x);
        Assert.True(SoundManager.i.menuMusicSource.isPlaying);
    }

    [Fact]
    public void J01_host_answers_a_mistyped_key_or_wait_and_goes_on()
    {
        StringWriter output = new StringWriter();
        // A mistyped key and a non-number wait must each get a reply, and the host must then go on
        // to answer screen and quit.
        Console.SetIn(new StringReader("key Spcae\nwait abc\nscreen\nquit\n"));
        Console.SetOut(output);
        // Passing dir points the host at this test's own save folder.
        Program.Main(new[] { dir });
        // Removing carriage returns makes the expected text match whatever newline WriteLine
        // writes.
        Assert.Contains("no key Spcae\nnot a number of seconds: abc\nscreen: menu", output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void J02_sound_toggle_is_saved()
    {
        build();
        click("sounds");
        Assert.True(SoundManager.i.menuMusicSource.mute);
        // The rebuild loads the saved sounds=false, so the music starts muted.
        build();
        Assert.False(data.sounds);
        Assert.True(SoundManager.i.menuMusicSource.mute);
        click("sounds");
        Assert.False(SoundManager.i.menuMusicSource.mute);
        Assert.True(SoundManager.i.menuMusicSource.isPlaying);
    }

    [Fact]
    public void J03_shop_buys_an_upgrade()
    {
        // 250 coins buy the first immortality level at 100, leaving 150, and the next price is
        // 200.
        save(d => d.coins = 250);
        build();
        click("shop");
        step(1.5f);
        ShopController shop = scene.main.shopWorldController;
        // glow[0] is on while the coins cover the price: 250 ≥ 100 before the purchase, 150 < 200
        // after it.
        Assert.True(shop.glow[0].activeSelf);
        click("immortality");
        step(0.5f);
        Assert.Equal("150", shop.totalCoins.text);
        Assert.Equal("200", shop.immortalityPriceText.text);
        Assert.False(shop.glow[0].activeSelf);
        // Level 1 of five levels fills one fifth of the 322.3 bar.
        Assert.Equal(322.3f / 5, shop.immortalityBar.sizeDelta.x, 2);
        Assert.True(data.achievements[7].achieved);
        PlayerController.Load();
        Assert.Equal(1, data.immortalityUpgradeLevel);
    }

    [Fact]
    public void J04_achievements_show_progress_and_claim_adds_coins()
    {
        save(d => { d.coins = 10; d.achievementsLevel = 2; d.achievements[0].value = 100; d.achievements[0].achieved = true; });
        build();
        AchievementsControllerView view = scene.main.achievementsControllerView;
        view.achievementGroup.transform.GetChild(3).gameObject.SetActive(false);
        click("achievements");
        step(1.5f);
        AchievementEntry entry = view.achievementEntryList[0];
        Assert.Equal("100/100", entry.progress.text);
        Assert.False(view.achievScrollContent.GetChild(0).GetChild(3).gameObject.activeSelf);
        Assert.True(view.achievScrollContent.GetChild(1).GetChild(3).gameObject.activeSelf);
        // Claiming raises the coins from 10 to 60, a reward of 50, and the reward text turns into
        // a tick.
        entry.claimBtn.onClick.Invoke();
        Assert.Equal("60", view.totalCoins.text);
        Assert.Equal("✔", entry.reward.text);
        PlayerController.Load();
        Assert.True(data.achievements[0].claimed);
        Assert.Equal(60, data.coins);
    }

    [Fact]
    public void J05_info_screen_shows_its_text_and_lifts_the_dimm()
    {
        build();
        click("info");
        step(3f);
        Assert.StartsWith("Run as far", scene.main.infoController.infoCanvasItems.GetComponentInChildren<Text>().text);
        // The dimm's alpha must be 0 once the info screen is open.
        Assert.Equal(0f, scene.main.dimmReference.color.a);
    }

    [Fact]
    public void J06_play_shows_instructions_counts_down_and_scrolls()
    {
        build();
        // With firstStart left at its default, play shows the instructions before the run.
        click("play");
        step(1.5f);
        Assert.True(world.ingameInstructions.gameObject.activeSelf);
        click("instructions");
        step(1f);
        // After the instructions close, the world still stands; it moves about three seconds after
        // the click.
        Assert.False(GameWorldController.IsWorldMoving());
        step(2f);
        Assert.True(GameWorldController.IsWorldMoving());
        step(1.5f);
        Assert.NotEqual("0 m", world.distanceText.text);
        Assert.NotEmpty(world.obstacleContainer.content);
        // Setting the distance to 50 makes the speed rise: above 9 after 0.5 s, between 9.2 and
        // 9.8 after 1 s, and 10 to one decimal after 2.5 s.
        world.TOTAL_DISTANCE = 50;
        step(0.5f);
        Assert.True(world.SPEED > 9);
        step(0.5f);
        Assert.InRange(world.SPEED, 9.2f, 9.8f);
        step(1.5f);
        Assert.Equal(10f, world.SPEED, 1);
    }

    [Fact]
    public void J07_character_jumps_twice_and_collects_a_coin()
    {
        startRun(d => d.achievementsLevel = 6);
        key(KeyCode.Space);
        Assert.True(playing("JumpSound"));
        key(KeyCode.Space);
        // A third press leaves DoubleJump in place, and achievements[17] counts only 1.
        key(KeyCode.Space);
        Assert.Equal("DoubleJump", scene.character.skeletonAnimation.state.GetCurrent(0).Animation.Name);
        Assert.Equal(1, data.achievements[17].value);
        step(1.5f);
        // After 1.5 s the character stands exactly on GROUND_TOP again.
        Assert.Equal(SceneBuilder.GROUND_TOP, scene.character.transform.position.y);
        // A coin placed 1 unit ahead is reached within 0.3 s.
        put(world.worldGenerator.coinPath, 1f);
        step(0.3f);
        Assert.Equal("1", world.coinsText.text);
        Assert.True(playing("CoinSound"));
        Assert.Equal(1, data.achievements[15].value);
    }

    [Fact]
    public void J08_pause_by_escape_application_or_button_and_escape_again_to_menu()
    {
        startRun();
        // These 5 coins must later appear in the menu total after leaving through the pause
        // dialog.
        world.COINS_COLLECTED = 5;
        key(KeyCode.Escape);
        step(0.2f);
        Assert.True(world.pauseDialog.dialogVisible);
        float distance = world.TOTAL_DISTANCE;
        step(1f);
        // The distance stays frozen while the pause dialog is open.
        Assert.Equal(distance, world.TOTAL_DISTANCE);
        click("resume");
        step(0.3f);
        Assert.True(world.TOTAL_DISTANCE > distance);
        // Pausing the application opens the same pause dialog.
        Engine.ApplicationPause(true);
        step(0.2f);
        Assert.True(world.pauseDialog.dialogVisible);
        click("resume");
        step(0.3f);
        click("pause");
        step(0.2f);
        Assert.True(world.pauseDialog.dialogVisible);
        // Escape while paused goes back to the menu and adds the run's coins.
        key(KeyCode.Escape);
        step(1f);
        Assert.True(scene.main.menuWorldController.isActiveAndEnabled);
        Assert.Equal("5", scene.main.menuWorldController.totalCoins.text);
    }

    [Fact]
    public void J09_death_offers_a_continue_paid_with_coins()
    {
        // With 100 coins, the first continue costs 20 and leaves 80; the next death asks 40.
        startRun(d => d.coins = 100);
        die();
        Assert.True(world.continueDialog.dialogVisible);
        Assert.Equal("20", world.continueDialog.continuePrice.text);
        click("continue");
        Assert.Equal(80, data.coins);
        step(4f);
        Assert.True(GameWorldController.IsWorldMoving());
        Assert.True(data.achievements[2].achieved);
        die();
        Assert.Equal("40", world.continueDialog.continuePrice.text);
    }

    [Fact]
    public void J10_refuse_shows_the_result_and_saves_best_score_and_coins()
    {
        startRun();
        world.COINS_COLLECTED = 7;
        world.ENEMIES_KILLED = 2;
        die();
        click("refuse");
        step(5f);
        GameDialog result = world.resultDialog;
        // The expected score is 10 plus the whole metres plus the 7 coins, so 25.8 m gives 10 + 25
        // + 7 = 42.
        int score = 10 + (int)world.TOTAL_DISTANCE + 7;
        Assert.Equal(score.ToString(), result.totalGainedVal.text);
        Assert.Equal("7", result.goldGainedVal.text);
        Assert.Equal("Good!", result.stampText.text);
        Assert.True(result.yesButton.activeSelf);
        PlayerController.Load();
        Assert.Equal(score, data.maxScore);
        Assert.Equal(7, data.coins);
    }

    [Fact]
    public void J11_play_again_rebuilds_the_default_scene()
    {
        startRun();
        // The ground piece count from the first run; after playing again, the container's child
        // count must match it.
        int pieces = world.groundContainer.content.Count;
        die();
        click("refuse");
        step(5f);
        click("playAgain");
        step(0.5f);
        Assert.Equal(pieces, world.groundContainer.transform.childCount);
        // The first ground piece is back at its first default local position.
        Assert.Equal(world.defaultScene.defaultList[0].localPosition, world.groundContainer.content[0].transform.localPosition);
        Assert.Empty(world.obstacleContainer.content);
        step(3.5f);
        Assert.True(GameWorldController.IsWorldMoving());
        // The second run gets runID 2.
        Assert.Equal(2, data.runID);
    }

    [Theory]
    [InlineData("shop", "shopBack")]
    [InlineData("achievements", "achievementsBack")]
    [InlineData("info", "infoBack")]
    public void J12_back_returns_to_the_menu(string screen, string back)
    {
        build();
        click(screen);
        step(1.5f);
        click(back);
        step(1f);
        Assert.True(scene.main.menuWorldController.isActiveAndEnabled);
        // The back button is no longer active once the menu is back.
        Assert.False(scene.buttons[back].isActiveAndEnabled);
    }

    [Fact]
    public void J13_exit_dialog_cancels_and_quits_saving()
    {
        bool quit = false;
        // Subscribed before the build so that the quit from the exit dialog is seen.
        Application.quitting += () => quit = true;
        build();
        GameDialog exit = scene.main.menuWorldController.exitDialog;
        step(0.3f);
        key(KeyCode.Escape);
        Assert.True(exit.dialogVisible);
        click("exitNo");
        step(0.3f);
        Assert.False(exit.dialogVisible);
        // Changed only in memory; quitting through the exit dialog must save it, and Load checks
        // that.
        data.coins = 99;
        key(KeyCode.Escape);
        step(0.3f);
        // Escape while the exit dialog is open quits the game.
        key(KeyCode.Escape);
        Assert.True(quit);
        PlayerController.Load();
        Assert.Equal(99, data.coins);
    }

    [Fact]
    public void J14_save_is_written_at_start_and_loads_back()
    {
        // The fresh folder has no save yet, so Load gives false.
        Assert.False(PlayerController.Load());
        build();
        Assert.True(File.Exists(dir + "/save.gd"));
        data.coins = 42;
        data.achievements[4].value = 2;
        PlayerController.Save();
        PlayerController.Data = null;
        Assert.True(PlayerController.Load());
        Assert.Equal(42, data.coins);
        Assert.Equal(2, data.achievements[4].value);
        // A corrupted save starts the game with 0 coins and leaves a file that loads again.
        File.WriteAllText(dir + "/save.gd", "corrupted");
        build();
        step(0.5f);
        Assert.Equal("0", scene.main.menuWorldController.totalCoins.text);
        Assert.True(PlayerController.Load());
    }

    /// <summary>
    /// A saved id from 0 to 5 picks the language. With id 9, or with -1 on sk-SK, the text is
    /// English. With -1 and a German, Russian or Brazilian system culture, the text follows that
    /// culture.
    /// </summary>
    [Theory]
    [InlineData(0, "de-DE", "Play")]
    [InlineData(1, "en-US", "Spielen")]
    [InlineData(2, "en-US", "Jogar")]
    [InlineData(3, "en-US", "Jouer")]
    [InlineData(4, "en-US", "Jugar")]
    [InlineData(5, "en-US", "Gioca")]
    [InlineData(9, "de-DE", "Play")]
    [InlineData(-1, "de-DE", "Spielen")]
    [InlineData(-1, "ru-RU", "Играть")]
    [InlineData(-1, "pt-BR", "Jogar")]
    [InlineData(-1, "sk-SK", "Play")]
    public void J15_language_from_the_saved_id_else_the_system(int lang, string culture, string play)
    {
        save(d => d.lang = lang);
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        build();
        Assert.Equal(play, scene.buttons["play"].GetComponentInChildren<Text>().text);
        // The Localize extension must give the same text as the button.
        Assert.Equal(play, "PLAY".Localize());
    }

    [Fact]
    public void J16_three_achieved_unlock_the_next_level()
    {
        build();
        AchievementsController.i.processAchievement(100, Type.DISTANCE);
        AchievementsController.i.processAchievement(50, Type.COINS);
        // Two achieved achievements leave the level at 1; the third one, CONTINUE, raises it to 2.
        Assert.Equal(1, data.achievementsLevel);
        AchievementsController.i.processAchievement(1, Type.CONTINUE);
        Assert.Equal(2, data.achievementsLevel);
        AchievementsController.i.processAchievement(1, Type.KILL);
        // On level 2, a KILL counts into achievements[5].
        Assert.Equal(1, data.achievements[5].value);
    }

    [Fact]
    public void J17_world_pieces_recycle_behind_the_last_one()
    {
        startRun();
        AbstractContainer[] containers = { world.groundContainer, world.wallContainer, world.snowOnGroundContainer };
        int[] counts = Array.ConvertAll(containers, c => c.content.Count);
        Movable[] pool = world.wallContainer.worldPool.ToArray();
        Transform snow = world.snowOnGroundContainer.content[0].transform;
        // Lifts one snow piece by 1; it must be back at y -2.54 after recycling.
        snow.localPosition += Vector3.up;
        step(3f);
        for (int c = 0; c < containers.Length; c++)
        {
            var content = containers[c].content;
            // The piece counts stay the same, and neighbouring pieces touch to three decimals.
            Assert.Equal(counts[c], content.Count);
            for (int i = 1; i < content.Count; i++)
                Assert.Equal(content[i - 1].getRightBoundPosition(), content[i].getLeftBoundPosition(), 3);
        }
        // At least one parked wall piece from the pool is in use by now.
        Assert.Contains(world.wallContainer.content, w => Array.IndexOf(pool, w) >= 0);
        Assert.Equal(-2.54f, snow.localPosition.y);
    }

    [Fact]
    public void J18_shadow_dimmer_fades_the_shadow_as_the_character_rises()
    {
        startRun();
        SpriteRenderer shadow = scene.character.GetComponent<ShadowDimmer>().shadows[0];
        Engine.Step();
        // On the ground, after one frame, the shadow is fully opaque.
        Assert.Equal(1f, shadow.color.a);
        key(KeyCode.Space);
        step(0.3f);
        float height = scene.character.transform.position.y - shadow.transform.position.y;
        // Alpha is 51·(5 − height − 0.35)/255, so a height of 1 gives 51·3.65/255 = 0.73.
        Assert.Equal(51f * (5 - height - 0.35f) / 255, shadow.color.a, 4);
    }

    [Fact]
    public void J19_lightning_strikes_a_bolt_with_the_overlay_until_stopped()
    {
        startRun();
        LightningEffect effect = world.GetComponentInChildren<LightningEffect>();
        effect.StartEffect();
        // Steps up to 600 frames, 10 s, until the overlay has a tween.
        for (int i = 0; i < 600 && effect.lightOverlay.tween == null; i++)
            Engine.Step();
        DOTweenAnimation struck = Array.Find(effect.lightnings, l => l.tween != null);
        Assert.True(struck.tween.IsPlaying());
        // The overlay lasts exactly as long as the bolt.
        Assert.Equal(struck.duration, effect.lightOverlay.duration);
        effect.StopEffect();
        Tween overlay = effect.lightOverlay.tween;
        step(10f);
        // After StopEffect, no new overlay tween is made in 10 s of frames.
        Assert.Same(overlay, effect.lightOverlay.tween);
    }

    [Fact]
    public void J20_flip_clip_plays_its_template()
    {
        SpineSkeletonFlipClip clip = ScriptableObject.CreateInstance<SpineSkeletonFlipClip>();
        clip.template.flipX = true;
        Playable playable = clip.CreatePlayable(PlayableGraph.Create(), null);
        SpineSkeletonFlipBehaviour flip = ((ScriptPlayable<SpineSkeletonFlipBehaviour>)playable).GetBehaviour();
        // The behaviour created from the clip carries the template's flipX.
        Assert.True(flip.flipX);
    }
}
