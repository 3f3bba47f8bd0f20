/*
 * Adds the movement kinds to Script.Command. The first four, numbered 0 to 3, are directions; the
 * rest are other kinds of movement.
 */
namespace Mellero.Common.Rom
{
    public partial class Script
    {
        public partial class Command
        {
            // 0..3 は向き (MapCharacter.convertDirectionToRadian)
            public enum MoveType
            {
                Up,
                Down,
                Left,
                Right,
                DestTurnRight,
                DestBack,
                DestTurnLeft,
                Start,
                Vector,
            }
        }
    }
}
