/*
 * Holds what is needed to draw one image: the texture, an offset from the owner's origin, a target
 * box, a tint and a scale, all fixed at construction. The two public constructors differ only in
 * taking vectors or separate floats.
 */
using Microsoft.Xna.Framework;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
    public class DrawingImageParameter
    {
        public const float DEFAULT_SCALE = 1f;
        public Texture ImageId { get; private set; }
        public Vector2 Pos { get; private set; }
        public Vector2 Area { get; private set; }
        public Microsoft.Xna.Framework.Color Color { get; private set; }
        public float Scale { get; private set; }

        /// <summary>
        /// Private, so every instance is made by a constructor that sets all five properties.
        /// </summary>
        private DrawingImageParameter() { }

        public DrawingImageParameter(Texture imageId, Vector2 pos, Vector2 area, Microsoft.Xna.Framework.Color color, float scale = DrawingImageParameter.DEFAULT_SCALE)
        {
            this.ImageId = imageId;
            this.Pos = pos;
            this.Area = area;
            this.Color = color;
            this.Scale = scale;
        }

        public DrawingImageParameter(Texture imageId, float posX, float posY, float areaW, float areaH, Microsoft.Xna.Framework.Color color, float scale = DrawingImageParameter.DEFAULT_SCALE)
        {
            this.ImageId = imageId;
            this.Pos = new Vector2(posX, posY);
            this.Area = new Vector2(areaW, areaH);
            this.Color = color;
            this.Scale = scale;
        }
    }
}
