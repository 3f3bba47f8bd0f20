/*
 * Static 2D drawing facade with one shared instance that holds the sprite offset and the large
 * font. The screen size is fixed at 960 by 540, and the viewport starts at the same size until
 * SetViewport changes it. Image loading either builds a Texture from a path or looks one up in the
 * global catalog, and size queries read the underlying texture.
 */
using System;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // 2D 描画の窓口: 描画は SharpKmyGfx に渡す (この環境の SharpKmyGfx は画面を持たない)
    public class Graphics
    {
        public enum BlendTypes
        {
            BLEND_NORMAL,
            BLEND_ALPHA,
            BLEND_ADD,
        }

        /// <summary>
        /// The single shared instance; SetViewport writes its offset.
        /// </summary>
        public static Graphics sInstance = new Graphics();
        /// <summary>
        /// MapScene.UpdateCamera divides these two values for its aspect ratio.
        /// </summary>
        public static int ScreenWidth = 960;
        public static int ScreenHeight = 540;
        /// <summary>
        /// These start equal to the screen size and change only through SetViewport.
        /// </summary>
        public static int ViewportWidth = 960;
        public static int ViewportHeight = 540;

        /// <summary>
        /// Top-left corner of the viewport, set by SetViewport.
        /// </summary>
        public Vector2 mSpriteOffset;
        /// <summary>
        /// Created once with the shared instance.
        /// </summary>
        public SharpKmyGfx.Font mLargeFont = new SharpKmyGfx.Font("large", 32);

        /// <summary>
        /// The origin goes into the shared instance's mSpriteOffset, while width and height go into
        /// the static viewport fields, so each must be read from its own place.
        /// </summary>
        public static void SetViewport(int x, int y, int width, int height)
        {
            sInstance.mSpriteOffset = new Vector2(x, y);
            ViewportWidth = width;
            ViewportHeight = height;
        }

        public static SharpKmyGfx.ParticleInstance LoadParticle(string path, uint maxCount)
        {
            // maxCount is cast to int, unchecked by default, so counts above int.MaxValue become
            // negative.
            return new SharpKmyGfx.ParticleInstance(path, (int)maxCount);
        }

        public static void LoadImage(Texture texture)
        {
        }

        public static void UnloadImage(Texture texture)
        {
        }

        public static Texture LoadImageDiv(string path, int divX, int divY)
        {
            // Builds a Texture that holds only the path, with no catalog lookup.
            return new Texture { path = path };
        }

        public static Texture GetIconImgId(Guid guid)
        {
            // Looks the guid up in the global catalog; anything that is not a Texture, including a
            // null result, gives null.
            return Common.Catalog.sInstance.getItemFromGuid(guid) as Texture;
        }

        public static int GetImageWidth(Texture texture)
        {
            // A null texture measures 0; otherwise the size comes from the loaded texture.
            return texture == null ? 0 : texture.getTexture().getWidth();
        }

        public static int GetImageHeight(Texture texture)
        {
            // Same null rule as GetImageWidth.
            return texture == null ? 0 : texture.getTexture().getHeight();
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, Color color)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, Color color, int blend)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, Color color, BlendTypes blend)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, int blend)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, float angle, Color color, int blend)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, Rectangle clip, Color color)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, Rectangle clip, Color color, int blend)
        {
        }

        public static void DrawImage(Texture texture, Rectangle dest, Rectangle src, Rectangle clip, float angle, Color color, int blend)
        {
        }

        public static void DrawImage(Texture texture, int x, int y, int blend)
        {
        }

        public static void DrawImage(Texture texture, int x, int y, Rectangle src, Color color)
        {
        }

        public static void DrawFillRect(int x, int y, int width, int height, byte r, byte g, byte b, byte a)
        {
        }

        public static void DrawFillRect(int x, int y, int width, int height, byte r, byte g, byte b, byte a, int blend)
        {
        }

        public static void DrawFillRect(int x, int y, int width, int height, byte r, byte g, byte b, byte a, BlendTypes blend)
        {
        }

        public static void DrawFillRect(int x, int y, int width, int height, float angle, byte r, byte g, byte b, byte a, int blend)
        {
        }

        public static void DrawChipImage(Texture texture, int x, int y, int srcX, int srcY, byte r, byte g, byte b, byte a)
        {
        }

        public static void DrawChipImage(DrawingChipImageParameter chipImage, Vector2 pos)
        {
        }

        public static void DrawChipImageWithScale(DrawingChipImageParameter chipImage, Vector2 pos)
        {
        }

        internal static void DrawThumbnail(GameContentCreator.Thumbnail thumbnail, int x, int y, int width, int height, Rectangle clip, Color color)
        {
            // A null thumbnail is skipped; otherwise it is asked for a texture of the requested
            // width and height.
            thumbnail?.GetTexture(width, height);
        }

        public static void DrawChipImageSpecifiedSize(Texture texture, int x, int y, int srcX, int srcY, int width, int height, byte r, byte g, byte b, byte a, int blend)
        {
        }
    }
}
