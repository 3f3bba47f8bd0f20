/*
 * Draws one or more lines of text inside the size of the element, scaled only by its parent's
 * render scale. The constructor fixes the font, color, base scale and alignment, and it maps the
 * menu origin to an alignment. InitializeText must run before anything is drawn, because
 * DrawCallback skips while the line array is null. InitializeText splits the text into lines by
 * width when multi-line is on. Each line is drawn in the chosen effect, and then the pen moves
 * down by that line's measured height.
 */
using Microsoft.Xna.Framework;
using SharpKmyGfx;
using System;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	internal class TextRenderer : AbstractRenderObject
	{
		internal class TextProperty
		{
			internal string Text { get; set; }
			internal MenuSettings.MenuItem.TextEffect TextEffect { get; set; }
			internal bool UseMultiLine { get; set; }
			internal bool UseClipRect { get; set; }

			internal TextProperty()
			{
				Text = string.Empty;
				TextEffect = MenuSettings.MenuItem.TextEffect.Normal;
				UseMultiLine = false;
				UseClipRect = true;
			}
			internal TextProperty(string text, MenuSettings.MenuItem.TextEffect textEffect, bool useMultiLine, bool useClipRect)
				: this()
			{
				Text = text;
				TextEffect = textEffect;
				UseMultiLine = useMultiLine;
				UseClipRect = useClipRect;
			}
		}

		private Vector2 offset;
		private TextDrawer textDrawer;
		private Font font;
		private string text;
		private string[] texts;
		private Color color;
		private float textScale;
		private TextDrawer.VerticalAlignment verticalAlignment;
		private TextDrawer.HorizontalAlignment horizontalAlignment;
		private MenuSettings.MenuItem.TextEffect textEffect;
		private bool useMultiLine;
		private bool useClipRect;

		internal TextRenderer(
			AbstractRenderObject parent
			, RenderProperty renderProperty
			, MenuSettings.MenuItem.Origin origin
			, TextProperty textProperty) :
			base(Guid.Empty, parent, renderProperty)
		{
			this.offset = renderProperty.Offset;
			this.textDrawer = new TextDrawer(0);

			this.font = Graphics.sInstance.mLargeFont;
			this.text = textProperty.Text;
			this.texts = null;
			this.color = renderProperty.Color;
			// Only the X scale is used: a Scale.X of 1.5 gives 1.5 × 12 / 36 = 0.5.
			this.textScale = renderProperty.Scale.X * (12.0f / 36.0f);
			// An origin outside these nine cases leaves both alignments at their enum defaults.
			switch (origin)
			{
				case MenuSettings.MenuItem.Origin.UpperLeft:
					verticalAlignment = TextDrawer.VerticalAlignment.Top;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Left;
					break;
				case MenuSettings.MenuItem.Origin.UpperCenter:
					verticalAlignment = TextDrawer.VerticalAlignment.Top;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Center;
					break;
				case MenuSettings.MenuItem.Origin.UpperRight:
					verticalAlignment = TextDrawer.VerticalAlignment.Top;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Right;
					break;
				case MenuSettings.MenuItem.Origin.MiddleLeft:
					verticalAlignment = TextDrawer.VerticalAlignment.Center;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Left;
					break;
				case MenuSettings.MenuItem.Origin.MiddleCenter:
					verticalAlignment = TextDrawer.VerticalAlignment.Center;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Center;
					break;
				case MenuSettings.MenuItem.Origin.MiddleRight:
					verticalAlignment = TextDrawer.VerticalAlignment.Center;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Right;
					break;
				case MenuSettings.MenuItem.Origin.LowerLeft:
					verticalAlignment = TextDrawer.VerticalAlignment.Bottom;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Left;
					break;
				case MenuSettings.MenuItem.Origin.LowerCenter:
					verticalAlignment = TextDrawer.VerticalAlignment.Bottom;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Center;
					break;
				case MenuSettings.MenuItem.Origin.LowerRight:
					verticalAlignment = TextDrawer.VerticalAlignment.Bottom;
					horizontalAlignment = TextDrawer.HorizontalAlignment.Right;
					break;
			}
			this.textEffect = textProperty.TextEffect;
			this.useMultiLine = textProperty.UseMultiLine;
			this.useClipRect = textProperty.UseClipRect;
		}

		protected override void UpdateCallback()
		{

		}

		protected override void DrawCallback()
		{
			// Nothing is drawn until InitializeText has filled the line array.
			if (texts == null) return;

			Vector2 drawPosition = GetRenderPosition();
			// The offset from the render property is added on top of the inherited render
			// position.
			drawPosition += offset;
			var drawSize = GetScaledSizeWithoutMyself();
			var drawAlpha = GetRenderAlpha();

			Color drawColor = color;
			drawColor *= drawAlpha;

			// With clipping off, a fixed 10000-pixel square from the origin is passed instead of
			// the element's clip rectangle.
			Rectangle drawRect = new Rectangle(0, 0, 10000, 10000);
			if (useClipRect) drawRect = GetClipRectAngle();

			if (overrideRenderColor != null)
			{
				// An override color replaces the configured color but still takes the render
				// alpha.
				drawColor = overrideRenderColor.Value * drawAlpha;
			}

			// This local shadows the field and combines the base scale with the parent's scale, so
			// it matches the scale InitializeText used for wrapping.
			var textScale = this.textScale * GetRenderScaleWithoutMyself().X;

			foreach (var text in texts)
			{
				switch (textEffect)
				{
					case MenuSettings.MenuItem.TextEffect.Normal:
						textDrawer.DrawStringSoloColor(this.font, text, drawPosition, drawSize, horizontalAlignment, verticalAlignment, drawColor, drawRect, textScale);
						break;
					case MenuSettings.MenuItem.TextEffect.Shadow:
						textDrawer.DrawString(this.font, text, drawPosition, drawSize, horizontalAlignment, verticalAlignment, drawColor, drawRect, textScale);
						break;
					case MenuSettings.MenuItem.TextEffect.OutLine:
						// The outline is a black copy at half the render alpha, shifted down and
						// right by 3 × textScale (1.5 pixels at scale 0.5), and the real text is
						// drawn over it.
						Color drawOutLineColor = new Color(0, 0, 0, drawAlpha * 0.5f);
						textDrawer.DrawStringSoloColor(this.font, text, drawPosition + (new Vector2(3, 3) * textScale), drawSize, horizontalAlignment, verticalAlignment, drawOutLineColor, drawRect, textScale);
						textDrawer.DrawStringSoloColor(this.font, text, drawPosition, drawSize, horizontalAlignment, verticalAlignment, drawColor, drawRect, textScale);
						break;
					// The moving effects draw nothing, but the pen still advances past the line.
					case MenuSettings.MenuItem.TextEffect.MoveRightToLeft:
						break;
					case MenuSettings.MenuItem.TextEffect.MoveLeftToRight:
						break;
				}

				//次の行の表示位置をずらす
				var lineHeight = textDrawer.MeasureString(this.font, text).Y * textScale;
				// A line that measures 36 high at scale 0.5 moves the next line down by 18.
				drawPosition.Y += lineHeight;
			}
		}

		internal override void Release()
		{
			base.Release();
		}

		/// <summary>
		/// The result stays fixed until this is called again, so it has to be rerun after the text,
		/// the size or the parent scale changes.
		/// </summary>
		internal void InitializeText()
		{
			//行そろえ処理を実行
			var drawSize = GetScaledSizeWithoutMyself();
			var textScale = this.textScale * GetRenderScaleWithoutMyself().X;
			if (useMultiLine)
			{
				// The available width is truncated to an int before wrapping.
				texts = MessageWindow.SplitStringInnerWidth(text, (int)drawSize.X, textDrawer, textScale, font);
			}
			else
			{
				texts = new string[] { text };
			}
		}

		/// <summary>
		/// The element's own scale is left out; only the parent's render scale applies.
		/// </summary>
		internal Vector2 GetScaledSizeWithoutMyself()
		{
			var renderScale = GetRenderScaleWithoutMyself();
			return new Vector2(Size.X * renderScale.X, Size.Y * renderScale.Y);
		}

		/// <summary>
		/// With no parent, the result is (1,1).
		/// </summary>
		Vector2 GetRenderScaleWithoutMyself()
		{
			Vector2 renderScale = Vector2.One;

			if (Parent != null)
			{
				renderScale *= Parent.GetRenderScale();
			}
			return renderScale;
		}

		public override bool ContainsRenderContent()
		{
			// A non-empty own text is enough; otherwise the children are searched depth-first.
			if (!string.IsNullOrEmpty(text)) return true;

			foreach (var child in Children)
			{
				if (child.ContainsRenderContent()) return true;
			}

			return false;
		}
	}
}
