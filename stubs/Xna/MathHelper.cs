// Stand-in for Microsoft.Xna.Framework (no package serves it for net48): only the members the engine calls, with real math.
namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float PiOver2 = (float)(System.Math.PI / 2.0);

        public static float ToRadians(float degrees)
        {
            return (float)(degrees * (System.Math.PI / 180.0));
        }

        public static float ToDegrees(float radians)
        {
            return (float)(radians * (180.0 / System.Math.PI));
        }
    }
}
