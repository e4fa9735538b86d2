/// <summary>
/// Foreground container; adds only its BACK, MIDDLE, FRONT type names.
/// </summary>
public class ForegroundContainer : AbstractContainer
{
    public enum ForegroundType
    {
        BACK,
        MIDDLE,
        FRONT
    }
}
