namespace Mellero.Engine
{
    public class MapCharacter
    {
    }
}
