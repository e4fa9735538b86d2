/*
 * Builds the level as it scrolls. One notifyGenerator recycles pieces that left the screen:
 * obstacle pieces are removed, ground and wall pieces go behind the last one, walls may be traded
 * with a parked pool piece, and ground may become a hole. The other notifyGenerator takes the run
 * distance, steps the speed up and spawns the next item past the right screen edge. Holes and
 * obstacles keep holeMargin apart from both sides. distance and lastSpawned are shared between
 * them, and resetWorldGenerator, also called by Awake, clears that state.
 */
using UnityEngine;

public class WorldGenerator : MonoBehaviour
{
    [Header("Prefab paths")]
    public string[] obstaclePaths =
    {
        "Obstacles/JumpOverStackable", "Obstacles/JumpOverUnstackable", "Obstacles/JumpOverMulti",
        "Obstacles/SlideUnder", "Obstacles/SlideAndJump"
    };
    public string enemyPath = "Obstacles/RandomEnemy";
    public string coinPath = "Collectables/Coin";
    public string[] powerUpPaths = { "Collectables/Coins2X", "Collectables/Immortality", "Collectables/Life" };

    [Space]
    [Header("Distances (m)")]
    public float spawnStartDistance = 5f;
    public float enemyStartDistance = 25f;
    public float holeStartDistance = 20f;
    public float speedStepDistance = 50f;

    [Space]
    public int holeChance = 15;      //percent of ground pieces
    public float holeMargin = 4f;    //world units kept free of obstacles around a hole
    /// <summary>
    /// Scaled by SPEED / 9 when spawning: at speed 16 the gap is 8*16/9 ≈ 14.2 up to 14*16/9 ≈
    /// 24.9.
    /// </summary>
    public float minGap = 8f;   //world units between spawns at speed 9
    public float maxGap = 14f;
    public float coinSpacing = 1.2f;
    public float speedStep = 1f;
    public float maxSpeed = 16f;

    private float distance;
    private float nextSpeedDistance;
    /// <summary>
    /// The newest spawned item (for a coin row, its last coin); nothing spawns again until its
    /// right edge is at or left of CAMERA_W.
    /// </summary>
    private Movable lastSpawned;

    private void Awake()
    {
        resetWorldGenerator();
    }

    public void resetWorldGenerator()
    {
        distance = 0;
        nextSpeedDistance = speedStepDistance;
        lastSpawned = null;
    }

    /// <summary>
    ///     A piece of the container left the screen: endless pieces go behind the last one, the rest is removed
    /// </summary>
    public void notifyGenerator(AbstractContainer container)
    {
        // Iterates a copy because removePiece and swapWithPool change content during the loop.
        foreach (Movable movable in container.content.ToArray())
        {
            if (!AbstractContainer.isOutOfScreen(movable))
            {
                continue;
            }

            if (container is ObstacleContainer)
            {
                container.removePiece(movable);
                continue;
            }

            Movable next = container is WallContainer ? swapWithPool((WallContainer)container, movable) : movable;
            // Read before placeBehindLast, so this is the piece the recycled one will follow; the
            // hole check needs it NORMAL so two holes never sit side by side.
            Movable last = container.content[container.content.Count - 1];
            container.placeBehindLast(next);

            Ground ground = next as Ground;
            // The cast of last is only reached when next is Ground, through the short-circuit &&.
            if (ground != null && distance >= holeStartDistance && Random.Range(0, 100) < holeChance
                && ((Ground)last).groundState == GroundContainer.GroundState.NORMAL && !obstacleNear(ground))
            {
                ground.setState(GroundContainer.GroundState.DAMAGED, container);
                Debug.Log("Hole at " + ground.transform.position.x);
            }
        }
    }

