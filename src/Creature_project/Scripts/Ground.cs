/*
 * A ground segment with two swappable states; setState records the state, takes the matching
 * sprite from the container and activates the matching collider set.
 */
using UnityEngine;

public class Ground : Movable {
    [Space]
    public GroundContainer.GroundState groundState;

    [Space] 
    public GameObject normalGroundColliders;
    public GameObject damagedGroundColliders;

    public override void resetToDefaultState(AbstractContainer container) {
			
        setState(GroundContainer.GroundState.NORMAL, container);
    }

    /// <summary>
    /// The container must be a GroundContainer, since both cases cast it to read the sprite; a
    /// state with no case here only updates groundState and leaves sprite and colliders as they
    /// were.
    /// </summary>
    public void setState(GroundContainer.GroundState newState, AbstractContainer container) {

        groundState = newState;
			
        switch (newState) {
            case GroundContainer.GroundState.NORMAL:
					
                //Set normal ground colliders
                setNewSprite(((GroundContainer) container).normalGround);
                damagedGroundColliders.SetActive(false);
                normalGroundColliders.SetActive(true);

                break;

            case GroundContainer.GroundState.DAMAGED:
					
                setNewSprite(((GroundContainer) container).damagedGround);
                damagedGroundColliders.SetActive(true);
                normalGroundColliders.SetActive(false);
					
                break;
        }

    }
    public override void enableColliders()
    {
    }
}
