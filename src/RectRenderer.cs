/*
 * Draws a solid filled rectangle at this element's render position and scaled size, using the
 * color kept by WindowBaseRenderer. The other overrides defer to the base class.
 */
using Microsoft.Xna.Framework;
using System;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	internal class RectRenderer : WindowBaseRenderer
	{
		internal RectRenderer(
			Catalog catalog
			, AbstractRenderObject parent
			, RenderProperty renderProperty
			, MenuSettings.MenuItem menuItem
		) : base(catalog, Guid.Empty, parent, renderProperty, menuItem)
		{

		}

		protected override void UpdateCallback()
		{
			base.UpdateCallback();
		}

		protected override void DrawCallback()
		{
			var drawPosition = GetRenderPosition();

			var size = GetScaledSize();

			// アルファチャンネルを使って作るとフェードイン等でブレンドしてしまうのでRGBの方をあらかじめ計算しておきます
			float alphaModifer = color.A / 255f;
			// Premultiplies RGB by the color's own alpha, so (200,100,0,128) becomes about
			// (100,50,0,128); scaling by a render alpha of 0.5 then gives about (50,25,0,64).
			Color drawColor = new Color((byte)(color.R * alphaModifer), (byte)(color.G * alphaModifer), (byte)(color.B * alphaModifer), color.A);

			drawColor *= GetRenderAlpha();

			// Position and size are truncated to whole pixels.
			Graphics.DrawFillRect((int)drawPosition.X, (int)drawPosition.Y, (int)size.X, (int)size.Y, drawColor.R, drawColor.G, drawColor.B, drawColor.A);
		}

		internal override void Release()
		{
			base.Release();
		}

		internal override void Show()
		{
			base.Show();
		}

		internal override void Hide()
		{
			base.Hide();
		}

		public override Vector2 GetRenderPosition()
		{
			return base.GetRenderPosition();
		}

		internal override Rectangle GetClipRectAngle()
		{
			return base.GetClipRectAngle();
		}
	}
}
