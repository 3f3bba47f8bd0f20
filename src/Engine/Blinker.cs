/*
 * count runs from 0 to 2*frame-1. getColor maps it to a weight that rises from color1 at 0 to
 * color2 at frame, then falls back, so with frame 10 the counts 5 and 15 both give the midpoint.
 * frame must be positive, because zero makes update divide by zero.
 */
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // 2色の間を frame フレームで往復する点滅色
    public class Blinker
    {
        Color color1;
        Color color2;
        int frame;
        int count;

        public Blinker(Color color1, Color color2, int frame)
        {
            this.color1 = color1;
            this.color2 = color2;
            this.frame = frame;
        }

        public void update()
        {
            count = (count + 1) % (frame * 2);
        }

        public Color getColor()
        {
            // Channels are mixed as 0 to 255 values, then divided by 255 for the float
            // constructor.
            float t = count < frame ? (float)count / frame : (float)(frame * 2 - count) / frame;
            return new Color(
                (color1.R + (color2.R - color1.R) * t) / 255f,
                (color1.G + (color2.G - color1.G) * t) / 255f,
                (color1.B + (color2.B - color1.B) * t) / 255f,
                (color1.A + (color2.A - color1.A) * t) / 255f);
        }
    }
}
