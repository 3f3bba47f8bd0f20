// Stand-in for FBXExporter, the maker's FBX model writer: exporting does nothing.
using System.Collections.Generic;
using SharpKmyMath;

namespace FBXExporter
{
    public struct VertexPositionNormalTexture2Color
    {
        public Vector3 pos;
        public Vector3 normal;
        public Vector2 tc;
        public Vector2 tc2;
        public uint color;
    }

    public static class FBXConv
    {
        public static void Export(List<VertexPositionNormalTexture2Color> vertices, string fileName, string textureName)
        {
        }
    }
}
