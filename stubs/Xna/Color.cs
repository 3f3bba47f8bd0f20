// Stand-in for Microsoft.Xna.Framework (no package serves it for net48): only the members the engine calls, with real math.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Color
    {
        private byte r;
        private byte g;
        private byte b;
        private byte a;

        public byte R { get { return r; } set { r = value; } }
        public byte G { get { return g; } set { g = value; } }
        public byte B { get { return b; } set { b = value; } }
        public byte A { get { return a; } set { a = value; } }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color IndianRed { get { return new Color(205, 92, 92, 255); } }
        public static Color LightBlue { get { return new Color(173, 216, 230, 255); } }
        public static Color LightPink { get { return new Color(255, 182, 193, 255); } }
        public static Color MediumPurple { get { return new Color(147, 112, 219, 255); } }

        public Color(int r, int g, int b, int a)
        {
            this.r = ClampByte(r);
            this.g = ClampByte(g);
            this.b = ClampByte(b);
            this.a = ClampByte(a);
        }

        // Components from 0 to 1.
        public Color(float r, float g, float b, float a)
            : this(FromUnit(r), FromUnit(g), FromUnit(b), FromUnit(a))
        {
        }

        public static Color operator *(Color c, float scale)
        {
            return new Color((int)(c.R * scale), (int)(c.G * scale), (int)(c.B * scale), (int)(c.A * scale));
        }

        private static byte ClampByte(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }

        private static int FromUnit(float value)
        {
            return (int)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
        }
    }
}
