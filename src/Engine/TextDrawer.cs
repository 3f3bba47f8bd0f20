using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    public class TextDrawer
    {
        public enum HorizontalAlignment
        {
            Left,
            Center,
            Right,
        }

        const int FONT_SIZE = 24;

        SharpKmyGfx.Font font;

        internal TextDrawer(int fontIndex)
        {
            font = new SharpKmyGfx.Font("font" + fontIndex, FONT_SIZE);
        }

        internal void DrawStringSoloColor(string text, Vector2 pos, int width, HorizontalAlignment alignment, Color color, float scale = 1f)
        {
            SharpKmyGfx.SpriteBatch.drawText(font, text, (int)pos.X, (int)pos.Y);
        }
    }
}
