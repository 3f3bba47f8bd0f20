/*
 * Holds the page count and current page of a menu container and owns a square page icon renderer
 * whose size follows the bar height. Callers push both values through UpdatePagePropery, and
 * drawing is skipped while there is at most one page.
 */
using System;
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // メニューコンテナーのページ表示（ページアイコンを描く）
    internal class PageRenderer : AbstractRenderObject
    {
        const int HEIGHT = 16;

        private ImageRenderer iconRenderer;
        internal int PageCount { get; private set; }
        internal int CurrentPage { get; private set; }

        internal PageRenderer(GameMain gameMain, Catalog catalog, AbstractRenderObject parent, RenderProperty renderProperty, AbstractRenderObject container, Guid pageIcon, float angle, MenuSettings.MenuItem.Origin origin)
            : base(Guid.Empty, parent, renderProperty)
        {
            // The bar spans the width given in renderProperty but is always HEIGHT (16) pixels
            // tall.
            Size = new Vector2(renderProperty.Size.X, HEIGHT);
            // The icon is a HEIGHT-by-HEIGHT square at offset zero, uses the same drawable as the
            // bar, and has this renderer as its parent.
            iconRenderer = new ImageRenderer(catalog, this, new RenderProperty(renderProperty.Drawable, Vector2.Zero, Vector2.Zero, new Vector2(HEIGHT, HEIGHT), Vector2.One, Color.White, 1f), pageIcon, angle, origin, false, 0);
        }

        internal void UpdatePagePropery(int pageCount, int page)
        {
            PageCount = pageCount;
            CurrentPage = page;
        }

        protected override void UpdateCallback()
        {
        }

        protected override void DrawCallback()
        {
            // A container with zero or one page shows no page indicator.
            if (PageCount < 2)
            {
                return;
            }
        }
    }
}
