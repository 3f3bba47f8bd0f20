/*
 * Base for window-like sprite elements. It stores the configured color and a blinker that advances
 * each update once the animation has ended. It also supplies a clip rectangle built from the
 * render position and the scaled size.
 */
using Microsoft.Xna.Framework;
using System;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	internal abstract class WindowBaseRenderer : SpriteRenderObject
	{
		internal bool UseBlinker { get; set; }
		protected Color color;
		protected Blinker blinker;

		internal WindowBaseRenderer(
			Catalog catalog
			, Guid guid
			, AbstractRenderObject parent
			, RenderProperty renderProperty
			, MenuSettings.MenuItem menuItem
			) : base(catalog, guid, parent, renderProperty, menuItem)
		{
			this.color = renderProperty.Color;
			// The blinker works between white and a half-alpha gray.
			this.blinker = new Blinker(Color.White, new Color(0.5f, 0.5f, 0.5f, 0.5f), 30);
			UseBlinker = false;
		}

		protected override void UpdateCallback()
		{
			// The blinker advances only after the show animation reaches End.
			if (animationState == AnimationState.End)
			{
				blinker.update();
			}
			base.UpdateCallback();
		}

		internal override Rectangle GetClipRectAngle()
		{
			var drawPosition = GetRenderPosition();
			// Negative coordinates are clamped to 0 while the size stays the same, so the
			// rectangle moves rather than shrinks: an X of -20 with width 100 gives 0 to 100.
			if (drawPosition.X < 0) drawPosition.X = 0;
			if (drawPosition.Y < 0) drawPosition.Y = 0;
			var size = GetScaledSize();
			return new Rectangle((int)drawPosition.X, (int)drawPosition.Y, (int)size.X, (int)size.Y);
		}
	}
}
