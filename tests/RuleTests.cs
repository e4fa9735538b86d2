/*
 * xUnit tests that drive the game scene through the GameTest helpers (save, build, startRun,
 * click, key, put, step, die) and then read controller and world state to check rules. Each test
 * first seeds saved data, builds the scene, and either starts a run or clicks into a screen. It
 * then advances game time with step so timed effects can finish, and asserts on the resulting
 * values. The tests cover achievements, the shop, continues, end-of-run scoring, obstacles,
 * power-ups, holes, save loading and world pieces.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules, branches and error paths the jobs rest on
public class RuleTests : GameTest
{
    /// <summary>
    /// Each case feeds the same achievement 30 twice, with a new run in between. A cumulative type
    /// ends at 60, and a per-run type ends at 30. A type locked above the current achievementsLevel
    /// stays 0. With the 10 s time limit, a time of 11 gives 0 and a time of 5 gives 30.
    /// </summary>
    [Theory]
    [InlineData(1, 0, -1f, 60)] // DISTANCE over runs
    [InlineData(1, 1, -1f, 30)] // COINS, single run
    [InlineData(1, 5, -1f, 0)] // KILL, level 2
    [InlineData(1, 7, -1f, 30)] // UPGRADE_IMMORTALITY, any level
    [InlineData(2, 3, 11f, 30)] // TRIP, any time
    [InlineData(4, 9, 11f, 0)] // TRIP, within 10 s
    [InlineData(4, 9, 5f, 30)]
    public void Achievement_counts_by_level_run_and_time(int level, int index, float time, int value)
    {
        build();
        data.achievementsLevel = level;
        AchievementsController.Achievement achievement = data.achievements[index];
        AchievementsController.i.processAchievement(30, achievement.type, time);
        // Bumping runID between the two calls is what separates per-run counting from counting
        // across runs.
        data.runID++;
        AchievementsController.i.processAchievement(30, achievement.type, time);
        Assert.Equal(value, achievement.value);
    }

    [Theory]
    [InlineData("immortality")]
    [InlineData("lives")]
    [InlineData("doubleCoins")]
    public void Shop_without_coins_shakes_the_price_and_keeps_all(string upgrade)
    {
        // The coins are saved before build so the scene loads with 99. The expected values show
        // that each of these upgrade prices is above 99.
        save(d => d.coins = 99);
        build();
        click("shop");
        // 1.5 s of game time passes after opening the shop before any button is read or clicked.
        step(1.5f);
        Text price = scene.buttons[upgrade].GetComponentInChildren<Text>();
        click(upgrade);
        step(0.1f);
        // The refused purchase tints the price away from white within 0.1 s, and the tint is gone
        // by 1.1 s.
        Assert.NotEqual(Color.white, price.color);
        step(1f);
        Assert.Equal(Color.white, price.color);
        // Expected order is coins, then the immortality, lives and double-coins levels. Lives
        // start at level 1, and nothing is spent.
        Assert.Equal(new[] { 99, 0, 1, 0 }, new[] { data.coins, data.immortalityUpgradeLevel, data.livesUpgradeLevel, data.doubleCoinsUpgradeLevel });
    }

    [Fact]
    public void Shop_hides_maxed_upgrades_and_credits_upgrade_all()
    {
        // With lives at 4 the test expects the lives button already hidden and claimed. One
        // immortality purchase then completes the set and should set achievements[28].
        save(d => { d.coins = 600; d.achievementsLevel = 10; d.immortalityUpgradeLevel = 4; d.livesUpgradeLevel = 4; d.doubleCoinsUpgradeLevel = 5; });
        build();
        click("shop");
        step(1.5f);
        ShopController shop = scene.main.shopWorldController;
        Assert.False(shop.livesBtn.activeSelf);
        Assert.True(shop.claimedText[1].activeSelf);
        click("immortality");
        Assert.False(shop.immortalityBtn.activeSelf || shop.immortalityBtnBg.activeSelf || shop.glow[0].activeSelf);
        Assert.True(shop.claimedText[0].activeSelf);
        Assert.Same(shop.immortalityBarSprite, shop.immortalityBar.GetComponent<Image>().sprite);
        Assert.True(data.achievements[28].achieved);
    }

    /// <summary>
    /// The continue costs 20, taken from run coins first and then from saved coins. For example, 5
    /// run and 50 saved leaves 0 and 35. With 5 and 10 the total of 15 is too little, so nothing
    /// changes.
    /// </summary>
    [Theory]
    [InlineData(30, 0, 10, 0)]
    [InlineData(5, 50, 0, 35)]
    [InlineData(0, 50, 0, 30)]
    [InlineData(5, 10, 5, 10)]
    public void Continue_is_paid_from_run_coins_then_saved_coins(int runCoins, int savedCoins, int runLeft, int savedLeft)
    {
        startRun(d => d.coins = savedCoins);
        world.COINS_COLLECTED = runCoins;
        die();
        GameDialog dialog = world.continueDialog;
        // The yes button is shown only when run and saved coins together reach 20.
        Assert.Equal(runCoins + savedCoins >= 20, dialog.yesButton.activeSelf);
        if (dialog.yesButton.activeSelf)
            click("continue");
        Assert.Equal(runLeft, world.COINS_COLLECTED);
        Assert.Equal(savedLeft, data.coins);
    }

    /// <summary>
    /// Score is kills × 5 plus whole distance. Kills of 41 give NO_MERCY and 21 give BRUTAL.
    /// Distance 301 gives WHAT_A_THIEF. Distance 100 gives UNTOUCHABLE when never hit and EPIC
    /// otherwise, and 99 gives GOOD.
    /// </summary>
    [Theory]
    [InlineData(41, 0, true, "NO_MERCY")]
    [InlineData(0, 301, true, "WHAT_A_THIEF")]
    [InlineData(21, 0, true, "BRUTAL")]
    [InlineData(0, 100, true, "UNTOUCHABLE")]
    [InlineData(0, 100, false, "EPIC")]
    [InlineData(0, 99, true, "GOOD")]
    public void Death_without_continues_left_scores_and_stamps(int kills, float distance, bool untouched, string stamp)
    {
        startRun();
        // Using up every continue price means death goes straight to the result dialog rather than
        // the continue dialog.
        world.continueCount = GameConfig.continuePrices.Length;
        world.ENEMIES_KILLED = kills;
        world.TOTAL_DISTANCE = distance;
        world.noEnemyHits = untouched;
        die();
        step(5f);
        GameDialog result = world.resultDialog;
        // The distance is read back from the world and truncated, as the game's score shows it.
        int score = kills * 5 + (int)world.TOTAL_DISTANCE;
        Assert.Equal(LanguageManager.Instance.GetTextValue(stamp), result.stampText.text);
        Assert.Equal(score.ToString(), result.totalGainedVal.text);
        Assert.Equal(score, data.maxScore);
    }

    /// <summary>
    /// Lives start at 2, and a missed obstacle costs one. Space clears obstacle 0, and DownArrow
    /// clears 3 and 4. Index 5 selects the enemy, which RightArrow kills and which costs a life
    /// when left alone.
    /// </summary>
    [Theory]
    [InlineData(0, KeyCode.None, 1, 0)]
    [InlineData(0, KeyCode.Space, 2, 0)]
    [InlineData(3, KeyCode.None, 1, 0)]
    [InlineData(3, KeyCode.DownArrow, 2, 0)]
    [InlineData(4, KeyCode.DownArrow, 2, 0)]
    [InlineData(5, KeyCode.RightArrow, 2, 1)]
    [InlineData(5, KeyCode.None, 1, 0)]
    public void Character_meets_obstacles(int obstacle, KeyCode key, int lives, int kills)
    {
        startRun();
        WorldGenerator generator = world.worldGenerator;
        put(obstacle < 5 ? generator.obstaclePaths[obstacle] : generator.enemyPath, 3f);
        GameTest.key(key);
        step(0.6f);
        Assert.Equal(lives, world.LIVES);
        Assert.Equal(kills, world.ENEMIES_KILLED);
        // Only an enemy hit clears noEnemyHits, so obstacle hits leave it true.
        Assert.Equal(obstacle < 5 || lives == 2, world.noEnemyHits);
    }

    /// <summary>
    /// Power-up 0 makes one coin count as 2. Power-up 1 shields the next obstacle, so lives stay 2.
    /// Power-up 2 heals from 1 back to 2. Six more seconds let both timed effects and their bar
    /// expire.
    /// </summary>
    [Fact]
    public void Character_power_ups_double_coins_shield_and_heal_then_run_out()
    {
        startRun();
        string[] powerUps = world.worldGenerator.powerUpPaths;
        put(powerUps[0], 1f);
        put(world.worldGenerator.coinPath, 2f);
        step(0.3f);
        Assert.True(world.doubleCoinsIndicator.enabled && world.usedBonus);
        Assert.Equal(2, world.COINS_COLLECTED);
        put(powerUps[1], 1f);
        put(world.worldGenerator.obstaclePaths[0], 2f);
        step(0.3f);
        Assert.True(world.immortalityIndicator.enabled);
        Assert.Equal(2, world.LIVES);
        world.LIVES = 1;
        put(powerUps[2], 1f);
        step(0.3f);
        Assert.Equal(2, world.LIVES);
        step(6f);
        Assert.False(world.immortalityIndicator.enabled || world.doubleCoinsIndicator.enabled || world.imortalityBarHolder.activeSelf);
    }

    [Fact]
    public void Character_falls_into_a_hole_and_loses_all_lives()
    {
        startRun();
        float x = scene.character.transform.position.x;
        // The hole is made in the first ground piece starting ahead of the character, so the run
        // reaches it.
        Ground ground = (Ground)world.groundContainer.content.Find(g => g.getLeftBoundPosition() > x);
        ground.setState(GroundContainer.GroundState.DAMAGED, world.groundContainer);
        Assert.Same(world.groundContainer.damagedGround, ground.spriteRenderer[0].sprite);
        Assert.True(ground.damagedGroundColliders.activeSelf);
        Assert.False(ground.normalGroundColliders.activeSelf);
        // Falling in takes every life at once and opens the continue dialog within 2.5 s.
        step(2.5f);
        Assert.Equal(0, world.LIVES);
        Assert.True(world.continueDialog.dialogVisible);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void Save_holding_a_foreign_type_is_refused(int which)
    {
        // Both values are valid BinaryFormatter payloads written to the save path. Load must still
        // reject them with SerializationException.
        object[] foreign = { new Hashtable(), new Dictionary<int, int>() };
        using (FileStream file = File.Create(dir + "/save.gd"))
            new BinaryFormatter().Serialize(file, foreign[which]);
        Assert.Throws<SerializationException>(() => PlayerController.Load());
    }

    [Fact]
    public void World_pieces_looks_colliders_and_bounds()
    {
        build();
        GameObject prefab = (GameObject)Resources.Load(world.worldGenerator.obstaclePaths[0]);
        Sprite look = SceneBuilder.blank("Look");
        // The alternate look is set on the prefab, so the instance shows it from creation.
        prefab.GetComponent<Obstacle>().alternateLook = new[] { look };
        Obstacle obstacle = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<Obstacle>();
        Assert.Same(look, obstacle.GetComponent<SpriteRenderer>().sprite);

        RandomEnemy enemy = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(world.worldGenerator.enemyPath))).GetComponent<RandomEnemy>();
        // After one engine step exactly one enemy kind among the children is active.
        Engine.Step();
        int shown = 0;
        foreach (Transform kind in enemy.transform)
            shown += kind.gameObject.activeSelf ? 1 : 0;
        Assert.Equal(1, shown);

        GameObject go = new GameObject("Decor");
        // The object stays inactive while its sprites are wired, so Decor's setup on activation
        // sees them.
        go.SetActive(false);
        Decor decor = go.AddComponent<Decor>();
        decor.startSprite = SceneBuilder.add<SpriteRenderer>(go.transform, "Start");
        decor.endSprite = SceneBuilder.add<SpriteRenderer>(go.transform, "End");
        decor.startSprite.sprite = SceneBuilder.blank("Start", 2, 1);
        decor.endSprite.sprite = SceneBuilder.blank("End", 2, 2);
        decor.endSprite.transform.localPosition = new Vector3(4, 0, 0);
        go.SetActive(true);
        // -1 is half the start sprite's 2-unit width left of the origin. 5 is the end sprite's x
        // of 4 plus half its width.
        Assert.Equal(new[] { -1f, 5f }, new[] { decor.getLeftBoundPosition(), decor.getRightBoundPosition() });
    }
}
