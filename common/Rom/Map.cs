using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    public partial class Map : RomItem
    {
        public int Width = 16;
        public int Height = 16;
    }
}
