/*
 * Small helpers: float parsing that does not depend on the culture, conversion from the XNA vector
 * to SharpKmyMath, and thin wrappers over file-system calls for opening files to read and
 * splitting paths.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mellero.Common
{
    public static partial class Util
    {
        public static float Parse(string text)
        {
            // InvariantCulture makes "1.5" parse the same whatever the system's decimal separator;
            // a malformed string throws FormatException.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        public static SharpKmyMath.Vector3 ToKmyVector(Microsoft.Xna.Framework.Vector3 v)
        {
            return new SharpKmyMath.Vector3(v.X, v.Y, v.Z);
        }

        public static Stream getFileStream(string path)
        {
            // Opens an existing file read-only and throws if it is missing. The caller must
            // dispose the stream.
            return new FileStream(path, FileMode.Open, FileAccess.Read);
        }

        public static class @file
        {
            public static bool exists(string path)
            {
                return File.Exists(path);
            }

            public static StreamReader getStreamReader(string path)
            {
                // The caller disposes the reader. Without an encoding, StreamReader reads UTF-8
                // and detects a byte-order mark.
                return new StreamReader(path);
            }

            public static StreamReader getStreamReader(string path, Encoding encoding)
            {
                return new StreamReader(path, encoding);
            }

            public static string getDirName(string path)
            {
                return Path.GetDirectoryName(path);
            }

            public static string getFileNameWithoutExtension(string path)
            {
                return Path.GetFileNameWithoutExtension(path);
            }
        }
    }
}
