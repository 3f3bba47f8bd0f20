/*
 * Draws an optional information box: a filled rectangle with one line of left-aligned text offset
 * inside it. Nothing is drawn until Show is called, and Hide stops drawing again. Sentence can be
 * changed between frames, and each instance owns its own TextDrawer.
 */
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
    class MenuInfomationDrawer
    {
        internal enum DrawPosition
        {
            LEFT,
            CENTER,
            RIGHT
        };


        private Vector2 posistion;
        private Vector2 size;
        private Color backColor;
        private Vector2 textOffset;
        private Color textColor;

        internal string Sentence { get; set; }
        private TextDrawer textDrawer;

        private bool isShowing;
          

        /// <summary>
        /// Places a black box of zero size at the origin; textOffset, textColor and Sentence keep
        /// their defaults.
        /// </summary>
        internal MenuInfomationDrawer()
        {
            this.posistion = new Vector2(0, 0);
            this.size = new Vector2(0, 0);
            this.backColor = Color.Black;
            this.textDrawer = new TextDrawer(0);
            this.isShowing = false;
        }
        internal MenuInfomationDrawer(Vector2 posistion, Vector2 size, Color backColor, Vector2 textOffset, Color textColor, string sentence)
        {
            this.posistion = posistion;
            this.size = size;
            this.backColor = backColor;
            this.textOffset = textOffset;
            this.textColor = textColor;

            this.Sentence = sentence;
            this.textDrawer = new TextDrawer(0);
            this.isShowing = false;
        }

        internal void Draw()
        {
            if (!this.isShowing) return;

            // Every background channel, alpha included, is multiplied by the colour's own alpha.
            // With A 128 the factor is about 0.502, so R 200 becomes 100 and A becomes 64.
            float colorPer = (float)this.backColor.A / 255.0f;

            Graphics.DrawFillRect(
                (int)posistion.X,
                (int)posistion.Y,
                (int)size.X,
                (int)size.Y,
                (byte)(this.backColor.R * colorPer),
                (byte)(this.backColor.G * colorPer),
                (byte)(this.backColor.B * colorPer),
                (byte)(this.backColor.A * colorPer));
            // Text is drawn at the box corner plus textOffset, at scale 1.
            textDrawer.DrawStringSoloColor(Sentence, posistion + textOffset, 0, TextDrawer.HorizontalAlignment.Left, textColor,1.0f);
        }
        internal void Show()
        {
            this.isShowing = true;
        }

        internal void Hide()
        {
            this.isShowing = false;
        }

    }
}
