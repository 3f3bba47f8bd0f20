/*
 * Keeps one bust-up image and a visibility flag. ChangeImage may be called at any time. Draw
 * renders only while shown and only when an image is set, scaling the whole image into the moved
 * rectangle.
 */
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// メニューの横に出す主人公の立ち絵
    /// </summary>
    internal class HeroBustUpDrawer
    {
        private Rectangle movedRect;
        private Rectangle defaultRect;
        private Texture image;
        private bool visible;

        internal HeroBustUpDrawer(int movedX, int movedY, int defaultX, int defaultY, int width, int height)
        {
            // Both rectangles share width and height and differ only in position.
            movedRect = new Rectangle(movedX, movedY, width, height);
            defaultRect = new Rectangle(defaultX, defaultY, width, height);
        }

        internal void ChangeImage(Texture image)
        {
            this.image = image;
        }

        internal void Show()
        {
            visible = true;
        }

        internal void Hide()
        {
            visible = false;
        }

        internal void Update()
        {
        }

        internal void Draw()
        {
            if (visible && image != null)
            {
                // The source rectangle covers the full image, so the image is stretched to the
                // rectangle's size.
                Graphics.DrawImage(image, movedRect, new Rectangle(0, 0, Graphics.GetImageWidth(image), Graphics.GetImageHeight(image)));
            }
        }
    }
}
