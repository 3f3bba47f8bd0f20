/*
 * Names the physics collision categories and builds collision masks that take in every category
 * except one.
 */
using SharpKmyPhysics;

namespace Mellero.Engine
{
    // 当たりの種類 (MapCharacterMoveMacro が名前だけで使う)
    internal static class CollisionType
    {
        internal const Collider.CollisionType TERRAIN = Collider.CollisionType.TERRAIN;
        internal const Collider.CollisionType HERO = Collider.CollisionType.HERO;
        internal const Collider.CollisionType MAP_OBJECT = Collider.CollisionType.MAP_OBJECT;
        internal const Collider.CollisionType EVENT = Collider.CollisionType.EVENT;
    }

    internal static class CollisionUtil
    {
        // その種類以外すべてと当たるマスク
        internal static ushort getInverted(Collider.CollisionType type)
        {
            return getInvertedImpl(type);
        }

        internal static ushort getInvertedImpl(Collider.CollisionType type)
        {
            // The inner cast fixes the width before the bitwise NOT, and the outer cast is needed
            // because ~ yields an int. A category value of 0x0002 would give 0xFFFD, every bit
            // except its own.
            return (ushort)~(ushort)type;
        }
    }
}
