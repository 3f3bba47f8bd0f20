/*
 * Converts a MapCollisionsDepotWithBit to and from a flat array of integer lists for
 * serialization. Cell (x, z) is stored at index x + z*SizeX, row by row with X changing fastest.
 * Each list holds one raw CollisionsBit per block, bottom block first. Reading back needs the same
 * X size, which rebuilds each cell's column from its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mellero.Engine
{
    //          MapCollisionsDepotクラスTo用クラス
    [Serializable]
    public class SerializableList
    {
        /// <summary>
        /// Raw CollisionsBit values, one per block, in the same bottom-up order as the column's
        /// block list.
        /// </summary>
        public List<int> list;

        public SerializableList()
        {
            list = new List<int>();
        }
    }

    public class MapCollisonsDepotConverter2SerializableLists
    {
        public MapCollisonsDepotConverter2SerializableLists() { }


        /// <summary>
        /// Example: with SizeX 3, index 4 maps to x = 4 % 3 = 1 and z = 4 / 3 = 1. The array length
        /// is SizeX*SizeZ, so every cell is written exactly once.
        /// </summary>
        public SerializableList[] ConvertMapCollisonsDepotIntoSerializableLists(MapCollisionsDepotWithBit mapCollisionsDepotWithBit)
        {
            int lengthX = mapCollisionsDepotWithBit.SizeX;
            SerializableList[] serializableLists = new SerializableList[lengthX * mapCollisionsDepotWithBit.SizeZ];

            for (int i = 0; i < serializableLists.Length; i++)
            {
                int positionX = i % lengthX;
                int positionZ = i / lengthX;
                List<int> list = new List<int>();
                foreach (var mapCollision in mapCollisionsDepotWithBit.GetMapCollisionBitsSameXZ(positionX, positionZ).MapCollisions)
                {
                    list.Add(mapCollision.CollisionsBit);
                }

                serializableLists[i] = new SerializableList();
                serializableLists[i].list = list;
            }

            return serializableLists;
        }

        public MapCollisionsDepotWithBit ConvertSerializableListsIntoMapCollisonsDepot(SerializableList[] serializableLists, int mapSizeX, int mapSizeZ)
        {
            // Reads the first entry, so an empty array throws IndexOutOfRangeException. The blocks
            // the constructor makes for each cell are replaced in the loop below.
            MapCollisionsDepotWithBit mapCollisionsDepot = new MapCollisionsDepotWithBit(mapSizeX, mapSizeZ, serializableLists[0].list.Count);
            
            // mapSizeX must equal the SizeX used when saving, or cells land at the wrong
            // coordinates. An array longer than mapSizeX*mapSizeZ makes the column lookup index
            // past the grid and throw.
            for (int i = 0; i < serializableLists.Length; i++)
            {
                int positionX = i % mapSizeX;
                int positionZ = i / mapSizeX;
                List<MapCollisionBit> mapCollisions = new List<MapCollisionBit>();

                foreach (int collisionBitOneBit in serializableLists[i].list)
                {
                    mapCollisions.Add(new MapCollisionBit(collisionBitOneBit));
                }

                // Replaces the whole block list, so each cell's height comes from its saved list
                // and not from the size passed to the constructor.
                mapCollisionsDepot.GetMapCollisionBitsSameXZ(positionX, positionZ).MapCollisions = mapCollisions;
            }

            return mapCollisionsDepot;
        }

    }

}
