// Stand-in for SharpKmyVr, the maker's VR headset support: no headset is ever ready.
using SharpKmyMath;

namespace SharpKmyVr
{
    public enum EyeType
    {
        LEFT,
        RIGHT
    }

    public static class Func
    {
        public static bool IsReady()
        {
            return false;
        }

        public static Matrix4 GetProjectionMatrix(EyeType eye)
        {
            return Matrix4.identity();
        }
    }
}
