/*
 * Draws a minimap made of a world-map image, a red rectangle marking where the current map lies
 * inside that world, and a player marker. If the map has no world-map texture, a thumbnail is
 * built instead by colouring each terrain cell. UpdateWorldMapData caches map sizes and the player
 * position, reloads or rebuilds the textures, and then calls CalculateDrawParameters, which
 * precomputes every placement relative to the element. DrawCallback then only adds the current
 * render position each frame. Outside preview mode, the constructor and UpdateCallback poll
 * gameMain.mapScene and rebuild when the map object or the hero's integer X/Z cell changes; in
 * preview mode, the first map in the catalog's filtered list is shown once with the player at its
 * centre.
 */
using Microsoft.Xna.Framework;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using SystemDrawing = System.Drawing;
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    internal class MapRenderer : AbstractRenderObject
    {
        /// <summary>
        /// Width in pixels of each edge of the red map-bounds rectangle; the rectangle is also
        /// padded outward by this amount so its lines sit outside the map area rather than over it.
        /// </summary>
        private const int RECT_THICKNESS = 2;

        /// <summary>
        /// Side in pixels of the black square drawn when no player icon sprite is available; half
        /// of it is also subtracted when placing the marker so the square is centred on the
        /// player's cell.
        /// </summary>
        private const int PLAYER_SIZE = 8;

        private GameMain gameMain;
        private Catalog catalog;

        /// <summary>
        /// When true, the map is chosen once at construction and UpdateCallback does no polling.
        /// </summary>
        private bool isPreview;
        /// <summary>
        /// Last map object the cached data was built for; compared by reference to detect a map
        /// change.
        /// </summary>
        private Map currentMap;
        /// <summary>
        /// Last integer X/Z cell of the hero, with Z stored in Y; a rebuild happens only when this
        /// cell changes, not on movement inside a cell.
        /// </summary>
        private Vector2 currentPlayerPos;

        Vector2 offset;
        Color color;

        /// <summary>
        /// Size of the whole world in map cells and the cell where the current map starts inside
        /// it; without a world-map texture these fall back to the map's own size and a start of
        /// zero.
        /// </summary>
        int gameWorldWidth;
        int gameWorldHeight;
        int gameWorldMapStartX;
        int gameWorldMapStartY;
        int mapWidth;
        int mapHeight;
        /// <summary>
        /// Player position in map cells, taken from the 3D position's X and Z.
        /// </summary>
        float playerPositionX;
        float playerPositionY;

        /// <summary>
        /// Image actually drawn: either the catalog's world-map texture or a wrapper around the
        /// generated thumbnail texture.
        /// </summary>
        Mellero.Common.Resource.Texture mapImage;
        /// <summary>
        /// Non-null only when the thumbnail was generated from terrain; it is released separately
        /// from mapImage.
        /// </summary>
        SharpKmyGfx.Texture mapThumbnailTexture;
        /// <summary>
        /// Top-left of the fitted map image and its drawn size, both relative to the element and
        /// recomputed only in CalculateDrawParameters.
        /// </summary>
        Vector2 mapImagePosition;
        Vector2 mapImageSizeWithScale;

        Mellero.Common.Resource.Texture playerIcon;
        /// <summary>
        /// Player marker and rectangle top-left, relative to the element; DrawCallback adds the
        /// render position to both.
        /// </summary>
        Vector2 playerPosition;
        Vector2 rectStartPosition;

        /// <summary>
        /// Extra icon offset, which is zero in this class; the icon size is the icon image's native
        /// pixel size.
        /// </summary>
        Vector2 playerIconPosition;
        Vector2 playerIconSize;

        internal MapRenderer(GameMain gameMain, Catalog catalog, AbstractRenderObject parent, RenderProperty renderProperty, MenuSettings.MenuItem.Origin origin, bool isPreview)
            : base(System.Guid.Empty, parent, renderProperty)
        {
            this.gameMain = gameMain;
            this.catalog = catalog;
            this.isPreview = isPreview;

            this.currentMap = null;
            this.currentPlayerPos = Vector2.Zero;

            offset = renderProperty.Offset;
            color = renderProperty.Color;

            playerIconPosition = Vector2.Zero;
            playerIconSize = Vector2.Zero;

            if (isPreview)
            {
                // Preview uses the first map from the catalog's filtered list and places the
                // player at its centre; integer division means a 31x20 map gives position (15, 0,
                // 10).
                List<RomItem> mapList = catalog.getFilteredItemList(typeof(Map), true);
                if (mapList.Count > 0)
                {
                    Map rom = catalog.getItemFromGuid(mapList[0].guId) as Map;
                    UpdateWorldMapData(rom, new Vector3(rom.Width / 2, 0, rom.Height / 2));
                }
            }
            else
            {
                // Without a map scene nothing is loaded here; UpdateCallback repeats this same
                // check each frame and builds the data once a scene exists.
                if (gameMain.mapScene == null)
                {
                    return;
                }

                Map rom = gameMain.mapScene.map;
                MapCharacter player = gameMain.mapScene.hero;

                // A different map object always triggers a full rebuild, including new textures.
                if (rom != null && currentMap != rom)
                {
                    currentMap = rom;
                    UpdateWorldMapData(rom, player.pos);
                }
                // Truncating to whole cells means a rebuild happens only when the hero crosses a
                // cell boundary.
                int x = (int)player.pos.X;
                int z = (int)player.pos.Z;

                if (rom != null)
                {
                    if (x != (int)currentPlayerPos.X || z != (int)currentPlayerPos.Y)
                    {
                        currentPlayerPos = new Vector2(x, z);
                        UpdateWorldMapData(rom, player.pos);
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame version of the constructor's polling: rebuilds on a map change or a new hero
        /// cell, and does nothing in preview mode.
        /// </summary>
        protected override void UpdateCallback()
        {
            if (!isPreview)
            {
                if (gameMain.mapScene == null)
                {
                    return;
                }

                Map rom = gameMain.mapScene.map;
                MapCharacter player = gameMain.mapScene.hero;

                if (rom != null && currentMap != rom)
                {
                    currentMap = rom;
                    UpdateWorldMapData(rom, player.pos);
                }
                int x = (int)player.pos.X;
                int z = (int)player.pos.Z;

                if (rom != null)
                {
                    if (x != (int)currentPlayerPos.X || z != (int)currentPlayerPos.Y)
                    {
                        currentPlayerPos = new Vector2(x, z);
                        UpdateWorldMapData(rom, player.pos);
                    }
                }
            }
        }

        /// <summary>
        /// Uses only the values cached by CalculateDrawParameters, shifted by the render position
        /// plus the render property's offset.
        /// </summary>
        protected override void DrawCallback()
        {
            Vector2 position = GetRenderPosition();
            position += offset;

            Vector2 scale = GetRenderScale();
            float alpha = GetRenderAlpha();
            Color drawColor = color * alpha;

            Rectangle clipRect = GetClipRectAngle();

            Vector2 imageSize = new Vector2(Graphics.GetImageWidth(mapImage), Graphics.GetImageHeight(mapImage));
            // The source rectangle is always the whole image, stretched into the precomputed
            // fitted size.
            Graphics.DrawImage(mapImage, new Microsoft.Xna.Framework.Rectangle((int)(mapImagePosition.X + position.X), (int)(mapImagePosition.Y + position.Y), (int)mapImageSizeWithScale.X, (int)mapImageSizeWithScale.Y), new Microsoft.Xna.Framework.Rectangle(0, 0, (int)imageSize.X, (int)imageSize.Y));

            // Draw rect.
            Vector2 scaleSize = new Vector2(mapImageSizeWithScale.X, mapImageSizeWithScale.Y);
            // Pixels per world cell; for example, an image drawn 200 px wide over a 100-cell world
            // gives 2 px per cell, so a 30-cell map gives a rectangle 30*2+2 = 62 px wide.
            scaleSize.X = scaleSize.X / gameWorldWidth;
            scaleSize.Y = scaleSize.Y / gameWorldHeight;

            Vector2 drawRectSize = new Vector2(scaleSize.X, scaleSize.Y);
            drawRectSize.X *= mapWidth;
            drawRectSize.Y *= mapHeight;

            drawRectSize.X += RECT_THICKNESS;
            drawRectSize.Y += RECT_THICKNESS;

            Vector2 drawRectPosition = rectStartPosition + position;

            // Left
            Graphics.DrawFillRect((int)drawRectPosition.X, (int)drawRectPosition.Y, RECT_THICKNESS, (int)drawRectSize.Y, 255, 0, 0, 255);

            // Top
            Graphics.DrawFillRect((int)drawRectPosition.X, (int)drawRectPosition.Y, (int)drawRectSize.X, RECT_THICKNESS, 255, 0, 0, 255);

            // Right
            Graphics.DrawFillRect((int)(drawRectPosition.X + drawRectSize.X - 1), (int)drawRectPosition.Y, RECT_THICKNESS, (int)drawRectSize.Y + 1, 255, 0, 0, 255);

            // Bottom
            Graphics.DrawFillRect((int)drawRectPosition.X, (int)(drawRectPosition.Y + drawRectSize.Y - 1), (int)drawRectSize.X + RECT_THICKNESS, RECT_THICKNESS, 255, 0, 0, 255);

            // playerPosition was already shifted back by half of PLAYER_SIZE so the fallback
            // square is centred on the cell.
            Vector2 drawPlayerPosition = position + playerPosition;

            if (playerIcon != null)
            {
                Vector2 iconImageSize = new Vector2(Graphics.GetImageWidth(playerIcon), Graphics.GetImageHeight(playerIcon));
                // The icon is anchored at its bottom-centre: it is moved left by half its width
                // and up by its full height from the marker point.
                Graphics.DrawImage(playerIcon, new Microsoft.Xna.Framework.Rectangle((int)(drawPlayerPosition.X - playerIconSize.X * 0.5f + playerIconPosition.X), (int)(drawPlayerPosition.Y - playerIconSize.Y + playerIconPosition.Y), (int)playerIconSize.X, (int)playerIconSize.Y), new Microsoft.Xna.Framework.Rectangle(0, 0, (int)iconImageSize.X, (int)iconImageSize.Y), clipRect, drawColor);
            }
            else
            {
                Graphics.DrawFillRect((int)drawPlayerPosition.X, (int)drawPlayerPosition.Y, PLAYER_SIZE, PLAYER_SIZE, 0, 0, 0, 255);
            }
        }

        /// <summary>
        /// Frees every texture this renderer loaded or created before the base release; each field
        /// is nulled so a second call does nothing.
        /// </summary>
        internal override void Release()
        {
            if (mapImage != null)
            {
                Graphics.UnloadImage(mapImage);
                mapImage = null;
            }

            if (mapThumbnailTexture != null)
            {
                mapThumbnailTexture.Release();
                mapThumbnailTexture = null;
            }

            if (playerIcon != null)
            {
                Graphics.UnloadImage(playerIcon);
                playerIcon = null;
            }

            base.Release();
        }

        /// <summary>
        /// Copies the map's world-layout values, replaces any previously loaded map image, loads or
        /// builds the new one, loads the player icon if needed, and finally recomputes all draw
        /// placements.
        /// </summary>
        private void UpdateWorldMapData(Map map, Vector3 playerPos)
        {
            gameWorldWidth = map.GameWorldWidth;
            gameWorldHeight = map.GameWorldHeight;
            gameWorldMapStartX = map.GameWorldMapStartX;
            gameWorldMapStartY = map.GameWorldMapStartY;
            mapWidth = map.Width;
            mapHeight = map.Height;

            playerPositionX = playerPos.X;
            playerPositionY = playerPos.Z;

            // The old image and thumbnail are freed before loading, so a map change does not keep
            // the previous map's textures.
            if (mapImage != null)
            {
                Graphics.UnloadImage(mapImage);
                mapImage = null;
            }

            if (mapThumbnailTexture != null)
            {
                mapThumbnailTexture.Release();
                mapThumbnailTexture = null;
            }

            mapImage = catalog.getItemFromGuid<Mellero.Common.Resource.Texture>(map.GameWorldMap);
            if (mapImage != null)
            {
                Graphics.LoadImage(mapImage);
            }
            else
            {
                // Without a world-map image the map itself is treated as the whole world, so the
                // bounds rectangle frames the entire thumbnail.
                gameWorldWidth = map.Width;
                gameWorldHeight = map.Height;
                gameWorldMapStartX = 0;
                gameWorldMapStartY = 0;

                int mapThumbnailWidth = map.Width;
                int mapThumbnailHeight = map.Height;

                System.Drawing.Bitmap mapBitmap = getMapThumbnail(map, mapThumbnailWidth, mapThumbnailHeight);
                mapThumbnailTexture = new SharpKmyGfx.Texture();
                mapThumbnailTexture.create(mapBitmap.Width, mapBitmap.Height, false, 0);
                uint[] array = new uint[mapBitmap.Width * mapBitmap.Height];
                // Index of the last row, which equals height - 1; for a 4x3 bitmap it is (12-1)/4
                // = 2. Rows are read from the bottom up, so the array's first row is the bitmap's
                // last row.
                int maxY = (mapBitmap.Width * mapBitmap.Height - 1) / mapBitmap.Width;
                for (int i = 0; i < mapBitmap.Width * mapBitmap.Height; i++)
                {
                    int x = i % mapBitmap.Width;
                    int y = maxY - i / mapBitmap.Width;

                    // Packs each pixel with R in the lowest byte, then G, then B, and 255 in the
                    // top byte, so every pixel is stored fully opaque.
                    array[i] = 0;

                    uint value = mapBitmap.GetPixel(x, y).R;
                    array[i] += value;

                    value = mapBitmap.GetPixel(x, y).G;
                    value <<= 8;
                    array[i] += value;

                    value = mapBitmap.GetPixel(x, y).B;
                    value <<= 16;
                    array[i] += value;

                    value = (uint)255;
                    value <<= 24;
                    array[i] += value;
                }

    	        mapThumbnailTexture.storeSubPixel2D(0, 0, mapBitmap.Width, mapBitmap.Height, array, SharpKmyGfx.TEXTUREFFORMAT.DEFAULT, 0, 0, mapBitmap.Width, 0);
                mapThumbnailTexture.getHeight();
                mapThumbnailTexture.getHeight();

                // Wraps the generated texture so the same Graphics calls used for a world-map
                // image can draw it.
                mapImage = new Mellero.Common.Resource.Texture();
                mapImage.attachTexture(mapThumbnailTexture);
            }

            // The player icon comes from the game settings' icon sprite, is loaded only once, and
            // is kept across map changes; if it is missing, DrawCallback falls back to the black
            // square.
            if (playerIcon == null)
            {
                System.Guid playerIconId = catalog.getGameSettings().GraphicMapPlayerIconSprite;
                playerIcon = catalog.getItemFromGuid(playerIconId) as Mellero.Common.Resource.Texture;

                if (playerIcon != null)
                {
                    Graphics.LoadImage(playerIcon);
                    playerIconSize = new Vector2(Graphics.GetImageWidth(playerIcon), Graphics.GetImageHeight(playerIcon));
                }

                playerIconPosition = Vector2.Zero;
            }

            CalculateDrawParameters();
        }

        /// <summary>
        /// Fits the map image inside the element's scaled size while keeping its aspect ratio,
        /// centres it, and derives per-cell pixel sizes for the player marker and the bounds
        /// rectangle.
        /// </summary>
        private void CalculateDrawParameters()
        {
            Vector2 scaledSize = GetScaledSize();
            Vector2 sourceImageSize = new Vector2(Graphics.GetImageWidth(mapImage), Graphics.GetImageHeight(mapImage));

            Vector2 imageScale = new Vector2(scaledSize.X, scaledSize.Y);

            // A zero element size is treated as 1 before dividing by the source size.
            imageScale.X = (imageScale.X == 0) ? 1.0f : imageScale.X;
            imageScale.Y = (imageScale.Y == 0) ? 1.0f : imageScale.Y;

            imageScale.X = imageScale.X / sourceImageSize.X;
            imageScale.Y = imageScale.Y / sourceImageSize.Y;

            mapImageSizeWithScale = Vector2.Zero;
            // Tries the width-based scale first and falls back to the height-based one if that
            // overflows. For example, a 200x100 element and a 400x400 image give scales 0.5 and
            // 0.25; 0.5 yields 200x200, which is too tall, so 0.25 yields 100x100, centred at (50,
            // 0).
            mapImageSizeWithScale = sourceImageSize * imageScale.X;
            if (mapImageSizeWithScale.X > scaledSize.X || mapImageSizeWithScale.Y > scaledSize.Y)
            {
                mapImageSizeWithScale = sourceImageSize * imageScale.Y;
            }

            mapImagePosition = new Vector2(scaledSize.X, scaledSize.Y);
            mapImagePosition *= 0.5f;
            mapImagePosition -= mapImageSizeWithScale * 0.5f;

            Vector2 scaleSize = new Vector2(mapImageSizeWithScale.X, mapImageSizeWithScale.Y);
            scaleSize.X = scaleSize.X / gameWorldWidth;
            scaleSize.Y = scaleSize.Y / gameWorldHeight;

            // Starts at the centre of cell (0,0) of the world, then moves by whole cells to the
            // player's cell within the world.
            playerPosition = new Vector2(mapImagePosition.X, mapImagePosition.Y);
            playerPosition += scaleSize * 0.5f;
            playerPosition.X -= PLAYER_SIZE * 0.5f;
            playerPosition.Y -= PLAYER_SIZE * 0.5f;

            playerPosition.X += scaleSize.X * (gameWorldMapStartX + (int)playerPositionX);
            playerPosition.Y += scaleSize.Y * (gameWorldMapStartY + (int)playerPositionY);

            Vector2 drawRectSize = new Vector2(scaleSize.X, scaleSize.Y);
            drawRectSize.X *= mapWidth;
            drawRectSize.Y *= mapHeight;

            drawRectSize.X += RECT_THICKNESS;
            drawRectSize.Y += RECT_THICKNESS;

            // The rectangle begins at the map's first world cell, pulled back by the line
            // thickness so the border lies just outside the map's cells.
            rectStartPosition = new Vector2(mapImagePosition.X, mapImagePosition.Y);
            rectStartPosition.X += scaleSize.X * gameWorldMapStartX;
            rectStartPosition.Y += scaleSize.Y * gameWorldMapStartY;
            rectStartPosition.X -= RECT_THICKNESS;
            rectStartPosition.Y -= RECT_THICKNESS;
        }

        private System.Drawing.Bitmap getMapThumbnail(Map rom, int width, int height)
        {
            return createMapThumbnail(rom, width, height);
        }

        /// <summary>
        /// Builds chip-set data from the map to obtain terrain colours, paints the whole map onto a
        /// new bitmap, then resets the chip set and releases the three textures that the build
        /// returned.
        /// </summary>
        private System.Drawing.Bitmap createMapThumbnail(Map rom, int inWidth, int inHeight)
        {
            System.Drawing.Bitmap map = new System.Drawing.Bitmap(inWidth, inHeight);

            ChipSetInfo chips = new ChipSetInfo();
            SharpKmyGfx.Texture manualTexture;
            SharpKmyGfx.Texture noUseTexture;
            SharpKmyGfx.Texture noUseTexture2;
            chips.build(rom, out manualTexture, out noUseTexture, out noUseTexture2, false);

            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(map);

            drawMapThumbnail(chips, inWidth, inHeight, graphics, rom, 0, 0, rom.Width, rom.Height);

            chips.Reset();
            manualTexture.Release();
            noUseTexture.Release();
            noUseTexture2.Release();

            return map;
        }

        /// <summary>
        /// Fills one rectangle per cell in the given range, each scaleX by scaleY pixels; with an
        /// area equal to the map size, as it is called here, each cell is one pixel.
        /// </summary>
        private void drawMapThumbnail(ChipSetInfo chips, int areaWidth, int areaHeight, SystemDrawing.Graphics g, Map currentRom, int startX, int startY, int width, int height)
        {
            float areaW = areaWidth;
            float areaH = areaHeight;
            float mapW = currentRom.Width;
            float mapH = currentRom.Height;
            float scaleX = areaW / mapW;
            float scaleY = areaH / mapH;

            for (int i = startX; i < startX + width; i++)
            {
                for (int j = startY; j < startY + height; j++)
                {
                    int terrainChip = (int)currentRom.getTerrainAttrib(i, j);
                    Dictionary<int, System.Guid> chipList = currentRom.getChipList();
                    // Cells whose terrain index has no chip entry are left unpainted, so after
                    // packing they appear black.
                    if (chipList.ContainsKey(terrainChip) == true)
                    {
                        Microsoft.Xna.Framework.Color c = chips.getTerrainReplesentativeColor(chipList[terrainChip]);
                        int heightRGB = currentRom.getTerrainHeight(i, j);
                        // Height shading: height 4 is neutral and each step adds or removes 10, so
                        // height 6 adds 20 and height 2 subtracts 20. The results are clamped to
                        // 0..255, so R 250 at height 6 becomes 255.
                        heightRGB = (heightRGB - 4) * 10;
                        int rr = System.Math.Max(c.R + heightRGB, 0);
                        int gg = System.Math.Max(c.G + heightRGB, 0);
                        int bb = System.Math.Max(c.B + heightRGB, 0);
                        if (rr > 255)
                        {
                            rr = 255;
                        }
                        if (gg > 255)
                        {
                            gg = 255;
                        }
                        if (bb > 255)
                        {
                            bb = 255;
                        }
                        SystemDrawing.Color ncolor = SystemDrawing.Color.FromArgb(rr, gg, bb);
                        g.FillRectangle(new System.Drawing.SolidBrush(ncolor), i * scaleX, j * scaleY, scaleX, scaleY);
                    }
                }
            }
        }
    }
}
