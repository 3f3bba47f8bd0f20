/*
 * Describes one text draw: the string, an offset position, horizontal alignment, colour and scale.
 * Both constructors use DEFAULT_SCALE as the optional scale, so callers that omit it draw at 1.0.
 * The window that owns these adds its own base offset to Pos before handing them to TextDrawer.
 */
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    public class DrawingTextParameter
    {
        public const float DEFAULT_SCALE = 1.0f;
        public string Text { get; private set; }
        public Vector2 Pos { get; private set; }
        public TextDrawer.HorizontalAlignment HorizontalAlignment { get; private set; }
        public Color Color { get; private set; }
        public float Scale { get; private set; }
        private DrawingTextParameter()
        {

        }
        public DrawingTextParameter(string text, Vector2 pos, TextDrawer.HorizontalAlignment horizontalAlignment, Color color, float scale = DEFAULT_SCALE)
        {
            this.Text = text;
            this.Pos = pos;
            this.HorizontalAlignment = horizontalAlignment;
            this.Color = color;
            this.Scale = scale;
        }
        /// <summary>
        /// Float-coordinate variant; the two values become Pos.
        /// </summary>
        public DrawingTextParameter(string text, float posX, float posY, TextDrawer.HorizontalAlignment horizontalAlignment, Color color, float scale = DEFAULT_SCALE)
        {
            this.Text = text;
            this.Pos = new Vector2(posX, posY);
            this.HorizontalAlignment = horizontalAlignment;
            this.Color = color;
            this.Scale = scale;
        }
    }
}
