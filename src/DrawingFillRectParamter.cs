/*
 * Describes one solid rectangle to draw: a colour, a top-left offset and a width and height. The
 * colour is held in the nested RGBA type as four bytes. Instances are immutable from outside.
 * EquipmentPreviewWindow builds them and adds its base offset to Pos when drawing.
 */
using Microsoft.Xna.Framework;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
    public class DrawingFillRectParamter
    {
        public RGBA Rgba{ get; private set; }
        public Vector2 Pos { get; private set; }
        public Vector2 Area { get; private set; }
        private DrawingFillRectParamter()
        {

        }
        public DrawingFillRectParamter(RGBA rgba, Vector2 pos, Vector2 area)
        {
            this.Rgba = rgba;
            this.Pos = pos;
            this.Area = area;
        }
        /// <summary>
        /// Works like the vector constructor, but takes position and size as separate floats.
        /// </summary>
        public DrawingFillRectParamter(RGBA rgba,float posX, float posY, float areaW, float areaH)
        {
            this.Rgba = rgba;
            this.Pos = new Vector2(posX, posY);
            this.Area = new Vector2(areaW, areaH);
        }
        /// <summary>
        /// Each channel is a byte, so 0 to 255, and is passed unchanged to the fill call.
        /// </summary>
        public class RGBA
        {
            public byte Red { get; private set; }
            public byte Green { get; private set; }
            public byte Blue { get; private set; }
            public byte Alpha { get; private set; }
            private RGBA()
            {

            }
            public RGBA(byte red, byte green, byte blue, byte alpha)
            {
                this.Red = red;
                this.Green = green;
                this.Blue = blue;
                this.Alpha = alpha;
            }
        }
    }
}
