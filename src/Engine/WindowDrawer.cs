/*
 * Draws a window frame by stretching the whole texture over the target rectangle, tinted white
 * unless a color is given. The four padding fields start at 16 and are public, so callers can read
 * or change them.
 */
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    public class WindowDrawer
    {
        const int DEFAULT_PADDING = 16;

        Texture texture;
        public int paddingLeft = DEFAULT_PADDING;
        public int paddingRight = DEFAULT_PADDING;
        public int paddingTop = DEFAULT_PADDING;
        public int paddingBottom = DEFAULT_PADDING;

        public WindowDrawer(Texture texture)
        {
            this.texture = texture;
        }

        public void Draw(Vector2 pos, Vector2 size)
        {
            Draw(pos, size, Color.White);
        }

        public void Draw(Vector2 pos, Vector2 size, Color color)
        {
            // The source rectangle covers the full image, so the texture is scaled to the target
            // size rather than tiled.
            Graphics.DrawImage(texture, new Rectangle((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y), new Rectangle(0, 0, Graphics.GetImageWidth(texture), Graphics.GetImageHeight(texture)), color);
        }
    }
}
