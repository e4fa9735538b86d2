/*
 * A movable with no colliders and no reset behaviour of its own.
 */
using DG.Tweening;
using UnityEngine;


public class Elevator : Movable {
  
    public override void enableColliders() {
        //no colliders -> not implemented
    }

    public override  void resetToDefaultState(AbstractContainer container) {

    }

    
}
