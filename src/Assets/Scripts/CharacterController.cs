/*
 * Drives the run from its own Update whenever moving is set. Each frame it counts down its timers,
 * reads keys, integrates the jump by hand and ticks the power-ups, then tests for holes and for
 * contact with the obstacle container in world coordinates. Update changes only the character's y;
 * contact is decided by comparing its fixed-width body box with each Movable's bounds. Shared
 * state lives in GameWorldController, reached through MainController.i, whose containers, lives,
 * counters and indicators it reads and updates. A fall or a fatal hit goes through die, which
 * stops the world and opens the continue or result dialog.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     The running character: keys, a kinematic jump, obstacles, holes, collectables and power-ups.
///     The world moves under it; it stays at its run position.
/// </summary>
public class CharacterController : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;

    [Space]
    [Header("Movement")]
    public float jumpVelocity = 14f;
    public float gravity = 36f;
    /// <summary>
    /// The slide, attack and hit states last this many seconds each.
    /// </summary>
    public float slideTime = 0.6f;
    public float attackTime = 0.4f;
    public float hitTime = 0.4f;

    [Space]
    [Header("Body")]
    public float width = 1f;
    public float height = 2f;
    public float slideHeight = 1f;

    private Vector3 runPosition; //Feet on the ground top
    /// <summary>
    /// When false, Update does nothing at all; pausing and dying both clear it.
    /// </summary>
    private bool moving;
    /// <summary>
    /// Keeps resumeCharacter from restarting a run that ended in death.
    /// </summary>
    private bool dead;
    private bool grounded = true;
    private bool doubleJumped;
    private float velocityY;
    /// <summary>
    /// These are countdowns: each frame subtracts deltaTime from them, so they go negative when
    /// idle, and a value above zero means the state is active.
    /// </summary>
    private float slideLeft;
    private float attackLeft;
    private float hitLeft;
    private float runTime;
    /// <summary>
    /// The time a power-up still has to run, paired with its full duration from pickup, which
    /// serves as the bar's denominator.
    /// </summary>
    private float immortalityLeft;
    private float immortalityTime;
    private float doubleCoinsLeft;
    private float doubleCoinsTime;
    /// <summary>
    /// The full bar widths, read once in Start.
    /// </summary>
    private float immortalityBarWidth;
    private float doubleCoinsBarWidth;
    /// <summary>
    /// The name of the last animation set, which lets play skip restarting it every frame.
    /// </summary>
    private string currentAnimation;

    public bool CanPause
    {
        get { return moving; }
    }

    private GameWorldController gameWorld
    {
        // Looked up through the MainController singleton on every use.
        get { return MainController.i.gameWorldController; }
    }

    private void Awake()
    {
        // Whatever local position the character has before Awake becomes its landing height and
        // its reset position.
        runPosition = transform.localPosition;
    }

    private void OnEnable()
    {
        resetCharacter(); //Each time the game screen opens: a new run
    }

    private void Start()
    {
        // Takes the bars' current width as their full width, so that width must be set before
        // Start runs; SceneBuilder sets it to 300.
        immortalityBarWidth = gameWorld.imortalityBar.sizeDelta.x;
        doubleCoinsBarWidth = gameWorld.doubleCoinsBar.sizeDelta.x;
    }

    #region Called by the controllers

    public void StartMoving()
    {
        moving = true;
        dead = false;
        // Cleared so that the first play after starting always calls SetAnimation, even when the
        // name matches.
        currentAnimation = null;
        Debug.Log("Character starts moving");
    }

    public void StopMoving(bool standing)
    {
        moving = false;
        if (standing)
        {
            play("Standing", true);
        }
    }

    public void pauseCharacter()
    {
        moving = false;
    }

    public void resumeCharacter()
    {
        // A dead character stays stopped when the game resumes.
        moving = !dead;
    }

    /// <summary>
    ///     Alive and ready to run on the ground (the continue flow; the rewind moves it back to its run position)
    /// </summary>
    public void reviveCharacter()
    {
        dead = false;
        moving = false;
        grounded = true;
        doubleJumped = false;
        // Neither moves the character nor touches the power-ups; resetCharacter adds both of those
        // for a new run.
        velocityY = slideLeft = attackLeft = hitLeft = 0;
        play("Standing", true);
    }

    /// <summary>
    ///     Start state of a new run
    /// </summary>
    public void resetCharacter()
    {
        reviveCharacter();
        transform.localPosition = runPosition;
        runTime = 0;
        // Only the remaining times are cleared. tickPowerUp returns early on zero, so the old
        // totals are never divided by.
        immortalityLeft = doubleCoinsLeft = 0;
        showPowerUp(gameWorld.immortalityIndicator, gameWorld.imortalityBarHolder, false);
        showPowerUp(gameWorld.doubleCoinsIndicator, gameWorld.doubleCoinsBarHolder, false);
    }

    /// <summary>
    ///     Moves the character by delta towards its run position, e.g. down from where it died in the air (while the world rewinds)
    /// </summary>
    public void moveCharacterTransform(float delta)
    {
        Vector3 p = transform.localPosition;
        float step = Mathf.Abs(delta);
        // Each axis moves by at most |delta| and never past the run position. From y 0 with a
        // delta of -0.5, the feet go to -0.5, while an x already at the run position stays put.
        transform.localPosition = new Vector3(Mathf.MoveTowards(p.x, runPosition.x, step), Mathf.MoveTowards(p.y, runPosition.y, step), p.z);
    }

    #endregion

    private void Update()
    {
        if (!moving)
        {
            return;
        }

        float dt = Time.deltaTime;
        runTime += dt;
        // Timers fall before keys are read, so a key pressed this frame sets a full, fresh time.
        slideLeft -= dt;
        attackLeft -= dt;
        hitLeft -= dt;

        readKeys();
        // Vertical motion runs before the hole test, so a landing this frame already counts as
        // grounded over a hole.
        moveVertically(dt);
        updatePowerUps(dt);

        // A hole ends the run at once: obstacles and the animation are skipped this frame, and
        // immortality is not checked.
        if (grounded && overHole())
        {
            fall();
            return;
        }

        meetObstacles();

        // Skipped after a death, so the Death animation set in die is not replaced.
        if (!dead)
        {
            updateAnimation();
        }
    }

    private void readKeys()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            // A press in the air gives the only double jump until landing clears doubleJumped.
            if (grounded)
            {
                jump(false);
            }
            else if (!doubleJumped)
            {
                jump(true);
            }
        }

        // A slide needs the ground and an ended slide, while the attack below also works in the
        // air.
        if (Input.GetKeyDown(KeyCode.DownArrow) && grounded && slideLeft <= 0)
        {
            slideLeft = slideTime;
            sound(SoundManager.CharacterSound.SLIDE);
            achievement(AchievementsController.AchievementType.SLIDE);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) && attackLeft <= 0)
        {
            attackLeft = attackTime;
            sound(SoundManager.CharacterSound.ATTACK);
        }
    }

    private void jump(bool doubleJump)
    {
        grounded = false;
        // Both kinds of jump set the velocity to jumpVelocity outright, so a double jump while
        // falling cancels the fall.
        doubleJumped = doubleJump;
        velocityY = jumpVelocity;
        // A jump ends any slide, which restores the full standing height.
        slideLeft = 0;
        sound(doubleJump ? SoundManager.CharacterSound.DOUBLE_JUMP : SoundManager.CharacterSound.JUMP);
        achievement(doubleJump ? AchievementsController.AchievementType.DOUBLE_JUMP : AchievementsController.AchievementType.JUMP);
    }

    private void moveVertically(float dt)
    {
        if (grounded)
        {
            return;
        }

        // Velocity is updated before position: at dt 1/60, the first frame of a jump gives 14 -
        // 0.6 = 13.4 and a rise of about 0.22.
        velocityY -= gravity * dt;
        Vector3 p = transform.localPosition;
        float y = p.y + velocityY * dt;

        // Landing clamps to the run height, so the feet never end below it, and it re-arms the
        // double jump.
        if (y <= runPosition.y)
        {
            y = runPosition.y;
            grounded = true;
            doubleJumped = false;
            velocityY = 0;
        }
        transform.localPosition = new Vector3(p.x, y, p.z);
    }

    #region Meeting the world

    /// <summary>
    /// The bounds use the world position, whereas runPosition is a local position.
    /// </summary>
    private float left { get { return transform.position.x - width / 2; } }
    private float right { get { return transform.position.x + width / 2; } }
    private float bottom { get { return transform.position.y; } }
    /// <summary>
    /// With the world at the origin and the feet at the run position, bottom is -3 and top is -1
    /// standing or -2 while sliding.
    /// </summary>
    private float top { get { return bottom + (slideLeft > 0 ? slideHeight : height); } }

    private bool overHole()
    {
        GroundContainer ground = gameWorld.groundContainer;
        // Every item in the ground container is cast to Ground. A damaged piece has a hole
        // holeWidth wide, centred on the piece.
        foreach (Movable piece in ground.content)
        {
            float center = (piece.getLeftBoundPosition() + piece.getRightBoundPosition()) / 2;
            // For example, a damaged piece spanning -9.6 to 0 has its centre at -4.8; with a
            // holeWidth of 2, the hole covers x -5.8 to -3.8, which includes the character's x of
            // -4.8.
            if (((Ground)piece).groundState == GroundContainer.GroundState.DAMAGED && Mathf.Abs(transform.position.x - center) < ground.holeWidth / 2)
            {
                return true;
            }
        }
        return false;
    }

    private void meetObstacles()
    {
        // Walks a copy of the content, so the container may change while items are collected,
        // killed or hit.
        foreach (Movable movable in gameWorld.obstacleContainer.content.ToArray())
        {
            // After the first death, the remaining items are left unmet.
            if (dead)
            {
                return;
            }
            // The comparisons are strict, so an item that only touches the body's edge does not
            // count. Only horizontal overlap is tested at this point.
            if (movable.getLeftBoundPosition() >= right || movable.getRightBoundPosition() <= left || !ObstacleContainer.canBeMet(movable))
            {
                continue;
            }

            Collectable collectable = movable as Collectable;
            if (collectable != null)
            {
                // Collectables also need vertical overlap with the body, whose top is lower while
                // sliding.
                if (movable.getBottomBoundPosition() < top && movable.getTopBoundPosition() > bottom)
                {
                    collect(collectable);
                }
                continue;
            }

            Obstacle obstacle = (Obstacle)movable;
            // An attack kills an enemy at any height. Without one, an enemy is judged like any
            // default obstacle, and only being above it clears it.
            if (obstacle is RandomEnemy && attackLeft > 0)
            {
                kill((RandomEnemy)obstacle);
            }
            else if (!clears(obstacle))
            {
                hit(obstacle);
            }
        }
    }

    private bool clears(Obstacle obstacle)
    {
        // Over means the feet are at or above the obstacle's top, for example -2 for a 1-high
        // block resting on the ground.
        bool over = bottom >= obstacle.getTopBoundPosition();
        bool under = slideLeft > 0;

        // SLIDE_UNDER needs a slide and SLIDE_AND_JUMP accepts either; every other type, ENEMY
        // included, needs the character to be over it.
        switch (obstacle.type)
        {
            case Obstacle.ObstacleType.SLIDE_UNDER:
                return under;
            case Obstacle.ObstacleType.SLIDE_AND_JUMP:
                return under || over;
            default:
                return over;
        }
    }

    private void kill(RandomEnemy enemy)
    {
        // A kill costs no life and leaves noEnemyHits unchanged.
        enemy.disableColliders();
        gameWorld.ENEMIES_KILLED++;
        enemy.CallEnemyHitSound();
        sound(SoundManager.CharacterSound.HIT_ENEMY);
        achievement(AchievementsController.AchievementType.KILL);
        Debug.Log("Enemy killed: " + gameWorld.ENEMIES_KILLED);
    }

    private void hit(Obstacle obstacle)
    {
        // Colliders are disabled before the immortality test, so the obstacle is disabled whether
        // or not immortality absorbs the hit.
        obstacle.disableColliders();

        if (immortalityLeft > 0)
        {
            return;
        }

        bool enemy = obstacle.type == Obstacle.ObstacleType.ENEMY;
        if (enemy)
        {
            gameWorld.noEnemyHits = false;
        }
        sound(enemy ? SoundManager.CharacterSound.TAKE_DAMAGE : SoundManager.CharacterSound.WALL_HIT);
        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.TRIP, runTime);
        // Starts the Hit state, which outranks every other state in updateAnimation.
        hitLeft = hitTime;
        Debug.Log("Hit by " + obstacle.type);

        // The character dies only when removeLife returns true; otherwise the run goes on.
        if (gameWorld.removeLife())
        {
            die();
        }
    }

    private void fall()
    {
        Debug.Log("Fell into a hole");
        // All lives go at once, so a fall always ends in die.
        gameWorld.removeAllLives();
        sound(SoundManager.CharacterSound.FALL);
        achievement(AchievementsController.AchievementType.FALL);
        die();
    }

    private void die()
    {
        dead = true;
        moving = false;
        play("Death", false);
        MainController.i.stopGameWorld();
        sound(SoundManager.CharacterSound.DEFEAT);

        // The continue dialog is offered while fewer continues have been used than there are
        // prices; with three prices, a continueCount of 3 leads to the result dialog.
        if (gameWorld.continueCount >= GameConfig.continuePrices.Length)
        {
            gameWorld.resultDialog.ShowDialog();
        }
        else
        {
            gameWorld.continueDialog.ShowDialog();
        }
    }

    #endregion

    #region Collectables and power-ups

    private void collect(Collectable collectable)
    {
        collectable.disableCollider();

        switch (collectable.type)
        {
            case Collectable.CollectableType.COIN:
                // Double coins affects coin pickups only: each coin counts 2 while it is active
                // and 1 otherwise, and the COINS achievement receives the same count.
                int coins = doubleCoinsLeft > 0 ? 2 : 1;
                gameWorld.reloadCoinsCollected(coins);
                sound(SoundManager.CharacterSound.COIN);
                AchievementsController.i.processAchievement(coins, AchievementsController.AchievementType.COINS);
                break;
            case Collectable.CollectableType.LIFE:
                gameWorld.addLife();
                achievement(AchievementsController.AchievementType.LIVES);
                break;
            case Collectable.CollectableType.IMMORTALITY:
                // The duration comes from the table at the player's upgrade level. Setting both
                // values makes a repeat pickup restart a full bar.
                immortalityTime = immortalityLeft = GameConfig.immortalityDurations[PlayerController.Data.immortalityUpgradeLevel];
                startPowerUp(gameWorld.immortalityIndicator, gameWorld.imortalityBarHolder);
                break;
            case Collectable.CollectableType.COINS_2X:
                doubleCoinsTime = doubleCoinsLeft = GameConfig.doubleCoinsDurations[PlayerController.Data.doubleCoinsUpgradeLevel];
                startPowerUp(gameWorld.doubleCoinsIndicator, gameWorld.doubleCoinsBarHolder);
                break;
        }
    }

    private void startPowerUp(Image indicator, GameObject barHolder)
    {
        showPowerUp(indicator, barHolder, true);
        sound(SoundManager.CharacterSound.POWER_UP);
        // Marks that a bonus was used during this run.
        gameWorld.usedBonus = true;
        achievement(AchievementsController.AchievementType.USE_BONUS);
    }

    private void updatePowerUps(float dt)
    {
        immortalityLeft = tickPowerUp(immortalityLeft, dt, immortalityTime, immortalityBarWidth,
            gameWorld.imortalityBar, gameWorld.immortalityIndicator, gameWorld.imortalityBarHolder);
        doubleCoinsLeft = tickPowerUp(doubleCoinsLeft, dt, doubleCoinsTime, doubleCoinsBarWidth,
            gameWorld.doubleCoinsBar, gameWorld.doubleCoinsIndicator, gameWorld.doubleCoinsBarHolder);
    }

    /// <summary>
    /// Returns 0 when the power-up is inactive. Otherwise it returns the new remaining time, which
    /// can fall below zero on one frame and is then turned into 0 on the next.
    /// </summary>
    private float tickPowerUp(float left, float dt, float total, float barWidth, RectTransform bar, Image indicator, GameObject barHolder)
    {
        if (left <= 0)
        {
            return 0;
        }

        left -= dt;
        // The width is the fraction left times the full width, so 2 of 5 s left on a 300-wide bar
        // gives 120. Max keeps it from going negative on the last frame.
        bar.sizeDelta = new Vector2(barWidth * Mathf.Max(left, 0) / total, bar.sizeDelta.y);

        // Only the frame that crosses zero hides the UI and plays the off sound.
        if (left <= 0)
        {
            showPowerUp(indicator, barHolder, false);
            sound(SoundManager.CharacterSound.POWER_UP_OFF);
        }
        return left;
    }

    private static void showPowerUp(Image indicator, GameObject barHolder, bool show)
    {
        indicator.enabled = show;
        barHolder.SetActive(show);
    }

    #endregion

    private void updateAnimation()
    {
        // States are checked in order of priority: hit, attack, slide, air, then run, and only the
        // first one that matches plays.
        if (hitLeft > 0)
        {
            play("Hit", false);
        }
        else if (attackLeft > 0)
        {
            play("Attack", false);
        }
        else if (slideLeft > 0)
        {
            play("Slide", true);
        }
        else if (!grounded)
        {
            play(doubleJumped ? "DoubleJump" : "Jump", false);
        }
        else
        {
            play("Run", true);
        }
    }

    private void play(string animation, bool loop)
    {
        // With the same name nothing happens, so a looping animation is not restarted every frame
        // and a one-shot is not replayed while it stays current.
        if (animation == currentAnimation)
        {
            return;
        }
        currentAnimation = animation;
        skeletonAnimation.state.SetAnimation(0, animation, loop);
    }

    private static void sound(SoundManager.CharacterSound characterSound)
    {
        SoundManager.i.playCharacterSound(characterSound);
    }

    private static void achievement(AchievementsController.AchievementType type)
    {
        // Each such event counts as 1.
        AchievementsController.i.processAchievement(1, type);
    }
}
