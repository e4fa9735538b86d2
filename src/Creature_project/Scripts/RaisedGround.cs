/*
 * A raised ground piece with a container type, a destroy flag, and empty reset and collider
 * methods.
 */
using UnityEngine;

public class RaisedGround : Movable {

    public RaisedGroundContainer.RaisedGroundType type;


    public bool markedToDestroy;
    public override void resetToDefaultState(AbstractContainer container) {
			
    }

    public override void enableColliders()
    {
    }
}
