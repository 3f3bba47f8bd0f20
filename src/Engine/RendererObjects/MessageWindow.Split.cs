using System.Collections.Generic;

namespace Mellero.Engine
{
    internal partial class MessageWindow
    {
        // 改行と幅で行に分ける
        internal static string[] SplitStringInnerWidth(string text, int width, TextDrawer textDrawer, float scale, SharpKmyGfx.Font font)
        {
            var lines = new List<string>();
            foreach (var line in (text ?? "").Replace("\r", "").Split('\n'))
            {
                var rest = line;
                while (rest.Length > 1 && width > 0 && textDrawer.MeasureString(font, rest).X * scale > width)
                {
                    int length = rest.Length - 1;
                    while (length > 1 && textDrawer.MeasureString(font, rest.Substring(0, length)).X * scale > width)
                    {
                        length--;
                    }
                    lines.Add(rest.Substring(0, length));
                    rest = rest.Substring(length);
                }
                lines.Add(rest);
            }
            return lines.ToArray();
        }
    }
}
