public class ObstacleContainer : AbstractContainer
{
    /// <summary>
    ///     True while the obstacle or collectable can still be met
    /// </summary>
    public static bool canBeMet(Movable movable)
    {
        Collectable collectable = movable as Collectable;
        if (collectable != null)
        {
            // A collectable counts until its box collider is disabled.
            return collectable.boxcollider.enabled;
        }

        Obstacle obstacle = movable as Obstacle;
        // Other Movables, and obstacles without colliders, never count.
        if (obstacle == null || obstacle.colliders.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < obstacle.colliders.Length; i++)
        {
            // One disabled collider is enough to count it as met.
            if (!obstacle.colliders[i].enabled)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    ///     Removes what was already hit, killed or collected, so it does not come back with the rewind
    /// </summary>
    public void beforeRewind()
    {
        // Walks backwards, so a removal does not skip the following piece.
        for (int i = content.Count - 1; i >= 0; i--)
        {
            if (!canBeMet(content[i]))
            {
                removePiece(content[i]);
            }
        }
    }
}
