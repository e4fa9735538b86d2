/*
 * A collider-free movable whose Update resets its local y to a fixed value every frame, so only x
 * can change.
 */
using UnityEngine;

public class SnowOnGround : Movable {
    public override void enableColliders() {
        //no colliders -> not implemented
    }

    public override void resetToDefaultState(AbstractContainer container) {

    }
    
    private void Update()
    {
        if (transform.localPosition.y != -2.54f)
        {
            transform.localPosition = new Vector2(transform.localPosition.x, -2.54f);
        }
    }
}
