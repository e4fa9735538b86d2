/// <summary>
/// Snow-on-ground container, adding nothing to the base container.
/// </summary>
public class SnowOnGroundContainer : AbstractContainer
{
}
