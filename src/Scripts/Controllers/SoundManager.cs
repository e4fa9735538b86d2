/*
 * Plays every sound in the game through a single instance kept in the static field i. Short
 * effects go to a pool of AudioSources. Free sources are reused and the pool grows when all of
 * them are busy. Menu and game music each have their own source, and their volumes are faded by a
 * coroutine that runs once per frame. After startup, clip data is loaded in small batches 0.1
 * seconds apart. Effects are skipped while the player's sounds setting is off. Callers pick a
 * sound by enum, and many enum values choose at random among several variant clips.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{

    public static SoundManager i;

    /// <summary>
    /// The pool of sources for one-shot effects. getFreeAudioSourceID hands out only index 5 and
    /// above. Index 0 is kept for the result jingle.
    /// </summary>
    public List<AudioSource> audioSources;
    public AudioSource menuMusicSource;
    public AudioSource gameMusicSource;

    //Main Sounds
    [Space]
    [Header("Main Sounds")]
    public AudioClip menuMusic;
    public AudioClip gameMusic;
    public AudioClip resultJingle;

    //In game Sounds
    [Space]
    [Header("In Game Sounds")]
    public AudioClip coinSound0;
    public AudioClip coinSound1;
    public AudioClip coinSound2;
    public AudioClip coinSound3;

    public AudioClip powerUpSound;
    public AudioClip powerUpOffSound;

    //Characters
    [Space]
    [Header("Character Sounds")]
    public AudioClip attackSound0;
    public AudioClip attackSound1;
    public AudioClip attackSound2;
    public AudioClip attackSound3;

    public AudioClip jumpSound0;
    public AudioClip jumpSound1;
    public AudioClip jumpSound2;
    public AudioClip jumpSound3;
    public AudioClip jumpSound4;

    public AudioClip slideSound0;
    public AudioClip slideSound1;
    public AudioClip slideSound2;

    public AudioClip fallSound0;
    public AudioClip fallSound1;

    public AudioClip enemyHitSound0;
    public AudioClip enemyHitSound1;
    public AudioClip defeatSound;


    public AudioClip playerTakeDamage0;
    public AudioClip playerTakeDamage1;
    public AudioClip playerTakeDamage2;
    public AudioClip playerTakeDamage3;

    public AudioClip wallHit0;
    public AudioClip wallHit1;
    public AudioClip wallHit2;

    //UI
    [Space]
    [Header("UI Sounds")]
    public AudioClip scoreHit123;
    public AudioClip scoreHit4;
    public AudioClip scoreStamp;
    public AudioClip scoreCount;
    public AudioClip upgrade;

    //Enemy hit sound endrega
    [Space]
    [Header("Enemy Hit Sound Endrega")]
    public AudioClip endregaHit0;
    public AudioClip endregaHit1;
    public AudioClip endregaHit2;
    public AudioClip endregaHit3;

    //Enemy hit sound drowner
    [Header("Enemy Hit Sound Drowner")]
    public AudioClip drownerHit0;
    public AudioClip drownerHit1;
    public AudioClip drownerHit2;
    public AudioClip drownerHit3;

    //Enemy hit sound spriggan
    [Header("Enemy Hit Sound Spriggan")]
    public AudioClip sprigganHit0;
    public AudioClip sprigganHit1;
    public AudioClip sprigganHit2;
    public AudioClip sprigganHit3;

    /// <summary>
    /// Tracks only the game-music fade-out, so stopGameMusic can cancel an earlier one. Menu fades
    /// and fade-ins are not tracked and can overlap.
    /// </summary>
    Coroutine fadeCoroutine;

    private void Awake()
    {
        // The first instance becomes the shared one. Any later instance destroys its whole
        // GameObject at once.
        if (i == null)
        {
            i = this;
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }

        // Both music sources start silent so the first fade-in starts from zero.
        menuMusicSource.volume = gameMusicSource.volume = 0;
    }

    void Start()
    {
        StartCoroutine(LoadSondsManual());
    }

    /// <summary>
    /// Returns the first pooled source at index 5 or above that is not playing. If none is free, it
    /// adds a new AudioSource to this GameObject and returns its index. The pool never shrinks. If
    /// it holds five or fewer entries, every call adds a source.
    /// </summary>
    int getFreeAudioSourceID()
    {
        for (int i = 5; i < audioSources.Count; i++)
        {
            if (!audioSources[i].isPlaying)
            {
                return i;
            }
        }
        audioSources.Add(gameObject.AddComponent<AudioSource>());
        return audioSources.Count - 1;
    }

    /// <summary>
    /// Loads clip data in five batches with 0.1 seconds between them, which spreads the work over
    /// about half a second rather than one frame.
    /// </summary>
    IEnumerator LoadSondsManual()
    {
        yield return new WaitForSeconds(0.1f);
        coinSound0.LoadAudioData();
        coinSound1.LoadAudioData();
        coinSound2.LoadAudioData();
        coinSound3.LoadAudioData();
        powerUpSound.LoadAudioData();

        yield return new WaitForSeconds(0.1f);
        powerUpOffSound.LoadAudioData();
        attackSound0.LoadAudioData();
        attackSound1.LoadAudioData();
        attackSound2.LoadAudioData();
        attackSound3.LoadAudioData();
        jumpSound0.LoadAudioData();
        jumpSound1.LoadAudioData();

        yield return new WaitForSeconds(0.1f);
        jumpSound2.LoadAudioData();
        jumpSound3.LoadAudioData();
        jumpSound4.LoadAudioData();

        slideSound0.LoadAudioData();
        slideSound1.LoadAudioData();
        slideSound2.LoadAudioData();
        fallSound0.LoadAudioData();
        fallSound1.LoadAudioData();

        yield return new WaitForSeconds(0.1f);
        enemyHitSound0.LoadAudioData();
        enemyHitSound1.LoadAudioData();
        defeatSound.LoadAudioData();
        playerTakeDamage0.LoadAudioData();
        playerTakeDamage1.LoadAudioData();

        yield return new WaitForSeconds(0.1f);
        playerTakeDamage2.LoadAudioData();
        playerTakeDamage3.LoadAudioData();

        wallHit0.LoadAudioData();
        wallHit1.LoadAudioData();
        wallHit2.LoadAudioData();
        resultJingle.LoadAudioData();
    }

    /// <summary>
    /// Plays the clip on a free pooled source with pitch 1 + pitchMod. Volume depends on the clip's
    /// name. A name containing "Coin" plays at 1. A name equal to any endrega or drowner hit clip
    /// plays at 0.6. Everything else, spriggan hits included, plays at 1. Because the match is by
    /// name, any clip that shares a name with an endrega or drowner clip also plays at 0.6.
    /// </summary>
    private void playClip(AudioClip clip, float pitchMod = 0f)
    {
        if (!PlayerController.Data.sounds) return;
        AudioSource currentSource = audioSources[getFreeAudioSourceID()];
        currentSource.pitch = 1 + pitchMod;
        if (clip.name.Contains("Coin"))
        {
            currentSource.volume = 1;
        }
        else if (clip.name.Equals(endregaHit0.name) || clip.name.Equals(endregaHit1.name) || clip.name.Equals(endregaHit2.name) || clip.name.Equals(endregaHit3.name))
        {
            currentSource.volume = 0.6f;
        }
        else if (clip.name.Equals(drownerHit0.name) || clip.name.Equals(drownerHit1.name) || clip.name.Equals(drownerHit2.name) || clip.name.Equals(drownerHit3.name))
        {
            currentSource.volume = 0.6f;
        }
        else
        {
            currentSource.volume = 1f;
        }
        currentSource.clip = clip;
        currentSource.Play();
    }
    public void playUISound(UiSound sound)
    {
        switch (sound)
        {
            case UiSound.SCORE_HIT_123:
                playClip(scoreHit123);
                break;
            case UiSound.SCORE_HIT_4:
                playClip(scoreHit4, 0);
                break;
            case UiSound.SCORE_COUNT:
                playClip(scoreCount, 0);
                break;
            case UiSound.SCORE_STAMP:
                playClip(scoreStamp, 0);
                break;
            case UiSound.UPGRADE:
                {
                    playClip(upgrade);
                    break;
                }
            default:
                break;
        }
    }
    public void stopScoreCountSound()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            if (audioSources[i].clip == scoreCount)
            {
                audioSources[i].Stop();
            }
        }
    }
    /// <summary>
    /// Picks one of four hit clips for the enemy type. Random.Range with ints excludes the upper
    /// bound, so it returns 0 to 3. An enemy type not listed plays nothing.
    /// </summary>
    public void PlayEnemyHitSound(RandomEnemy.EnemyType enemyType)
    {
        switch (enemyType)
        {
            case RandomEnemy.EnemyType.ENDREGA:
                switch (Random.Range(0, 4))
                {
                    case 0:
                        playClip(endregaHit0);
                        break;
                    case 1:
                        playClip(endregaHit1);
                        break;
                    case 2:
                        playClip(endregaHit2);
                        break;
                    case 3:
                        playClip(endregaHit3);
                        break;
                }
                break;
            case RandomEnemy.EnemyType.DROWNER:
                switch (Random.Range(0, 4))
                {
                    case 0:
                        playClip(drownerHit0);
                        break;
                    case 1:
                        playClip(drownerHit1);
                        break;
                    case 2:
                        playClip(drownerHit2);
                        break;
                    case 3:
                        playClip(drownerHit3);
                        break;
                }
                break;
            case RandomEnemy.EnemyType.SPRIGGAN:
                switch (Random.Range(0, 4))
                {
                    case 0:
                        playClip(sprigganHit0);
                        break;
                    case 1:
                        playClip(sprigganHit1);
                        break;
                    case 2:
                        playClip(sprigganHit2);
                        break;
                    case 3:
                        playClip(sprigganHit3);
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// Chooses a clip for the character action, often at random among variants. Jumps use
    /// jumpSound0–2, and double jumps use jumpSound3–4.
    /// </summary>
    public void playCharacterSound(CharacterSound sound)
    {
        switch (sound)
        {
            case CharacterSound.JUMP:
                switch (Random.Range(0, 3))
                {
                    case 0:
                        playClip(jumpSound0);
                        break;
                    case 1:
                        playClip(jumpSound1);
                        break;
                    case 2:
                        playClip(jumpSound2);
                        break;
                }
                break;
            case CharacterSound.DOUBLE_JUMP:
                switch (Random.Range(0, 2))
                {
                    case 0:
                        playClip(jumpSound3);
                        break;
                    case 1:
                        playClip(jumpSound4);
                        break;
                }
                break;
            case CharacterSound.SLIDE:
                switch (Random.Range(0, 3))
                {
                    case 0:
                        playClip(slideSound0);
                        break;
                    case 1:
                        playClip(slideSound1);
                        break;
                    case 2:
                        playClip(slideSound2);
                        break;
                }
                break;
            case CharacterSound.FALL:
                // 0–49 out of 0–99 gives an even split between the two fall clips.
                if (Random.Range(0, 100) < 50)
                {
                    playClip(fallSound0);
                }
                else
                {
                    playClip(fallSound1);
                }
                break;
            case CharacterSound.HIT_ENEMY:
                // Random.Range(-40, 30) gives -40 to 29. Divided by 100, that is a pitch of 0.60
                // to 1.29; for example, -15 gives 0.85.
                float mod = (Random.Range(-40, 30)) / 100f;
                playClip(enemyHitSound0, mod);
                break;
            case CharacterSound.ATTACK:
                switch (Random.Range(0, 4))
                {
                    case 0:
                        playClip(attackSound0);
                        break;
                    case 1:
                        playClip(attackSound1);
                        break;
                    case 2:
                        playClip(attackSound2);
                        break;
                    case 3:
                        playClip(attackSound3);
                        break;
                }
                break;
            case CharacterSound.TAKE_DAMAGE:
                switch (Random.Range(0, 4))
                {
                    case 0:
                        playClip(playerTakeDamage0);
                        break;
                    case 1:
                        playClip(playerTakeDamage1);
                        break;
                    case 2:
                        playClip(playerTakeDamage2);
                        break;
                    case 3:
                        playClip(playerTakeDamage3);
                        break;
                }
                break;
            case CharacterSound.COIN:
                switch (Random.Range(0, 4))
                {
                    case 0:
                        playClip(coinSound0);
                        break;
                    case 1:
                        playClip(coinSound1);
                        break;
                    case 2:
                        playClip(coinSound2);
                        break;
                    case 3:
                        playClip(coinSound3);
                        break;
                }
                break;
            case CharacterSound.POWER_UP:
                playClip(powerUpSound);
                break;
            case CharacterSound.POWER_UP_OFF:
                playClip(powerUpOffSound);
                break;
            case CharacterSound.DEFEAT:
                playClip(defeatSound);
                break;
            case CharacterSound.WALL_HIT:
                switch (Random.Range(0, 3))
                {
                    case 0:
                        playClip(wallHit0);
                        break;
                    case 1:
                        playClip(wallHit1);
                        break;
                    case 2:
                        playClip(wallHit2);
                        break;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fades the menu music in to 0.8 over 0.2 seconds and stops the game music with no fade delay.
    /// </summary>
    public void playMenuMusic()
    {
        menuMusicSource.Play();
        StartCoroutine(doFade(menuMusicSource, 0.8f, 0.2f));
        stopGameMusic(0);
    }
    public void stopMenuMusic()
    {
        StartCoroutine(doFade(menuMusicSource, 0f, 0.3f));
    }
    /// <summary>
    /// Fades the game music in to 0.8 over 1.5 seconds, while the menu music fades out over 0.3
    /// seconds.
    /// </summary>
    public void playGameMusic()
    {
        gameMusicSource.Play();
        stopMenuMusic();
        StartCoroutine(doFade(gameMusicSource, 0.8f, 1.5f));
    }
    /// <summary>
    /// Any earlier tracked fade is cancelled so two fades do not fight over the volume. The source
    /// is stopped right after the fade starts, and the coroutine then only moves its volume to
    /// zero.
    /// </summary>
    public void stopGameMusic(float delay = 0.3f)
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(doFade(gameMusicSource, 0, delay));
        gameMusicSource.Stop();
    }
    public void playResultMusic()
    {
        StartCoroutine(resultJingleCrossfade());
    }

    /// <summary>
    /// The jingle plays on pool index 0 and does not go through playClip, so the sounds setting is
    /// not checked. Game music sits at 0.8 for 1.9 seconds and then goes to 1.
    /// </summary>
    IEnumerator resultJingleCrossfade()
    {
        gameMusicSource.volume = 0.8f;
        audioSources[0].clip = resultJingle;
        audioSources[0].Play();
        yield return new WaitForSeconds(1.9f);
        gameMusicSource.volume = 1f;
    }

    /// <summary>
    /// The number of steps comes from the current frame's deltaTime. For example, 0.3 seconds at
    /// 0.0167 per frame gives about 18 steps, so each frame changes the volume by about 0.056.
    /// Fading to 0 first snaps the volume to 1, and fading to 1 first snaps it to 0; other targets
    /// such as 0.8 start from the current volume. Each frame moves one step toward the target. The
    /// last assignment sets the exact final value, and a target of 0 also stops the source. A time
    /// of 0 skips the loop and sets the value at once.
    /// </summary>
    IEnumerator doFade(AudioSource audioSource, float finalValue, float time)
    {
        float steps = time / Time.deltaTime;
        if (finalValue == 0)
        {
            audioSource.volume = 1;
        }
        else if (finalValue == 1)
        {
            audioSource.volume = 0;
        }
        float deltaChange = 1 / steps;
        for (int i = 0; i < steps; i++)
        {
            if (audioSource.volume < finalValue)
            {
                audioSource.volume += deltaChange;
            }
            else
            {
                audioSource.volume -= deltaChange;
            }

            yield return new WaitForEndOfFrame();
        }
        audioSource.volume = finalValue;
        if (finalValue == 0)
        {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// The music sources are muted inside the loop, so with an empty pool they stay as they are.
    /// UnMuteAllSounds has the same shape.
    /// </summary>
    public void MuteAllSounds()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            gameMusicSource.mute = true;
            menuMusicSource.mute = true;
            audioSources[i].mute = true;
        }
    }
    public void UnMuteAllSounds()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            gameMusicSource.mute = false;
            menuMusicSource.mute = false;
            audioSources[i].mute = false;
        }
    }

    public enum UiSound
    {
        SCORE_HIT_123, SCORE_HIT_4, SCORE_COUNT, SCORE_STAMP, UPGRADE
    }
    public enum CharacterSound
    {
        JUMP, DOUBLE_JUMP, SLIDE, FALL, HIT_ENEMY, ATTACK, TAKE_DAMAGE, COIN, POWER_UP, POWER_UP_OFF, DEFEAT, WALL_HIT
    }
}
