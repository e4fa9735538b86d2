/*
 * Assembles the running world under the game screen's controller. The containers are created and
 * handed to GameWorldController's fields first, then the prefab templates are registered, and only
 * after that is the starting layout instantiated from them by path. The layout is a list of
 * DefaultScene entries that is stored on DefaultScene and also walked once here. A "." entry in
 * that list switches all later parentless entries into a pool under the wall container. The
 * character, its shadow and the lightning effect are added last, all under the same world
 * transform.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

// The world part of the scene: the five containers, the generator, the starting layout (also built
// into the containers for the first run, as GameWorldController.resetGameWorld builds it), the character
// and the prefabs the layout and the generator load through Resources.
public partial class SceneBuilder
{
    public const float GROUND_TOP = -3f; // the character's feet; CAMERA_W is 9.6, so the screen spans x -9.6..9.6
    public const string GROUND = "World/Ground", WALL = "World/Wall", SNOW = "World/SnowOnGround";

    /// <summary>
    /// Relies on buildGame having already set gameWorld and on main being set, since every
    /// container, both bars and the character hang off them.
    /// </summary>
    private void buildWorld()
    {
        Transform world = gameWorld.transform;
        GroundContainer ground = gameWorld.groundContainer = add<GroundContainer>(world, "GroundContainer");
        ground.normalGround = blank("NormalGround", 9.6f, 2f);
        ground.damagedGround = blank("DamagedGround", 9.6f, 2f);
        WallContainer wall = gameWorld.wallContainer = add<WallContainer>(world, "WallContainer");
        gameWorld.obstacleContainer = add<ObstacleContainer>(world, "ObstacleContainer");
        gameWorld.raisedGroundContainer = add<RaisedGroundContainer>(world, "RaisedGroundContainer");
        SnowOnGroundContainer snow = gameWorld.snowOnGroundContainer = add<SnowOnGroundContainer>(world, "SnowOnGroundContainer");
        WorldGenerator generator = gameWorld.worldGenerator = add<WorldGenerator>(world, "WorldGenerator");
        gameWorld.mistWindZone = add<WindZone>(world, "MistWindZone");
        gameWorld.SPEED = 9f;
        // CharacterController.Start reads this width as the bar's full width, so it has to be in
        // place before the character starts.
        foreach (RectTransform bar in new[] { gameWorld.imortalityBar, gameWorld.doubleCoinsBar })
            bar.sizeDelta = new Vector2(300, 30); // full power-up bar; the character shrinks it

        // Registers every template with Resources by path; the Instantiate loop below loads each
        // entry by that path, so this call has to come first.
        buildPrefabs(generator);

        DefaultScene scene = gameWorld.defaultScene = add<DefaultScene>(world, "DefaultScene");
        List<DefaultScene.DefaultEntry> list = scene.defaultList;
        // Places four ground pieces at x -4.8, 4.8, 14.4 and 24. The y of GROUND_TOP - 1 = -4
        // centres the 2-high piece so that its top lies at -3, where the character's feet are.
        layout(list, GROUND, ground.transform, 4, -4.8f, 9.6f, GROUND_TOP - 1f);
        layout(list, WALL, wall.transform, 4, -4.8f, 9.6f, 0.5f);
        // This is a marker entry, not a prefab: with no parent, it makes the loop create the
        // WorldPool, so it must come before any parentless entry.
        layout(list, ".", null, 1, 0, 0, 0);
        layout(list, WALL, null, 2, 100f, 10f, 0.5f); // the WorldPool, parked far off screen
        layout(list, SNOW, snow.transform, 4, -4.8f, 9.6f, -2.54f);

        // Parentless entries are pooled only once the marker entry has set this.
        Transform pool = null;
        foreach (DefaultScene.DefaultEntry entry in list)
        {
            if (entry.prefab == ".")
            {
                pool = child(wall.transform, "WorldPool").transform;
                continue;
            }
            // Entries with a parent go under that parent and the rest go under the pool. The
            // localPosition set next replaces the y that the template got from piece.
            GameObject go = (GameObject)Object.Instantiate(Resources.Load(entry.prefab), entry.parent != null ? entry.parent : pool);
            go.transform.localPosition = entry.localPosition;
            // Only pooled entries are added to worldPool, as the Movable components of the new
            // instances.
            if (entry.parent == null)
                wall.worldPool.Add(go.GetComponent<Movable>());
        }

        GameObject body = child(world, "Character", typeof(SkeletonAnimation), typeof(CharacterController));
        // CharacterController.Awake keeps this local position as its run position, the height that
        // jumps land on and that resets return to.
        body.transform.localPosition = new Vector3(-4.8f, GROUND_TOP, 0);
        character = main.characterController = body.GetComponent<CharacterController>();
        character.skeletonAnimation = body.GetComponent<SkeletonAnimation>();
        ShadowDimmer dimmer = body.AddComponent<ShadowDimmer>();
        dimmer.shadowTracker = body.transform;
        // The shadow is a sibling of the character rather than its child, so it is placed at the
        // character's start position explicitly.
        dimmer.shadows = new[] { sprite(world, "Shadow") };
        dimmer.shadows[0].transform.localPosition = body.transform.localPosition;

        // Started as a scene's event would start it: `call Lightning StartEffect`
        LightningEffect lightning = add<LightningEffect>(world, "Lightning");
        lightning.timeBetwenStrikes = new Vector2(3, 8);
        // Each bolt and the overlay is a flash that peaks halfway through: 0.15 s into a 0.3 s
        // bolt and 0.25 s into a 0.5 s one.
        lightning.lightnings = new[] { flash(lightning.transform, "Bolt0", 0.3f), flash(lightning.transform, "Bolt1", 0.5f) };
        lightning.lightOverlay = flash(lightning.transform, "Overlay", 0.3f);
    }

    // A sprite that fades in and out again over its duration
    private static DOTweenAnimation flash(Transform parent, string name, float duration)
    {
        SpriteRenderer renderer = sprite(parent, name);
        renderer.color = new Color(1, 1, 1, 0);
        DOTweenAnimation animation = renderer.gameObject.AddComponent<DOTweenAnimation>();
        animation.animationType = DOTweenAnimation.AnimationType.Fade;
        animation.endValueFloat = 1;
        // The curve maps progress 0, 0.5 and 1 to 0, 1 and 0, so the fade from alpha 0 towards 1
        // peaks at the midpoint and ends transparent again.
        animation.easeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        animation.duration = duration;
        return animation;
    }

    /// <summary>
    /// Appends count entries spaced step apart from firstX, all at height y. With count 1 and zero
    /// values it adds a single entry at the origin, which is what the marker uses.
    /// </summary>
    private static void layout(List<DefaultScene.DefaultEntry> list, string path, Transform parent, int count, float firstX, float step, float y)
    {
        for (int i = 0; i < count; i++)
            list.Add(new DefaultScene.DefaultEntry { prefab = path, parent = parent, localPosition = new Vector3(firstX + i * step, y, 0) });
    }

    /// <summary>
    /// Each template is a child of the inactive Prefabs holder, registered by its path. piece gives
    /// it a blank sprite, the Movable component and its size.
    /// </summary>
    private void buildPrefabs(WorldGenerator generator)
    {
        Ground ground = piece<Ground>(GROUND, 9.6f, 2f, 0);
        ground.normalGroundColliders = child(ground.transform, "NormalGroundColliders", typeof(BoxCollider2D));
        ground.damagedGroundColliders = child(ground.transform, "DamagedGroundColliders", typeof(BoxCollider2D));
        // Templates start with only the intact-ground colliders active.
        ground.damagedGroundColliders.SetActive(false);
        Foreground foreground = add<Foreground>(ground.transform, "Foreground");
        foreground.type = ForegroundContainer.ForegroundType.MIDDLE;
        foreground.subDecors = child(foreground.transform, "SubDecors").transform;
        // Creates three sub-decor slots, all hidden in the template.
        for (int i = 0; i < 3; i++)
            child(foreground.subDecors, "SubDecor" + i).SetActive(false);
        // The wall template is 7 high, with its bottom on the ground top, so its centre y is -3 +
        // 0 + 3.5 = 0.5. That is the same y the layout gives wall pieces.
        Decor decor = add<Decor>(piece<Wall>(WALL, 9.6f, 7f, 0).transform, "Decor");
        decor.startSprite = sprite(decor.transform, "Start");
        decor.endSprite = sprite(decor.transform, "End");
        decor.randomSprite = sprite(decor.transform, "Random");
        decor.spritesToChooseFrom = new[] { blank("Decor0"), blank("Decor1") };
        piece<SnowOnGround>(SNOW, 9.6f, 0.4f, 0);

        // One obstacle per generator path, in ObstacleType order: width, height, bottom above the ground
        float[,] sizes = { { 1f, 1f, 0 }, { 1f, 1.5f, 0 }, { 2.5f, 1f, 0 }, { 1f, 3f, 1.2f }, { 1f, 1f, 1.2f } };
        // Rows of sizes are read by path index, so obstaclePaths can hold at most five paths, and
        // path i becomes ObstacleType i. Row 3, for instance, is a 1 x 3 block whose bottom sits
        // 1.2 above the ground, giving a centre y of -3 + 1.2 + 1.5 = -0.3.
        for (int i = 0; i < generator.obstaclePaths.Length; i++)
        {
            Obstacle obstacle = piece<Obstacle>(generator.obstaclePaths[i], sizes[i, 0], sizes[i, 1], sizes[i, 2]);
            obstacle.type = (Obstacle.ObstacleType)i;
            obstacle.alternateLook = new[] { blank(obstacle.prefabPath + "A", sizes[i, 0], sizes[i, 1]), blank(obstacle.prefabPath + "B", sizes[i, 0], sizes[i, 1]) };
            obstacle.colliders = new[] { obstacle.gameObject.AddComponent<BoxCollider2D>() };
        }

        // Builds one template with a child per EnemyType name, each holding its own collider, so
        // the colliders follow the enum's order.
        RandomEnemy enemy = piece<RandomEnemy>(generator.enemyPath, 1.2f, 1.6f, 0);
        enemy.type = Obstacle.ObstacleType.ENEMY;
        string[] kinds = System.Enum.GetNames(typeof(RandomEnemy.EnemyType));
        enemy.colliders = new BoxCollider2D[kinds.Length];
        for (int i = 0; i < kinds.Length; i++)
            enemy.colliders[i] = child(enemy.transform, kinds[i], typeof(SpriteRenderer), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();

        collectable(generator.coinPath, Collectable.CollectableType.COIN);
        // This array runs parallel to powerUpPaths: path i becomes powerUps[i], so the generator
        // can list at most three paths, in this order.
        Collectable.CollectableType[] powerUps = { Collectable.CollectableType.COINS_2X, Collectable.CollectableType.IMMORTALITY, Collectable.CollectableType.LIFE };
        for (int i = 0; i < generator.powerUpPaths.Length; i++)
            collectable(generator.powerUpPaths[i], powerUps[i]);
    }

    /// <summary>
    /// Puts a renderer on a new child, using a 1 x 1 blank sprite named like the child.
    /// </summary>
    private static SpriteRenderer sprite(Transform parent, string name)
    {
        SpriteRenderer renderer = add<SpriteRenderer>(parent, name);
        renderer.sprite = blank(name);
        return renderer;
    }

    private void collectable(string path, Collectable.CollectableType type)
    {
        // Makes a 0.6 square whose bottom rests 0.2 above the ground, so its centre y is -3 + 0.2
        // + 0.3 = -2.5. The collider below gets the same size as the sprite.
        Collectable c = piece<Collectable>(path, 0.6f, 0.6f, 0.2f);
        c.type = type;
        c.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
    }

    // A prefab with a blank sprite of that size, its bottom `bottom` above the ground top (world pieces: their own y).
    private T piece<T>(string path, float width, float height, float bottom) where T : Movable
    {
        GameObject go = prefab(path);
        // The centre y is the ground top plus bottom plus half the height, so the sprite's lower
        // edge sits bottom above -3. Layout entries overwrite this position when they are placed.
        go.transform.localPosition = new Vector3(0, GROUND_TOP + bottom + height / 2, 0);
        go.AddComponent<SpriteRenderer>().sprite = blank(path, width, height);
        T movable = go.AddComponent<T>();
        movable.prefabPath = path;
        movable.combinedSize = new Vector3(width, height, 0);
        return movable;
    }
}
