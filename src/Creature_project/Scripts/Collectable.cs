/*
 * A pickup whose type field selects coin, double coins, immortality or life; Awake caches its
 * BoxCollider2D, which disableCollider and enableColliders switch off and on.
 */
using UnityEngine;

public class Collectable : Movable
{
    public enum CollectableType {
        COIN,
        COINS_2X,
        IMMORTALITY,
        LIFE
    }
		
    public CollectableType type;

    public BoxCollider2D boxcollider;
    
    
    public override void resetToDefaultState(AbstractContainer container) {
			
    }
    
    protected override void Awake() {

        base.Awake();
        boxcollider = GetComponent<BoxCollider2D>();
    }
		
    public void disableCollider() {
			
        boxcollider.enabled = false;
    }
    
    public override void enableColliders() {
        boxcollider.enabled = true;
    
    }
    
}
