using System;

namespace Mellero.Common.Rom
{
    public class RomItem
    {
        public Guid guId;
        public string name = "";
    }
}
