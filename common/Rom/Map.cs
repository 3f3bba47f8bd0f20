namespace Mellero.Common.Rom
{
    public class Map : RomItem
    {
        public int Width = 16;
        public int Height = 16;
    }
}
