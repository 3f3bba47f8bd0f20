/*
 * Keeps a fixed X-by-Z grid of per-column collision stacks and forwards height-based queries and
 * edits to the column at the given cell. A cell outside the grid counts as open space: queries
 * report movable, walkable terrain, no stair or height 0, and edits are silently dropped.
 * GetMapCollisionBitsSameXZ is the exception. It indexes the array directly and throws for cells
 * off the grid. The grid size is fixed by the public constructor, and both size properties read it
 * back from the array.
 */
using System.Runtime.CompilerServices;

namespace Mellero.Engine
{
    public class MapCollisionsDepotWithBit
    {
        /// <summary>
        /// Indexed [x, z]. The public constructor gives every cell its own column object, so no
        /// element is null after construction.
        /// </summary>
        MapCollisionBitsSameXZ[,] sameXZMapCollisionsWithBit;

        /// <summary>
        /// Derived from array dimension 0. The private setter has an empty body, so an assignment
        /// is discarded.
        /// </summary>
        public int SizeX {
            get { return sameXZMapCollisionsWithBit.GetLength(0); }
            private set {}
        }
        public int SizeZ
        {
            get { return sameXZMapCollisionsWithBit.GetLength(1); }
            private set { }
        }

        /// <summary>
        /// Leaves the grid null, so SizeX, SizeZ and every lookup would throw
        /// NullReferenceException on an object made this way.
        /// </summary>
        MapCollisionsDepotWithBit()
        {}

        /// <summary>
        /// Builds a separate MapCollisionBitsSameXZ per cell, each pre-sized to cover levels 0
        /// through height-1. Columns can still grow later when an edit writes above that range.
        /// </summary>
        public MapCollisionsDepotWithBit(int lengthX, int lengthZ, int height)
        {
            sameXZMapCollisionsWithBit = new MapCollisionBitsSameXZ[lengthX, lengthZ];
            for (int positionX = 0; positionX < sameXZMapCollisionsWithBit.GetLength(0); positionX++)
            {
                for (int positionZ = 0; positionZ < sameXZMapCollisionsWithBit.GetLength(1); positionZ++)
                {
                    sameXZMapCollisionsWithBit[positionX, positionZ] = new MapCollisionBitsSameXZ(height);
                }
            }
        }
        
        /// <summary>
        /// Off-grid cells return 0, while an in-grid column with no marked object level returns -1.
        /// For example, (-1, 0) gives 0, but an empty cell at (0, 0) gives -1.
        /// </summary>
        public int GetMapObjectHeight(int positionX, int positionZ)
        {
            if (positionX < 0 || positionZ < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return 0;
            }
            return sameXZMapCollisionsWithBit[positionX, positionZ].GetMapObjectHeight();
        }

        /// <summary>
        /// Has no bounds check. The serialization converter uses it to read and replace whole
        /// columns by coordinates it computes itself.
        /// </summary>
        public MapCollisionBitsSameXZ GetMapCollisionBitsSameXZ(int positionX, int positionZ)
        {
            return sameXZMapCollisionsWithBit[positionX, positionZ];
        }

        /// <summary>
        /// Returns true off the grid, so this check never blocks a move that leaves the map.
        /// </summary>
        public bool CanMove(int positionX, int positionZ, int height)
        {
            if (positionX < 0 || positionZ < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return true;
            }
            return sameXZMapCollisionsWithBit[positionX, positionZ].CanMove(height);
        }

        /// <summary>
        /// Returns one of the MovableStatus int constants, with CanMove off the grid to match
        /// CanMove's true.
        /// </summary>
        public int GetMovableStatus(int positionX, int positionZ, int height)
        {
            if (positionX < 0 || positionZ < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return MapCollisionBit.BitContent.MovableStatus.CanMove;
            }
            return sameXZMapCollisionsWithBit[positionX, positionZ].GetMovableStatus(height);
        }

        /// <summary>
        /// Off-grid edits are ignored rather than growing the grid, whose size stays fixed.
        /// </summary>
        public void ChangeMovableStatus(int positionX, int positionZ, int height, MapCollisionBit.MovableStatus movableStatus)
        {
            if (positionX < 0 || positionZ < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return;
            }
            sameXZMapCollisionsWithBit[positionX, positionZ].ChangeMovableStatus(height, movableStatus);
        }

        /// <summary>
        /// Reports noStair for off-grid cells, the same value an empty column gives.
        /// </summary>
        public int GetStairStatus(int positionX, int positionZ, int height)
        {
            if (positionX < 0 || positionZ < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return MapCollisionBit.StairStatus.noStair;
            }
            return sameXZMapCollisionsWithBit[positionX, positionZ].GetStairStatus(height);
        }

        public void ChangeStairStatus(int positionX, int positionZ, int height, MapCollisionBit.StairStatus stairSatus)
        {
            if (positionX < 0 || positionZ < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return;
            }
            sameXZMapCollisionsWithBit[positionX, positionZ].ChangeStairStatus(height, stairSatus);
        }

        /// <summary>
        /// Off-grid cells are treated as walkable, consistent with CanMove.
        /// </summary>
        public bool IsWalkableTerrain(int positionX, int positionZ, int height)
        {
            if (positionX < 0 || positionZ < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return true;
            }
            return sameXZMapCollisionsWithBit[positionX, positionZ].IsWalkableTerrain(height);
        }

        /// <summary>
        /// Uses the same bounds test as the other methods, split into one check per axis.
        /// </summary>
        public void ChangeWalkableTerrain(int positionX, int positionZ, int height, MapCollisionBit.WalkableTerrain walkableTerrain)
        {
            if (positionX < 0 || positionX > sameXZMapCollisionsWithBit.GetLength(0) - 1)
            {
                return;
            }
            if (positionZ < 0 || positionZ > sameXZMapCollisionsWithBit.GetLength(1) - 1)
            {
                return;
            }
            sameXZMapCollisionsWithBit[positionX, positionZ].ChangeWalkableTerrain(height, walkableTerrain);
        }

    }
}
