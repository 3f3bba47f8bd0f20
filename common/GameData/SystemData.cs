namespace Mellero.Common.GameData
{
    public class SystemData
    {
    }
}
