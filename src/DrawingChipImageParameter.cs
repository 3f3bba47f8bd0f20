/*
 * Carries what is needed to draw one cell of a grid-sliced texture: the texture, a position
 * offset, which cell to take, the cell size, a tint and a scale. Values are set only through the
 * constructors and are read-only from outside. EquipmentPreviewWindow builds lists of these and
 * replays them each frame.
 */
using Microsoft.Xna.Framework;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
    public class DrawingChipImageParameter
    {
        public Texture ChipImageId { get; private set; }
        public Vector2 Pos { get; private set; }
        public Vector2 SrcChip { get; private set; }
        public Vector2 SrcSize { get; private set; }       
        public Color Color { get; private set; }
        public float Scale { get; private set; }
        /// <summary>
        /// Hidden so that every instance comes from a constructor that supplies the texture and
        /// position.
        /// </summary>
        private DrawingChipImageParameter()
        {

        }
        /// <summary>
        /// Scale is fixed at 1.0 here.
        /// </summary>
        public DrawingChipImageParameter(Texture chipImageId, Vector2 pos, Vector2 srcChip, Vector2 srcSize, Color color)
        {
            this.ChipImageId = chipImageId;
            this.Pos = pos;
            this.SrcChip = srcChip;
            this.Color = color;
            this.SrcSize = srcSize;
            this.Scale = 1.0f;
        }
        public DrawingChipImageParameter(Texture chipImageId, Vector2 pos, Vector2 srcChip, Vector2 srcSize, Color color, float scale)
        {
            this.ChipImageId = chipImageId;
            this.Pos = pos;
            this.SrcChip = srcChip;
            this.Color = color;
            this.SrcSize = srcSize;
            this.Scale = scale;
        }
        /// <summary>
        /// Position and cell index arrive as separate floats and are packed into vectors. Scale is
        /// 1.0.
        /// </summary>
        public DrawingChipImageParameter(Texture chipImageId, float posX, float posY, float srcChipW, float secChipH, Color color)
        {
            this.ChipImageId = chipImageId;
            this.Pos = new Vector2(posX, posY);
            this.SrcChip = new Vector2(srcChipW, secChipH);
            this.Color = color;
            this.Scale = 1.0f;
        }     
    }
}
