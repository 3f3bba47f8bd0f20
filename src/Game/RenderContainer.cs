/*
 * Wraps one menu item as a sprite container and hands the drawing of its frame to an inner
 * renderer. The frame is a RectRenderer when the item is flagged useAsRect, and otherwise a
 * WindowRenderer using the item's window. Update, draw, show and hide, release, position and size
 * calls are all passed on to that frame. The frame's clip rectangle stands in for the container's
 * own clip and is copied into the touch collider each frame. ConfigureContentProperty turns
 * drawing on or off by comparing the container's index with a content count, then passes the count
 * down to every child.
 */
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    class RenderContainer : SpriteRenderObject
    {
        internal int MenuIndex { get; set; }

        private MenuSettings.MenuItem menuItem;
        /// <summary>
        /// Inner frame renderer that this class owns; the overrides below keep its visibility,
        /// layout and lifetime in step with the container.
        /// </summary>
        private AbstractRenderObject menuRenderObject;
        private bool isPreview;
        /// <summary>
        /// Set only by HideContainer, so ShowContainer re-shows the frame only when HideContainer
        /// hid it.
        /// </summary>
        private bool isHidding;

        internal RenderContainer(Catalog catalog, AbstractRenderObject parent, MenuSettings.MenuItem menuItem, bool isPreview)
            : base(catalog, menuItem.guid, parent, menuItem.drawable, menuItem.pos, Vector2.Zero, menuItem.size, menuItem.scale, 1.0f, menuItem)
        {
            this.menuItem = menuItem;
            this.isPreview = isPreview;
            this.isHidding = false;
            this.MenuIndex = menuItem.containerIndex;

            // The frame shares this container's drawable flag, size, scale and alpha, uses the
            // item's window colour, and starts at zero position and offset.
            AbstractRenderObject.RenderProperty renderProperty = new AbstractRenderObject.RenderProperty(
                this.drawable, Vector2.Zero, Vector2.Zero,
                Size, this.scale, menuItem.GetWindowColor(), this.alpha);

            if (menuItem.useAsRect) // ウインドウの代わりを担うため、ウインドウの描画を置き換えて、同じパラメータで枠組みを自由に作成できるオブジェクトに置き換える
            {
                menuRenderObject = new RectRenderer(catalog, null, renderProperty, null);
            }
            else
            {
                menuRenderObject = new WindowRenderer(catalog, null, renderProperty, menuItem.window);
            }

            // The frame is built with a null parent and attached here, once this container exists.
            this.menuRenderObject.Parent = this;

            // With no parent the frame keeps whatever depth its constructor gave it.
            if (parent != null)
            {
                this.menuRenderObject.Depth = parent.Depth + 1;
            }
        }

        protected override void UpdateCallback()
        {
            base.UpdateCallback();
            this.menuRenderObject.Update();

            // Runs after the frame's Update, so the touch area follows the frame's current clip
            // rectangle.
            Rectangle rect = GetClipRectAngle();
            this.touchRectCollider.Rectangle = rect;
        }

        protected override void DrawCallback()
        {
            if (!drawable) return;
            if (!IsVisible) return;
            this.menuRenderObject.Draw();
        }

        internal override void Release()
        {
            menuRenderObject.Release();
            base.Release();
        }

        internal override void Show()
        {
            menuRenderObject.Show();
            base.Show();
        }

        internal override void ShowContainer()
        {
            // The flag stops a second Show on the frame when it was never hidden through
            // HideContainer.
            if(isHidding)
            {
                isHidding = false;
                menuRenderObject.Show();
            }

            base.ShowContainer();
        }

        internal override void Hide()
        {
            menuRenderObject.Hide();
            base.Hide();
        }

        internal override void HideContainer()
        {
            // Only items marked hideMyself hide their frame. The flag makes repeated calls hide it
            // just once.
            if (menuItem.hideMyself && !isHidding)
            {
                isHidding = true;
                menuRenderObject.Hide();
            }
            base.HideContainer();
        }

        internal override void ConfigureContentProperty(int maximumContent)
        {
            // A negative count, or preview mode, leaves drawable as it is. For example, with a
            // count of 3, containers with index 0 to 2 draw and index 3 stops drawing.
            if(maximumContent > -1 && !isPreview)
            {
                this.drawable = (maximumContent > menuItem.containerIndex);
            }
            // Children get the same count whether or not this container changed its own flag.
            foreach (AbstractRenderObject child in this.Children)
            {
                child.ConfigureContentProperty(maximumContent);
            }
        }

        internal override Rectangle GetClipRectAngle()
        {
            return menuRenderObject.GetClipRectAngle();
        }

        internal int GetChildrenRenderPanelCount()
        {
            // Counts direct children only; the 'is' test also counts subclasses of RenderPanel.
            int count = 0;
            foreach (AbstractRenderObject obj in Children)
            {
                if(obj is RenderPanel)
                {
                    count++;
                }
            }
            return count;
        }

        public override void SetPosition(Vector2 position)
        {
            base.SetPosition(position);
            menuRenderObject.SetPosition(position);
        }

        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);
            menuRenderObject.SetSize(size);
        }

        public override bool ContainsRenderContent()
        {
            // The frame is checked first; the base check runs only when the frame reports nothing.
            if(menuRenderObject.ContainsRenderContent())
            {
                return true;
            }

            return base.ContainsRenderContent();
        }
    }
}
