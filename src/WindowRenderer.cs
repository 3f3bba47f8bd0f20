/*
 * Draws a framed window from a texture looked up by GUID in the catalog. The texture is loaded
 * when the element is built and unloaded in Release. While the blinker is on, its color replaces
 * the configured color. The element counts as having content when it has a texture or any
 * descendant has content.
 */
using Microsoft.Xna.Framework;
using System;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	internal class WindowRenderer : WindowBaseRenderer
    {
		private WindowDrawer window;
		private Texture windowTexture = null;

		internal WindowRenderer(
			Catalog catalog
			, AbstractRenderObject parent
			, RenderProperty renderProperty
			, Guid windowGuid
			, MenuSettings.MenuItem menuItem = null
		) : base(catalog, Guid.Empty, parent, renderProperty, menuItem)
        {
			// A missing entry or a non-texture entry gives null, so nothing is loaded, but a
			// WindowDrawer is still built with null.
			this.windowTexture = catalog.getItemFromGuid(windowGuid) as Texture;
			if (windowTexture != null)
			{
				Graphics.LoadImage(windowTexture);
			}

			//ImageはLoadImage後にセット
			this.window = new WindowDrawer(windowTexture);
		}

		/// <summary>
		/// Passes Guid.Empty as the window GUID.
		/// </summary>
		internal WindowRenderer(
			Catalog catalog
			, AbstractRenderObject parent
			, RenderProperty renderProperty)
		:this(catalog, parent, renderProperty, Guid.Empty)
		{

		}

		protected override bool IsDrawable
		{
			get
			{
				// Drawable when the base allows it, when the blinker is off, or when the animation
				// has ended.
				return base.IsDrawable || (!UseBlinker || animationState == AnimationState.End);
			}
		}

		protected override void DrawCallback()
		{
			var drawPosition = GetRenderPosition();
			var size = GetScaledSize();
			var drawColor = color * GetRenderAlpha();

			if (UseBlinker)
			{
				// The blinker's current color replaces the configured color and still takes the
				// render alpha.
				drawColor = blinker.getColor() * GetRenderAlpha();
			}


			if (window != null)
			{
				window.Draw(drawPosition, size, drawColor);
			}
		}

		internal override void Release()
		{
			if (windowTexture != null)
			{
				Graphics.UnloadImage(windowTexture);
				// Clearing the reference stops a second Release from unloading the same image
				// again.
				this.windowTexture = null;
			}
			base.Release();
		}

		internal override void Show()
		{
			base.Show();
		}

		public override Vector2 GetRenderPosition()
		{
			return base.GetRenderPosition();
		}

		internal override Rectangle GetClipRectAngle()
		{
			return base.GetClipRectAngle();
		}

		public override bool ContainsRenderContent()
		{
			if (this.windowTexture != null) return true;

			foreach (var child in Children)
			{
				if (child.ContainsRenderContent()) return true;
			}

			return false;
		}
	}
}
