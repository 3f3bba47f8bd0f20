/*
 * Answers every touch query with a fixed value: no press, no hold, and position (0, 0) for any
 * index.
 */
using SharpKmyMath;

namespace Mellero.Engine
{
    // タッチの窓口: この環境にはタッチ装置がない
    public static class Touch
    {
        public static bool IsDown()
        {
            return false;
        }

        public static bool IsHold()
        {
            return false;
        }

        public static Vector2 GetTouchPosition(int index)
        {
            return new Vector2(0, 0);
        }
    }
}
