using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    public partial class Map : RomItem
    {
        public enum BgType
        {
            None,
            Model,
        }

        public enum OutsideType
        {
            None,
            Tile,
            Extend,
        }

        // マップに置かれた部品 (高さはマス単位)
        public class MapObjectRef
        {
            [XmlAttribute]
            public Guid guId;
            [XmlAttribute]
            public int x;
            [XmlAttribute]
            public int z;
            [XmlAttribute]
            public int height = 1;
            [XmlAttribute]
            public float rotate;
        }

        // カメラの注視先などに使う名前付きの場所
        public class Place
        {
            public Guid guId;
            public string name = "";
            public Microsoft.Xna.Framework.Vector3 pos;
        }

        public int Width = 16;
        public int Height = 16;
        public int maxHeight = 12;
        public uint clusterSize = 16;
        public int textureResolution = 64;
        public float patternAnimInterval = 0.5f;
        [XmlArrayItem("stair")]
        public List<ChipEntry> stairs = new List<ChipEntry>();
        public BgType bgType = BgType.None;
        public Guid skyModel;
        public Guid envEffectGuid;
        public OutsideType outsideType = OutsideType.None;

        [XmlArrayItem("object")]
        public List<MapObjectRef> mapObjects = new List<MapObjectRef>();
        [XmlArrayItem("place")]
        public List<Place> places = new List<Place>();
        [XmlArrayItem("event")]
        public List<Event> events = new List<Event>();

        public int getTerrainHeight(int x, int z, int outsideHeight)
        {
            if (x < 0 || z < 0 || x >= Width || z >= Height)
                return outsideHeight;
            return getTerrainHeight(x, z);
        }

        public Dictionary<int, Guid> getStairList()
        {
            var list = new Dictionary<int, Guid>();
            foreach (var stair in stairs)
            {
                list[stair.index] = stair.chip;
            }
            return list;
        }

        public Dictionary<Guid, int> getChipListRev()
        {
            var list = new Dictionary<Guid, int>();
            foreach (var chip in getChipList())
            {
                list[chip.Value] = chip.Key;
            }
            return list;
        }

        public Dictionary<Guid, int> getStairListRev()
        {
            var list = new Dictionary<Guid, int>();
            foreach (var stair in getStairList())
            {
                list[stair.Value] = stair.Key;
            }
            return list;
        }

        public bool InnerOfData(float x, float z)
        {
            return x >= 0 && z >= 0 && x < Width && z < Height;
        }

        public List<Event> getEvents()
        {
            return events;
        }
    }
}
