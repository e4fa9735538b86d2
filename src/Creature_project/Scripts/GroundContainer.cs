using UnityEngine;

public class GroundContainer : AbstractContainer
{
    /// <summary>
    /// DAMAGED pieces are the ones the host reports as holes.
    /// </summary>
    public enum GroundState
    {
        NORMAL,
        DAMAGED
    }

    [Space]
    public Sprite normalGround;
    public Sprite damagedGround;
    public float holeWidth = 4.8f; //The open middle part of a DAMAGED piece
}
