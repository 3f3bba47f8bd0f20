/*
 * Draws one catalog texture as a node in the render tree, either as a single image drawn with its
 * angle and flip or, for textures in slice_mode1, through a WindowDrawer. The constructor loads
 * the image and fills in a default size. DrawCallback combines the node's position, scale, alpha
 * and clip state into one draw call each frame. Release unloads the image, and SetAngle and
 * SetFlip change how later frames are drawn.
 */
using System;
using SharpKmyGfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Mellero.Common.Resource; using Texture = Mellero.Common.Resource.Texture;

namespace Mellero.Engine
{
    class ImageRenderer : AbstractRenderObject
    {
        Vector2 offset = Vector2.Zero;
        Texture texture;
        int angle;
        Color color;
        Mellero.Common.Rom.MenuSettings.MenuItem.Origin origin;
        bool useClipRect;
        int flip = 0;
        WindowDrawer window;

        internal ImageRenderer(Mellero.Common.Catalog catalog, AbstractRenderObject parent, RenderProperty renderProperty, Guid imageGuid, float angle, Mellero.Common.Rom.MenuSettings.MenuItem.Origin origin, bool useClipRect, int flip)
            : base(Guid.Empty, parent, renderProperty)
        {
            this.offset = renderProperty.Offset;
            // A GUID that does not resolve to a Texture leaves texture null, so the node draws
            // nothing and Release skips unloading.
            this.texture = catalog.getItemFromGuid(imageGuid) as Mellero.Common.Resource.Texture;
            if (this.texture != null)
            {
                Graphics.LoadImage(this.texture);
                if(this.texture.slice == Texture.Slice.slice_mode1)
                {
                    window = new WindowDrawer(this.texture);
                }
            }
            // The angle is truncated toward zero, so 12.9 becomes 12.
            this.angle = (int) angle;
            this.color = renderProperty.Color;
            this.origin = origin;
            this.useClipRect = useClipRect;
            this.flip = flip;

            // A zero size from the render property falls back to the image's pixel size, e.g. a
            // 64x32 image gives Size (64, 32).
            if (this.Size == Vector2.Zero && texture != null)
            {
                this.Size = new Vector2(Graphics.GetImageWidth(this.texture), Graphics.GetImageHeight(this.texture));
            }
        }

        protected override void UpdateCallback()
        {
        }

        protected override void DrawCallback()
        {
            if (this.texture == null)
            {
                return;
            }

            var position = this.GetRenderPosition();

            position += this.offset;



            var size = this.GetScaledSize();

            // When clipping is off, the clip area is a 10000x10000 rectangle at the origin, so
            // only content beyond 10000 pixels is cut.
            var cliprect = new Rectangle(0, 0, 10000, 10000);
            if (useClipRect)
            {
                cliprect = GetClipRectAngle();
            }

            float alpha = this.GetRenderAlpha();
            Color color = this.color * alpha;
            // レンダリング時に色の変更があるなら適用する
            if (overrideRenderColor.HasValue)
            {
                // An override color replaces the stored color but is still multiplied by the
                // node's alpha.
                color = overrideRenderColor.Value * alpha;
            }
            var rect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
            int x;
            int y;
            int w;
            int h;

            x = 0;
            y = 0;
            w = Graphics.GetImageWidth(this.texture);
            h = Graphics.GetImageHeight(this.texture);
            // Flip is a bit set: bit value 2 negates the source rectangle's start and height, and
            // bit value 1 negates its start and width. For example, a 64-pixel-wide image with
            // flip 1 gives x = -64, w = -64, and flip 3 does both.
            if ((flip & 2)== 2) //上下反転
            {
                y = h*-1;
                h = h * -1;
            }
            if ((flip & 1) == 1)//左右反転
            {
                x = w*-1;
                w = w * -1;
            }

            var texturerect = new Rectangle(x, y, w, h);
            // The window path receives only position, size and color, so the clip rectangle, angle
            // and flip are not passed to it.
            if (window != null)
            {
                window.Draw(position, size, color);
            }
            else
            {
                Graphics.DrawImage(texture, rect, texturerect, cliprect, angle, color, 1);
            }
        }

        internal override void Release()
        {
            if (this.texture != null)
            {
                Graphics.UnloadImage(this.texture);
                // Clearing the field makes a repeated Release skip the unload and makes
                // DrawCallback return early.
                this.texture = null;
            }

            base.Release();
        }

        public override void SetAngle(float angle)
        {
            this.angle = (int)angle;
        }

        public override void SetFlip(int flip)
        {
            this.flip = flip;
        }

        /// <summary>
        /// Returns true as soon as this node has a texture or any child at any depth reports
        /// content, and false for a texture-less node with no such descendants.
        /// </summary>
        public override bool ContainsRenderContent()
        {
            //自分のイメージが有効なら引く.
            if(this.texture != null )
            {
                return true;
            }

            //子供のイメージが有効なら引く.
            foreach (var child in Children)
            {
                if (child.ContainsRenderContent())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
