/*
 * Measures text with a fixed width per character and hands strings to
 * SharpKmyGfx.SpriteBatch.drawText. Every public draw overload funnels into the private Draw,
 * which passes on only the font, the text and the position cut to whole pixels. GetContentText
 * builds on MeasureString to shorten text until it fits a width.
 */
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // 文字列の描画: 文字は SharpKmyGfx に渡す
    public class TextDrawer
    {
        public enum HorizontalAlignment
        {
            Left,
            Center,
            Right,
        }

        public enum VerticalAlignment
        {
            Top,
            Center,
            Bottom,
        }

        const int FONT_SIZE = 24;

        SharpKmyGfx.Font font;

        public TextDrawer() : this(0)
        {
        }

        public TextDrawer(int fontIndex)
        {
            // Fonts are looked up by "font" plus the index, so the default constructor asks for
            // "font0" at size 24.
            font = new SharpKmyGfx.Font("font" + fontIndex, FONT_SIZE);
        }

        // 等幅とみなした大きさ (全角は半角2文字分)
        public Vector2 MeasureString(SharpKmyGfx.Font font, string text)
        {
            // A null font falls back to size 24. A character below 0x100 adds half the size and
            // any other character adds the full size, so "Aあ" at size 24 measures 12 + 24 = 36
            // wide and 24 tall. Null text measures zero wide.
            int size = font == null ? FONT_SIZE : font.Size;
            int width = 0;
            foreach (var c in text ?? "")
                width += c < 0x100 ? size / 2 : size;
            return new Vector2(width, size);
        }

        public Vector2 MeasureString(string text)
        {
            return MeasureString(font, text);
        }

        // 幅に収まらない分を切り詰めた文字列
        public string GetContentText(string text, int width, float scale)
        {
            // Drops one character at a time from the end until the scaled width fits. For example,
            // "ABCDE" is 60 wide at size 24, so with width 50 and scale 1 it becomes "ABCD", which
            // is 48 wide. It always measures with this drawer's own font. Null text, or text that
            // never fits, yields an empty string.
            var result = text ?? "";
            while (result.Length > 0 && MeasureString(result).X * scale > width)
                result = result.Substring(0, result.Length - 1);
            return result;
        }

        public void DrawStringSoloColor(string text, Vector2 pos, int width, HorizontalAlignment horizontalAlignment, Color color, float scale = 1f)
        {
            Draw(font, text, pos);
        }

        public void DrawStringSoloColor(string text, Vector2 pos, Vector2 size, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Color color, float scale)
        {
            Draw(font, text, pos);
        }

        public void DrawStringSoloColor(string text, Vector2 pos, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Color color, float scale, int layerZ = 0)
        {
            Draw(font, text, pos);
        }

        public void DrawStringSoloColor(SharpKmyGfx.Font font, string text, Vector2 pos, Vector2 size, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Color color, float scale)
        {
            Draw(font, text, pos);
        }

        public void DrawStringSoloColor(SharpKmyGfx.Font font, string text, Vector2 pos, Vector2 size, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Color color, Rectangle clipRect, float scale)
        {
            Draw(font, text, pos);
        }

        public void DrawString(SharpKmyGfx.Font font, string text, Vector2 pos, Vector2 size, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, Color color, Rectangle clipRect, float scale)
        {
            Draw(font, text, pos);
        }

        void Draw(SharpKmyGfx.Font font, string text, Vector2 pos)
        {
            // A null font falls back to the one made in the constructor. The position is
            // truncated, not rounded.
            SharpKmyGfx.SpriteBatch.drawText(font ?? this.font, text, (int)pos.X, (int)pos.Y);
        }
    }
}
