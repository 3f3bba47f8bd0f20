/*
 * Wraps a spin control built from a menu item. The constructor packs the item's drawable,
 * position, size, scale, text color and alpha into a render property, and its images, text,
 * initial value and offset into a spin property. It then builds a SpinRenderer from both. Update,
 * draw, show, hide and release are forwarded to that renderer, while content configuration,
 * sub-menu render status and game content go to the renderer and then to each child. Value reads
 * and writes pass straight to the renderer, which keeps the current index.
 */
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Rom;

using Microsoft.Xna.Framework;


namespace Mellero.Engine
{
    class SpinPanel : AbstractRenderObject
    {
        /// <summary>
        /// Holds the source menu item; in this class it is only assigned in the constructor.
        /// </summary>
        MenuSettings.MenuItem menuItem = null;

        SpinRenderer spinRender = null;

        internal SpinPanel(GameMain gameMain, Catalog catalog, AbstractRenderObject parent, MenuSettings.MenuItem menuItem, bool isPreview) : base(menuItem.guid, parent, menuItem.drawable, menuItem.pos, menuItem.size, menuItem.scale)
        {
            this.menuItem = menuItem;

            // Reuses this object's drawable, Position, Size, scale and alpha as the base
            // constructor set them, and adds the menu item's offset and text color.
            RenderProperty renderProperty = new RenderProperty(this.drawable, Position, menuItem.offset, Size, scale, menuItem.GetTextColor(), alpha);
            // Parent starts null and is set below only when the parent is a MenuSubContainer; the
            // renderer splits the text into entries.
            SpinRenderer.SpinProperty spinProperty = new SpinRenderer.SpinProperty(null, menuItem.spinBackgroundImage, menuItem.spinLeftButtonImage, menuItem.spinRightButtonImage, menuItem.text, menuItem.spinInitialValue, menuItem.offset);
            if(parent!=null)
            {
                // The cast yields null for any other parent type, so such a spinner has no
                // container to select when touched.
                MenuSubContainer menuSubContainer = parent as MenuSubContainer;
                if(menuSubContainer!=null)
                {
                    // CreateSpinProperty is called on the container before the spin property is
                    // linked to it.
                    menuSubContainer.CreateSpinProperty();
                    spinProperty.Parent = menuSubContainer;
                }
            }
            // The renderer is built with a null parent; its Parent and Depth are assigned
            // afterwards, and only when this panel has a parent.
            this.spinRender = new SpinRenderer(gameMain, catalog, null, renderProperty, menuItem.origin, spinProperty, isPreview);
            
            if (parent != null)
            {
                this.spinRender.Parent = parent;
                // The renderer and its special text renderer both get the parent's depth plus one,
                // so the text and spin images sit on the same layer.
                this.spinRender.Depth = parent.Depth + 1;
                this.spinRender.SpecialTextRenderer.Parent = parent;
                this.spinRender.SpecialTextRenderer.Depth = parent.Depth + 1;
            }
        }

        protected override void UpdateCallback()
        {
            spinRender.Update();
        }

        protected override void DrawCallback()
        {
            // A non-drawable panel skips the renderer's draw even when it is visible.
            if (!drawable)
            {
                return;
            }
            if (!this.IsVisible)
            {
                return;
            }

            spinRender.Draw();
        }

        internal override void Release()
        {
            spinRender.Release();
            // The renderer is released first, unloading its textures before the base release runs.
            base.Release();
        }

        internal override void Show()
        {
            spinRender.Show();
            // IsVisible is set after the renderer is shown and before the base Show.
            this.IsVisible = true;
            base.Show();
        }

        internal override void Hide()
        {
            spinRender.Hide();
            this.IsVisible = false;
            base.Hide();
        }

        public override Vector2 GetRenderPosition()
        {
            return base.GetRenderPosition();
        }

        public override Vector2 GetRenderScale()
        {
            return base.GetRenderScale();
        }

        internal override float GetRenderAlpha()
        {
            return base.GetRenderAlpha();
        }

        internal override void ConfigureContentProperty(int maximumContent)
        {
            // maximumContent is passed unchanged to the renderer and to every child.
            spinRender.ConfigureContentProperty(maximumContent);

            foreach (AbstractRenderObject child in Children)
            {
                child.ConfigureContentProperty(maximumContent);
            }
        }

        internal override void ChangeSubMenuContainerRenderStatus(RenderStatus renderStatus, bool overrride)
        {
            spinRender.ChangeSubMenuContainerRenderStatus(renderStatus, overrride);

            foreach (AbstractRenderObject child in Children)
            {
                child.ChangeSubMenuContainerRenderStatus(renderStatus, overrride);
            }
        }

        internal override void UpdateGameContent(GameContent gameContent)
        {
            spinRender.UpdateGameContent(gameContent);

            foreach (AbstractRenderObject child in Children)
            {
                child.UpdateGameContent(gameContent);
            }
        }

        internal int GetValue()
        {
            // Zero-based index of the text entry currently shown.
            return spinRender.Value;
        }

        internal void SetValue(int value)
        {
            spinRender.SetValue(value);
        }

        internal void AddValue(int addedValue)
        {
            spinRender.AddValue(addedValue);
        }
    }
}
