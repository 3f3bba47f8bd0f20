/*
 * Stores the collision data of one X/Z column as a list of MapCollisionBit blocks, each covering
 * CollisionAmount consecutive height levels. A height is split into a block index (height /
 * CollisionAmount) and an order within the block (height % CollisionAmount) by
 * CalculateIndexAndOrderFromHeight. Reads whose index falls outside the list return defaults: can
 * move, walkable, no stair. Writes past the end first append fresh blocks until the index fits, so
 * the column grows upward on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mellero.Engine;

namespace Mellero.Engine
{
    public class MapCollisionBitsSameXZ
    {
        /// <summary>
        /// Publicly settable because the serialization converter swaps in a whole rebuilt list of
        /// blocks.
        /// </summary>
        public List<MapCollisionBit> MapCollisions { get; set; }

        MapCollisionBitsSameXZ()
        {
            MapCollisions = new List<MapCollisionBit>();
        }
        public MapCollisionBitsSameXZ(int maximumHeight)
        {
            Initialize(maximumHeight);
        }
        /// <summary>
        /// Stores the caller's list reference itself, so later changes to that list show up in this
        /// column.
        /// </summary>
        public MapCollisionBitsSameXZ(List<MapCollisionBit> mapCollisionsWithBit)
        {
            MapCollisions = mapCollisionsWithBit;
        }

        /// <summary>
        /// Sizes the list to cover heights 0 through maximumHeight-1. For example, with a
        /// CollisionAmount of 8 and maximumHeight 16, (15)/8 = 1, so two blocks are made. With
        /// maximumHeight 0, -1/8 truncates to 0 and one block is still made.
        /// </summary>
        public void Initialize(int maximumHeight)
        {
            int count = CalculateIndexAndOrderFromHeight(maximumHeight - 1).Item1;
            MapCollisions = new List<MapCollisionBit>();
            for (int i = 0; i < count + 1; i++)
            {
                MapCollisions.Add(new MapCollisionBit());
            }
        }

        /// <summary>
        /// Scans from the top block and its highest order downward and returns the first level
        /// marked CantMoveOverTheMapObjectCheckedStandble. The level is rebuilt as
        /// CollisionAmount*i + j, the inverse of the height split, so block 1, order 5 with
        /// CollisionAmount 8 gives 13. It returns -1 when no level is marked.
        /// </summary>
        public int GetMapObjectHeight()
        {
            for (int i = MapCollisions.Count - 1; i >= 0; i--)
            {
                for (int j = MapCollisionBit.CollisionAmount - 1; j >= 0; j--)
                {
                    if (MapCollisions[i].GetMovableStatus(j) == MapCollisionBit.BitContent.MovableStatus.CantMoveOverTheMapObjectCheckedStandble)
                    {
                        return MapCollisionBit.CollisionAmount * i + j;
                    }
                }
            }
            return -1;
        }

        public int GetCollisionsBit(int index)
        {
            return MapCollisions[index].CollisionsBit;
        }

        /// <summary>
        /// C# integer division truncates toward zero. Heights from -(CollisionAmount-1) to -1
        /// therefore map to index 0 with a negative order and pass this bounds check. Only heights
        /// at or below -CollisionAmount give a negative index.
        /// </summary>
        public bool CanMove(int height)
        {
            Tuple<int, int> tuple = CalculateIndexAndOrderFromHeight(height);
            
            if (tuple.Item1 < 0 || tuple.Item1 >= MapCollisions.Count)
            {
                return true;
            }
            return MapCollisions[tuple.Item1].CanMove(tuple.Item2);;
        }

        public int GetMovableStatus(int height)
        // returns MovableStatus.CanMove or MovableStatus.CantMoveOverTheMapObjectCheckedStandble or MovableStatus.CanJumpOverTheMapObjectCheckedStandble
        {
            Tuple<int, int> tuple = CalculateIndexAndOrderFromHeight(height);
            if (tuple.Item1 < 0 || tuple.Item1 >= MapCollisions.Count)
            {
                return MapCollisionBit.BitContent.MovableStatus.CanMove;
            }
            return MapCollisions[tuple.Item1].GetMovableStatus(tuple.Item2);
        }

        public void ChangeMovableStatus(int height, MapCollisionBit.MovableStatus movableStatus)
        // get movableStatus from a constructor MovableStatus or MovableStatus.BitContent.MovableStatus.
        {
            Tuple<int, int> tuple = CalculateIndexAndOrderFromHeight(height);

            // Appends empty blocks one at a time until the index is inside the list. For example,
            // index 3 with two existing blocks adds two blocks, then writes into the last one.
            while (tuple.Item1 < 0 || tuple.Item1 >= MapCollisions.Count)
            {
                MapCollisions.Add(new MapCollisionBit());
            }
            MapCollisions[tuple.Item1].ChangeMovableStatus(tuple.Item2, movableStatus);
        }

        // returns MapCollisionBit.StairStatus.noStair or MapCollisionBit.StairStatus.upstair or MapCollisionBit.StairStatus.downstair
        public int GetStairStatus(int height)
        {
            Tuple<int, int> tuple = CalculateIndexAndOrderFromHeight(height);

            if (tuple.Item1 < 0 || tuple.Item1 >= MapCollisions.Count)
            {
                return MapCollisionBit.StairStatus.noStair;
            }
            return MapCollisions[tuple.Item1].GetStairStatus(tuple.Item2);
        }

        // gets stairSatus from a constructor MapCollisionBit.StairStatus.
        public void ChangeStairStatus(int height, MapCollisionBit.StairStatus stairSatus)
        {
            Tuple<int, int> tuple = CalculateIndexAndOrderFromHeight(height);

            // Grows the column the same way as ChangeMovableStatus before setting the stair value.
            while (tuple.Item1 < 0 || tuple.Item1 >= MapCollisions.Count)
            {
                MapCollisions.Add(new MapCollisionBit());
            }
            MapCollisions[tuple.Item1].ChangeStairStatus(tuple.Item2, stairSatus);
        }

        public bool IsWalkableTerrain(int height)
        {
            Tuple<int, int> tuple = CalculateIndexAndOrderFromHeight(height);

            if (tuple.Item1 < 0 || tuple.Item1 >= MapCollisions.Count)
            {
                return true;
            }
            return MapCollisions[tuple.Item1].IsWalkableTerrain(tuple.Item2);
        }

        public void ChangeWalkableTerrain(int height, MapCollisionBit.WalkableTerrain wakableTerrain)
        {
            Tuple<int, int> tuple = CalculateIndexAndOrderFromHeight(height);

            // Grows the column the same way as the other setters, so any write above the current
            // top extends the column.
            while (tuple.Item1 < 0 || tuple.Item1 >= MapCollisions.Count)
            {
                MapCollisions.Add(new MapCollisionBit());
            }
            MapCollisions[tuple.Item1].ChangeWalkableTerrain(tuple.Item2, wakableTerrain);
        }

        /// <summary>
        /// Example with a CollisionAmount of 8: height 13 gives (1, 5), height 7 gives (0, 7) and
        /// height 8 gives (1, 0).
        /// </summary>
        private Tuple<int, int> CalculateIndexAndOrderFromHeight(int height)
        {
            int index = height / MapCollisionBit.CollisionAmount;
            int order = height % MapCollisionBit.CollisionAmount;

            return new Tuple<int, int>(index, order);
        }
    }
}
