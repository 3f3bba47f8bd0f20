/*
 * Hands out thumbnail records for a character graphic. CreateThumbnail wraps the requested size
 * and graphic id in a ThumbnailInfo whose texture is made in the constructor, so IsCreated is
 * already true and GetTexture can be called at once. ReleaseThumbnail accepts the record back and
 * does nothing with it.
 */
using System;
using Mellero.Common;
using Mellero.Common.Resource;

namespace Mellero.Engine.common
{
    // キャラクターグラフィックのサムネイル（画像がないので、作られたテクスチャは空のまま）
    internal static class ThumbnailManager
    {
        internal class ThumbnailInfo
        {
            internal int Width { get; private set; }
            internal int Height { get; private set; }
            internal Guid Graphic { get; private set; }
            internal bool IsCreated { get; private set; }
            private Texture texture;

            internal ThumbnailInfo(int width, int height, Guid graphic)
            {
                Width = width;
                Height = height;
                Graphic = graphic;
                texture = new Texture();
                IsCreated = true;
            }

            internal Texture GetTexture()
            {
                return texture;
            }
        }

        internal static ThumbnailInfo CreateThumbnail(int width, int height, Guid graphic, bool isAnimation)
        {
            // The isAnimation flag has no effect on the returned record.
            return new ThumbnailInfo(width, height, graphic);
        }

        internal static void ReleaseThumbnail(ThumbnailInfo info)
        {
        }
    }
}
