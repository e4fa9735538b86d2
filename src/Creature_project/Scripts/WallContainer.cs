using System.Collections.Generic;

/// <summary>
/// Tests expect pool pieces to end up in content after recycling.
/// </summary>
public class WallContainer : AbstractContainer
{
    public enum WallState
    {
        NORMAL
    }

    public List<Movable> worldPool; //Parked wall pieces, swapped in by the generator
}