    private bool obstacleNear(Ground ground)
    {
        foreach (Movable movable in MainController.i.gameWorldController.obstacleContainer.content)
        {
            // Interval overlap with the ground widened by holeMargin on each side: ground 10..14
            // with margin 4 rejects any Obstacle touching 6..18. Other Movables are ignored.
            if (movable is Obstacle && movable.getLeftBoundPosition() < ground.getRightBoundPosition() + holeMargin
                && movable.getRightBoundPosition() > ground.getLeftBoundPosition() - holeMargin)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Trades the leaving wall for a random parked one. The wall takes the pooled piece's holder
    /// and local position, and the pooled piece is returned for placeBehindLast. With an empty pool
    /// the same wall comes back.
    /// </summary>
    private Movable swapWithPool(WallContainer wallContainer, Movable wall)
    {
        if (wallContainer.worldPool.Count == 0)
        {
            return wall;
        }

        int index = Random.Range(0, wallContainer.worldPool.Count);
        Movable pooled = wallContainer.worldPool[index];
        Transform pool = pooled.transform.parent;
        Vector3 parkedPosition = pooled.transform.localPosition;

        wallContainer.content.Remove(wall);
        pooled.transform.SetParent(wallContainer.transform, false);
        wall.transform.SetParent(pool, false);
        wall.transform.localPosition = parkedPosition;
        wallContainer.worldPool[index] = wall;

        return pooled;
    }

    /// <summary>
    ///     Spawns obstacles, enemies, coins and power-ups ahead of the screen and raises the speed as the distance grows
    /// </summary>
    public void notifyGenerator(float distance)
    {
        this.distance = distance;
        GameWorldController gameWorld = MainController.i.gameWorldController;

        // At most one step per call, even if distance passed several thresholds; Mathf.Min caps
        // it, so 15.5 plus a step of 1 gives 16.
        if (distance >= nextSpeedDistance)
        {
            nextSpeedDistance += speedStepDistance;
            if (gameWorld.SPEED < maxSpeed)
            {
                gameWorld.increaseSpeed(Mathf.Min(gameWorld.SPEED + speedStep, maxSpeed));
            }
        }

        if (distance < spawnStartDistance || (lastSpawned != null && lastSpawned.getRightBoundPosition() > MainController.CAMERA_W))
        {
            return;
        }

        float x = MainController.CAMERA_W + Random.Range(minGap, maxGap) * gameWorld.SPEED / 9f;
        // 0–39 obstacle (40%), 40–59 enemy (20%), 60–91 coins (32%), 92–99 power-up (8%). Before
        // enemyStartDistance, rolls of 40–59 fall through to coins, which makes them 52%.
        int roll = Random.Range(0, 100);

        if (roll < 40)
        {
            spawn(obstaclePaths[Random.Range(0, obstaclePaths.Length)], x);
        }
        else if (roll < 60 && distance >= enemyStartDistance)
        {
            spawn(enemyPath, x);
        }
        else if (roll < 92)
        {
            // The integer maximum is exclusive, so each row has 3 to 6 coins.
            int count = Random.Range(3, 7);
            for (int i = 0; i < count; i++)
            {
                spawn(coinPath, x + i * coinSpacing);
            }
        }
        else
        {
            spawn(powerUpPaths[Random.Range(0, powerUpPaths.Length)], x);
        }
    }

    private void spawn(string path, float left)
    {
        GameWorldController gameWorld = MainController.i.gameWorldController;
        GameObject prefab = Resources.Load(path) as GameObject;
        Movable movable = prefab.GetComponent<Movable>();
        float width = movable.getObjectWidth();

        if (movable is Obstacle) //Not over a hole nor close to one
        {
            foreach (Movable piece in gameWorld.groundContainer.content)
            {
                // A hole widened by holeMargin that overlaps [left, left + width] pushes left past
                // it: hole 20..24, margin 4, left 18, width 2 gives 16 < 20 and 28 > 18, so left
                // becomes 28.
                if (((Ground)piece).groundState == GroundContainer.GroundState.DAMAGED
                    && piece.getLeftBoundPosition() - holeMargin < left + width && piece.getRightBoundPosition() + holeMargin > left)
                {
                    left = piece.getRightBoundPosition() + holeMargin;
                }
            }
        }

        GameObject go = Instantiate(prefab, gameWorld.obstacleContainer.transform) as GameObject;
        // The position is the centre, so half the width is added to the left edge; y comes from
        // the prefab.
        go.transform.localPosition = new Vector3(left + width / 2, prefab.transform.localPosition.y, 0);
        lastSpawned = go.GetComponent<Movable>();
        // Adding it to content lets notifyGenerator(container) remove it once it is off screen.
        gameWorld.obstacleContainer.content.Add(lastSpawned);
    }
}
