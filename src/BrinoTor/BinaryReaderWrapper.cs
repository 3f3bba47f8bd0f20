/*
 * Returns the folder the running application was loaded from, with or without one trailing path
 * separator.
 */
using System;
using System.IO;

namespace Mellero.Engine
{
    internal static class BinaryReaderWrapper
    {
        // 実行ファイルのあるフォルダ (withSeparator なら区切り文字で終わる)
        internal static string getExecDir(bool withSeparator)
        {
            // Trimming first means exactly one separator is added when withSeparator is set,
            // whatever BaseDirectory ends with.
            var dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            return withSeparator ? dir + Path.DirectorySeparatorChar : dir;
        }
    }
}
