/*
 * Draws and hit-tests a page indicator strip. The page image holds two frames side by side: the
 * left frame for the current page, the right frame for the others. When one frame per page fits in
 * the strip's width, each page gets its own frame, and touching one selects it. Otherwise a
 * "current/total" text is drawn, and the strip splits into left and right halves that step pages
 * backward and forward. Initialize stores the geometry and builds the colliders, so it must run
 * before Draw or Update; fewer than 2 pages turns both off.
 */
using Xna = Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    class WindowPageDrawer
    {
        /// <summary>
        /// Number of pages; below 2, nothing is drawn or touched.
        /// </summary>
        int pageSize;
        SharpKmyMath.Vector2 position;
        SharpKmyMath.Vector2 size;
        /// <summary>
        /// Absolute origin added to position for the colliders only; drawing uses position as
        /// given.
        /// </summary>
        SharpKmyMath.Vector2 collisionLeftTop;
        Common.Resource.Texture pageImage;
        TouchColliders4Column pageTouchCollider;
        TextDrawer textDrawer;

        internal WindowPageDrawer(Common.Resource.Texture pageImage)
        {
            this.pageImage = pageImage;
            pageTouchCollider = new TouchColliders4Column();
            textDrawer = new TextDrawer(0);
        }

        internal void Initialize(int pageSize, SharpKmyMath.Vector2 position, SharpKmyMath.Vector2 size, SharpKmyMath.Vector2 collisionLeftTop)
        {
            this.pageSize = pageSize;
            this.position = position;
            this.size = size;
            this.collisionLeftTop = collisionLeftTop;
            CreateCollider();
        }

        internal void Draw(Xna.Color color, int currentPage)
        {
            if (pageSize < 2)
                return;

            // 描画開始位置を算出
            SharpKmyMath.Vector2 drawOffset = position;
            // Text mode is chosen when pageSize half-width frames overflow the strip. For example,
            // a 64-wide image gives 32-pixel frames, so 3 pages need 96 pixels and fit in 400,
            // while 20 pages need 640 and switch to text.
            bool isDrawingOneLine = ((size.x < pageSize * Graphics.GetImageWidth(pageImage) * 0.5f));
            int imageWidth = (int)((float)Graphics.GetImageWidth(pageImage) * 0.5f);
            // Frames are centred, so the example above starts at (400 - 96) / 2 = 152; drawing
            // starts halfway down the strip.
            drawOffset.x = (size.x - (pageSize * imageWidth)) * 0.5f;
            drawOffset.y += size.y * 0.5f;

            if (isDrawingOneLine)
            {
                drawOffset.x = size.x * 0.5f;
                drawOffset.y -= size.y * 0.25f;
                string text = (currentPage + 1).ToString() + "/" + pageSize.ToString();
                textDrawer.DrawStringSoloColor(text, new Xna.Vector2(drawOffset.x, drawOffset.y), TextDrawer.HorizontalAlignment.Center, TextDrawer.VerticalAlignment.Top, Xna.Color.White, 0.8f, layerZ: 0);
                return;
            }

            // 描画
            for (int i=0;i<pageSize;i++)
            {
                int offset_x = imageWidth;
                // Source x 0 picks the current-page frame, and imageWidth picks the other frame.
                if (i == currentPage)
                    offset_x = 0;
                Graphics.DrawImage(pageImage, (int)drawOffset.x, (int)drawOffset.y, new Xna.Rectangle(offset_x, 0, imageWidth, Graphics.GetImageHeight(pageImage)), color);
                drawOffset.x += imageWidth;
            }
        }

        internal int Update(int currentPage)
        {
            if (pageSize < 2)
                return -2;

            // ページを直接選択
            bool canDirectSelect = ((size.x < pageSize * Graphics.GetImageWidth(pageImage) * 0.5f));
            if (canDirectSelect)
            {
                if (Touch.IsDown())
                {
                    int idx = pageTouchCollider.IsTouchingAny(Touch.GetTouchPosition(0));
                    if (idx == -2)
                        return -2;
                    else
                    {
                        // The halves wrap around: with 3 pages, a tap on the left half from page 0
                        // returns 2, and a tap on the right half from page 2 returns 0.
                        int latestSelected = currentPage;
                        if (idx == 0)
                        {
                            latestSelected--;
                            if (latestSelected < 0)
                                latestSelected = pageSize - 1;
                        }
                        else
                        {
                            latestSelected++;
                            if (latestSelected > (pageSize - 1))
                                latestSelected = 0;
                        }
                        return latestSelected;
                    }

                }
                return -2;
            }

            // ドラッグ開始からページを翻る
            if (Touch.IsHold())
            {
                // In frame mode, the touched frame's index is returned while the touch is held, so
                // dragging across frames follows the finger.
                int idx = pageTouchCollider.IsTouchingAny(Touch.GetTouchPosition(0));
                if (idx == -2)
                    return -2;
                else
                {
                    return idx;
                }
            }

            return -2;
        }

        internal bool IsTouching()
        {
            // Tests the current touch position without checking that a touch is down;
            // PartyMemberWindow.IsTouchDown checks Touch.IsDown before calling.
            int idx = pageTouchCollider.IsTouchingAny(Touch.GetTouchPosition(0));
            if (idx == -2)
                return false;
            else
                return true;
        }

        void CreateCollider()
        {
            if (pageImage == null)
                return;
            // A reference on the texture is held while its width and height are read, and released
            // at the end.
            pageImage.getTexture().addRef();

            bool isDrawingOneLine = (size.x < pageSize * Graphics.GetImageWidth(pageImage) * 0.5f);
            int singleImageWidth = (int)((float)Graphics.GetImageWidth(pageImage) * 0.5f);
            SharpKmyMath.Vector2 touchBaseOffset = position + collisionLeftTop;
            touchBaseOffset.y += size.y * 0.5f;

            SharpKmyMath.Vector2 touchSize = size;
            int rowCount = pageSize;
            // Text mode makes two equal colliders over the full strip width; frame mode makes one
            // collider per page over the centred frames. Both are one image tall and start at
            // mid-height.
            if (isDrawingOneLine)
            {
                touchBaseOffset.x = collisionLeftTop.x;
                touchSize = new SharpKmyMath.Vector2(size.x, Graphics.GetImageHeight(pageImage));
                rowCount = 2;
            }
            else
            {
                touchBaseOffset.x = collisionLeftTop.x + (size.x - (pageSize * singleImageWidth)) * 0.5f;
                touchSize = new SharpKmyMath.Vector2(singleImageWidth * pageSize, Graphics.GetImageHeight(pageImage));
            }

            pageTouchCollider.CreateColliders(touchBaseOffset, touchSize, rowCount);

            pageImage.getTexture().removeRef();
        }
    }
}
