/*
 * An obstacle of a given kind that can pick a random look when it wakes, toggle a group of
 * colliders together, and hold a reference to another movable and its container.
 */
using UnityEngine;

public class Obstacle : Movable
{
    [Space]
    public ObstacleType type = ObstacleType.JUMP_OVER_STACKABLE;
    public enum ObstacleType {
        JUMP_OVER_STACKABLE,
        JUMP_OVER_UNSTACKABLE,
        JUMP_OVER_MULTI,
        SLIDE_UNDER,
        SLIDE_AND_JUMP,
        ENEMY
    }

    [Space]
    public Sprite[] alternateLook;
    
    [Space]
    public BoxCollider2D[] colliders; //Optional handling of multiple colliders in one obstacle.

		
    //Attachment of obstacle variables
    public Movable attachedMovable;
    public AbstractContainer attachedMovableContainer;


    public override void resetToDefaultState(AbstractContainer container) {


    }

    protected override void Awake() {
        base.Awake();
			
        if (alternateLook != null && alternateLook.Length != 0) {
            // The int Range excludes its upper bound, so any alternate look can be picked, and the
            // pick replaces the first renderer's sprite.
            setNewSprite(alternateLook[Random.Range(0, alternateLook.Length)]);
        }
			
    }
		
		
    public virtual void disableColliders() {

        if (colliders.Length != 0) {

            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = false;
            }
        }
    }

    public override void enableColliders() {
			
        if (colliders.Length != 0) {

            for (int i = 0; i < colliders.Length; i++) {
                colliders[i].enabled = true;
            }
        }
    }

		

		
}
