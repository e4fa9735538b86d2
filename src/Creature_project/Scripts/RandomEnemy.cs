/*
 * An obstacle that, at Start, leaves exactly one random child active and records that child's
 * index as the enemy type used for the hit sound.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomEnemy : Obstacle
{
    public enum EnemyType {
        ENDREGA, DROWNER, SPRIGGAN
    }

    private int rand = 0;

    private int maxChild = 0;

    private EnemyType enemyType;
    
    protected override void Start()
    {
        base.Start();
        {
            maxChild = transform.childCount;

            rand = Random.Range(0, maxChild);



            for (var i = 0; i < maxChild; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);

                if (rand == i)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                    // Child order must match the enum order, because the child index is cast
                    // directly to EnemyType.
                    enemyType = (EnemyType)i;
                }
            }
        }
    }

    public void CallEnemyHitSound()
    {
        SoundManager.i.PlayEnemyHitSound(enemyType);
    }
}
