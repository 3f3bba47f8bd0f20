/*
 * Packs the collision data of up to six height levels into one int, and reads or writes each field
 * with shifts and masks. Level n uses bits 5n to 5n+4: the movable status in the low two, the
 * stair status in the next two and the unwalkable flag in the top one. Six levels therefore fill
 * bits 0 to 29. The small wrapper classes only carry a value into the Change methods.
 */
namespace Mellero.Engine
{
    // 1つの int に高さ CollisionAmount 段分の当たり情報を詰めたもの
    // 1段あたり: 移動可否 2bit, 階段 2bit, 歩けない地形 1bit
    public class MapCollisionBit
    {
        public const int CollisionAmount = 6;
        const int BitsPerHeight = 5;
        const int MovableShift = 0;
        const int StairShift = 2;
        const int UnwalkableShift = 4;

        public static class BitContent
        {
            public static class MovableStatus
            {
                public const int CanMove = 0;
                public const int CantMoveOverTheMapObjectCheckedStandble = 1;
                public const int CanJumpOverTheMapObjectCheckedStandble = 2;
            }
        }

        public class MovableStatus
        {
            public int Value { get; private set; }

            public MovableStatus(int value)
            {
                Value = value;
            }
        }

        public class StairStatus
        {
            public const int noStair = 0;
            public const int upstair = 1;
            public const int downstair = 2;

            public int Value { get; private set; }

            public StairStatus(int value)
            {
                Value = value;
            }
        }

        public class WalkableTerrain
        {
            public bool Value { get; private set; }

            public WalkableTerrain(bool value)
            {
                Value = value;
            }
        }

        public int CollisionsBit { get; private set; }

        public MapCollisionBit()
        {
        }

        public MapCollisionBit(int collisionsBit)
        {
            CollisionsBit = collisionsBit;
        }

        int Get(int order, int shift, int mask)
        {
            // Example: order 2 with StairShift reads bits 12 and 13, as (CollisionsBit >> 12) & 3.
            // order is not checked against CollisionAmount.
            return (CollisionsBit >> (order * BitsPerHeight + shift)) & mask;
        }

        void Set(int order, int shift, int mask, int value)
        {
            int position = order * BitsPerHeight + shift;
            // Clears only this field and then ORs in the value cut to the mask, so other fields
            // and levels keep their bits. Order 1 with movable value 2 clears bits 5 and 6 and
            // sets bit 6. A value wider than the mask loses its high bits: 5 in a 2-bit field
            // reads back as 1.
            CollisionsBit = (CollisionsBit & ~(mask << position)) | ((value & mask) << position);
        }

        public bool CanMove(int order)
        {
            return GetMovableStatus(order) == BitContent.MovableStatus.CanMove;
        }

        public int GetMovableStatus(int order)
        {
            return Get(order, MovableShift, 3);
        }

        public void ChangeMovableStatus(int order, MovableStatus movableStatus)
        {
            Set(order, MovableShift, 3, movableStatus.Value);
        }

        public int GetStairStatus(int order)
        {
            return Get(order, StairShift, 3);
        }

        public void ChangeStairStatus(int order, StairStatus stairStatus)
        {
            Set(order, StairShift, 3, stairStatus.Value);
        }

        public bool IsWalkableTerrain(int order)
        {
            // The stored bit is 1 for unwalkable terrain. A new MapCollisionBit, all zeros,
            // therefore reads as movable, stairless and walkable on every level.
            return Get(order, UnwalkableShift, 1) == 0;
        }

        public void ChangeWalkableTerrain(int order, WalkableTerrain walkableTerrain)
        {
            Set(order, UnwalkableShift, 1, walkableTerrain.Value ? 0 : 1);
        }
    }
}
