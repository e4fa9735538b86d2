/*
 * A wall piece that stores its state; setState records the new state without using the container
 * argument, and reset sets it back to NORMAL.
 */
using UnityEngine;

public class Wall : Movable
{
    [Space]
    public WallContainer.WallState wallState;
				
							
    public void setState(WallContainer.WallState newState, WallContainer container)
    {
			
        wallState = newState;
    }

    public WallContainer.WallState GetState() {
        return wallState;
    }
    
    public override void resetToDefaultState(AbstractContainer container) {

        setState(WallContainer.WallState.NORMAL, (WallContainer)container);


    }
    public override void enableColliders()
    {
    }
}
