/*
 * Holds the world-map fields and the per-cell terrain lists. It reads them with bounds checks that
 * return a default for cells off the map or past the end of a list. getChipList turns the
 * serialized chip entries into a lookup from index to Guid.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    // what the world-map window and the map thumbnail read
    public partial class Map
    {
        public enum AttribDir
        {
            TOP,
            eAttribUp = TOP,
            NORTH,
            SOUTH,
            EAST,
            WEST,
        }

        public class ChipEntry
        {
            [XmlAttribute]
            public int index;
            [XmlAttribute]
            public Guid chip;
        }

        public Guid GameWorldMap;
        public int GameWorldWidth;
        public int GameWorldHeight;
        public int GameWorldMapStartX;
        public int GameWorldMapStartY;
        // terrain chip index and height of each cell, row by row (z * Width + x)
        [XmlArrayItem("c")]
        public List<int> terrainAttrib = new List<int>();
        [XmlArrayItem("h")]
        public List<int> terrainHeight = new List<int>();
        [XmlArrayItem("chip")]
        public List<ChipEntry> chips = new List<ChipEntry>();

        public int getTerrainAttrib(int x, int z)
        {
            return getTerrainAttrib(x, z, AttribDir.TOP);
        }

        public int getTerrainAttrib(int x, int z, AttribDir dir)
        {
            int i = z * Width + x;
            // A negative x or z, an x at or past Width, or an index past the end of the list all
            // give 0. With Width 10, cell (3, 2) reads index 23.
            return x >= 0 && z >= 0 && x < Width && i < terrainAttrib.Count ? terrainAttrib[i] : 0;
        }

        public int getTerrainHeight(int x, int z)
        {
            int i = z * Width + x;
            // The same checks, but the fallback is 1, the value that setTerrainHeight pads with.
            return x >= 0 && z >= 0 && x < Width && i < terrainHeight.Count ? terrainHeight[i] : 1;
        }

        public Dictionary<int, Guid> getChipList()
        {
            var list = new Dictionary<int, Guid>();
            foreach (var chip in chips)
            {
                // A later entry with the same index overwrites an earlier one instead of throwing,
                // because the indexer assigns where Add would fail.
                list[chip.index] = chip.chip;
            }
            return list;
        }
    }
}
