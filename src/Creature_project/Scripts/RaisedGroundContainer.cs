/// <summary>
/// Raised ground container; adds only its LOW and HIGH type names.
/// </summary>
public class RaisedGroundContainer : AbstractContainer
{
    public enum RaisedGroundType
    {
        LOW,
        HIGH
    }
}
