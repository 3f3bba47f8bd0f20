namespace Mellero.Common.Rom
{
    public class Cast : RomItem
    {
        public int Level = 1;
        public int HP = 100;
        public int MP = 10;
    }
}
