public class SnowOnGroundContainer : AbstractContainer
{
}
