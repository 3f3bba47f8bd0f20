/*
 * Shows where the player stands on a world map: the world image scaled to fit the window, a red
 * frame around the region the current map covers, and a player icon or a small black square.
 * SetWorldMapData must be called before the window draws. It loads the world image, or builds a
 * thumbnail from the map's terrain when none is set, then CalculateDrawParameters caches the
 * scaled image rectangle, marker position and frame corner that DrawMap reuses every frame. Show
 * sets Result to -1, cancel or touch-close sets it to -2, and Release frees the images.
 */
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Rom;
using Mellero.Common.Resource;
using System;
using System.Drawing;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Mellero.Engine
{
    class MapWindow : CommonWindow
    {
        /// <summary>
        /// Side of the fallback player square in pixels; it is also used to centre that square on
        /// its tile.
        /// </summary>
        private const int PLAYER_SIZE = 4;
        /// <summary>
        /// Width of each red frame bar in pixels.
        /// </summary>
        private const int RECT_THICKNESS = 2;
        private Texture mapImage;
        private Texture playerIcon;
        /// <summary>
        /// Set only when a thumbnail is generated; mapImage then wraps this texture, so both are
        /// released together.
        /// </summary>
        private SharpKmyGfx.Texture mapThumbnailTexture;

        /// <summary>
        /// World size in tiles, and the tile where the current map's top-left sits inside that
        /// world. When no world image exists, these become the map's own size and 0, 0.
        /// </summary>
        private int gameWorldWidth;
        private int gameWorldHeight;
        private int gameWorldMapStartX;
        private int gameWorldMapStartY;
        private int mapWidth;
        private int mapHeight;

        private float playerPositionX;
        private float playerPositionY;

        private Vector2 mapImagePosition;
        private Vector2 mapImageSizeWithScale;
        private Vector2 playerPosition;
        private Vector2 rectStartPosition;
        private Vector2 playerIconPosition;
        private Vector2 playerIconSize;

        /// <summary>
        /// -1 once shown and waiting, -2 after cancel; the constructor starts it at 0.
        /// </summary>
        internal int Result { get; set; }

        /// <summary>
        /// Always reads 0 and discards assignments.
        /// </summary>
        internal int Selected { get { return 0; } set { } }

        internal MapWindow()
        {
            this.Result = 0;
            this.mapImage = null;
        }

        public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            base.Initialize(pset, x, y, maxWidth, maxHeight);
        }

        public void Release()
        {
            if (this.mapImage != null)
            {
                Graphics.UnloadImage(this.mapImage);
                this.mapImage = null;
            }

            if(this.mapThumbnailTexture != null)
            {
                this.mapThumbnailTexture.Release();
                this.mapThumbnailTexture = null;
            }
        }

        internal override void UpdateCallback()
        {
            ProcDecideAndCancel();

            UpdateTouch();
        }


        internal override void DrawCallback()
        {
            DrawMap();
        }

        internal override void Show()
        {
            base.Show();
            this.Result = -1;
            if (p.owner.Parent != null && p.owner.Parent.owner.data.system.cursorPosition == SystemData.CursorPosition.SAVE_WINDOW)
                this.Selected = 0;
        }

        /// <summary>
        /// The hero's X and Z world coordinates serve as the map's horizontal and vertical tile
        /// positions.
        /// </summary>
        internal void SetWorldMapData(Catalog catalog, MapScene mapScene)
        {
            this.SetWorldMapData(catalog, mapScene.map, mapScene.hero.pos.X, mapScene.hero.pos.Z);
        }

        internal void SetWorldMapData(Catalog catalog, Map map, float posX, float posY)
        {
            this.gameWorldWidth = map.GameWorldWidth;
            this.gameWorldHeight = map.GameWorldHeight;
            this.gameWorldMapStartX = map.GameWorldMapStartX;
            this.gameWorldMapStartY = map.GameWorldMapStartY;
            this.mapWidth = map.Width;
            this.mapHeight = map.Height;
            this.playerPositionX = posX;
            this.playerPositionY = posY;

            // Release any image or thumbnail from an earlier call before replacing it.
            if (this.mapImage != null)
            {
                Graphics.UnloadImage(this.mapImage);
                this.mapImage = null;
            }

            if(this.mapThumbnailTexture != null)
            {
                this.mapThumbnailTexture.Release();
                this.mapThumbnailTexture = null;
            }


            this.mapImage = catalog.getItemFromGuid<Texture>(map.GameWorldMap);


            if (this.mapImage != null)
            {
                Graphics.LoadImage(this.mapImage);
            }
            else
            {
                // No world image: treat the current map as the whole world, with one bitmap pixel
                // per tile, so the frame later surrounds the entire image.
                this.gameWorldWidth = map.Width;
                this.gameWorldHeight = map.Height;
                this.gameWorldMapStartX = 0;
                this.gameWorldMapStartY = 0;

                int mapImageW = map.Width;//mapImageW 画像の横幅,マップの横の大きさ（チップの数）
                int mapImageH = map.Height;

                System.Drawing.Bitmap bitmap = this.getMapThumbnail(map, mapImageW, mapImageH);

                this.mapThumbnailTexture = new SharpKmyGfx.Texture();
                this.mapThumbnailTexture.create(bitmap.Width, bitmap.Height, false, 0);

                var pixels = new uint[bitmap.Width * bitmap.Height];
                // This equals bitmap.Height - 1; for a 4 by 3 bitmap, (12 - 1) / 4 = 2.
                int maxHeight = (bitmap.Width * bitmap.Height - 1) / bitmap.Width;
                for (int i = 0; i < bitmap.Width * bitmap.Height; ++i)
                {
                    // Walks the output row by row from the bottom of the bitmap: with height 3,
                    // output index 0 reads bitmap row 2, and index 11 (x 3) reads row 0.
                    int x = i % bitmap.Width;

                    // Startup.apiMIは下から上に向かって格納している。ビットマップで言うとY座標をひっくり返さないといけない。
                    int y = maxHeight - i / bitmap.Width;

                    // Packs red into the low byte, green into bits 8 to 15, blue into bits 16 to
                    // 23 and a fixed alpha of 255 into the top byte, matching the A8B8G8R8 format
                    // named in the upload. For example, R 0x10, G 0x20 and B 0x30 give 0xFF302010.
                    pixels[i] = 0;
                    var pixel = bitmap.GetPixel(x, y);
                    uint pixelR = pixel.R;
                    pixels[i] += pixelR;
                    uint pixelG = pixel.G;
                    pixelG = pixelG << 8;
                    pixels[i] += pixelG;
                    uint pixelB = pixel.B;
                    pixelB = pixelB << 16;
                    pixels[i] += pixelB;
                    uint pixelAlpha = 0xff;
                    pixelAlpha = pixelAlpha << 24;
                    pixels[i] += pixelAlpha;
                }

                mapThumbnailTexture.storeSubPixel2D(0, 0, bitmap.Width, bitmap.Height, pixels, SharpKmyGfx.TEXTUREFFORMAT.A8B8G8R8, 0, 0, bitmap.Width);

                this.mapImage = new Texture();
                this.mapImage.attachTexture(this.mapThumbnailTexture);
            }

            // The player icon is resolved only on the first call. Its image, offset and size come
            // from the first sub-item of the first map-window menu item; if that entry is missing,
            // the fallback square is drawn.
            if (this.playerIcon == null)
            {
                MenuSettings gameSettings = catalog.getGameSettings().mapWindowSettings;
                if (gameSettings.items.Count > 0 && gameSettings.items[0].subItems.Count > 0)
                {
                    MenuSettings.MenuItem iconSetting = gameSettings.items[0].subItems[0];
                    Guid iconId = iconSetting.image;
                    this.playerIcon = catalog.getItemFromGuid<Texture>(iconId);
                    this.playerIconPosition = iconSetting.pos;
                    this.playerIconSize = iconSetting.size;
                    if (this.playerIcon != null)
                    {
                        Graphics.LoadImage(this.playerIcon);
                    }

                }

            }





            // Layout depends on both the image size and the tile counts set above, so it is
            // recomputed on every call.
            CalculateDrawParameters();
        }

        /// <summary>
        /// Cancel is the only key handled; it plays the cancel sound and sets Result to -2.
        /// </summary>
        private void ProcDecideAndCancel()
        {
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) == true)
            {
                this.Result = -2;
                Audio.PlaySound(p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
            }
        }
        /// <summary>
        /// A touch on the owner's close control has the same effect as the cancel key.
        /// </summary>
        private void UpdateTouch()
        {
            bool isCancel = p.owner.IsTouchedClose();
            if (isCancel)
            {
                this.Result = -2;
                Audio.PlaySound(p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
            }
        }
        /// <summary>
        /// Skips drawing unless the window is fully shown. The frame size is recomputed from the
        /// cached scale: tiles per map times pixels per tile, plus the bar thickness.
        /// </summary>
        private void DrawMap()
        {
            if (this.windowState != WindowState.SHOW_WINDOW) return;
            
            Vector2 mapImageSize = new Vector2(Graphics.GetImageWidth(this.mapImage), Graphics.GetImageHeight(this.mapImage));
            Graphics.DrawImage(this.mapImage,
                new Rectangle((int)this.mapImagePosition.X, (int)this.mapImagePosition.Y, (int)this.mapImageSizeWithScale.X, (int)this.mapImageSizeWithScale.Y),
                new Rectangle(0, 0, (int)mapImageSize.X, (int)mapImageSize.Y)
                );

            Vector2 stepSize = new Vector2(this.mapImageSizeWithScale.X, this.mapImageSizeWithScale.Y);
            stepSize.X /= this.gameWorldWidth;
            stepSize.Y /= this.gameWorldHeight;
            var recantSize = new Vector2(stepSize.X, stepSize.Y);
            recantSize.X *= mapWidth;
            recantSize.Y *= mapHeight;
            recantSize.X = recantSize.X + RECT_THICKNESS;
            recantSize.Y = recantSize.Y + RECT_THICKNESS;

            // Four bars form the frame: left, top, right and bottom. The right and bottom bars
            // start one pixel inside the far edge and are lengthened so they meet at the
            // bottom-right corner.
            Graphics.DrawFillRect((int)rectStartPosition.X, (int)rectStartPosition.Y, RECT_THICKNESS, (int)recantSize.Y, 255, 0, 0, 255);
            Graphics.DrawFillRect((int)rectStartPosition.X, (int)rectStartPosition.Y, (int)recantSize.X, RECT_THICKNESS, 255, 0, 0, 255);
            Graphics.DrawFillRect((int)(rectStartPosition.X + recantSize.X - 1), (int)rectStartPosition.Y, RECT_THICKNESS, (int)(recantSize.Y + 1), 255, 0, 0, 255);
            Graphics.DrawFillRect((int)rectStartPosition.X, (int)(rectStartPosition.Y + recantSize.Y - 1), (int)(recantSize.X + RECT_THICKNESS), RECT_THICKNESS, 255, 0, 0, 255);

          



            // The icon is centred horizontally on the marker point with its bottom edge on it,
            // then shifted by the configured offset.
            if (this.playerIcon != null)
            {
                Vector2 iconSize = new Vector2(Graphics.GetImageWidth(this.playerIcon), Graphics.GetImageHeight(this.playerIcon));
                Graphics.DrawImage(this.playerIcon,
                    new Rectangle((int)(this.playerPosition.X - this.playerIconSize.X * 0.5f + this.playerIconPosition.X), (int)(this.playerPosition.Y - this.playerIconSize.Y + this.playerIconPosition.Y), (int)this.playerIconSize.X, (int)this.playerIconSize.Y),
                    new Rectangle(0, 0, (int)iconSize.X, (int)iconSize.Y));
            }
            else
            {
                Graphics.DrawFillRect((int)this.playerPosition.X, (int)this.playerPosition.Y, PLAYER_SIZE, PLAYER_SIZE, 0, 0, 0, 255);
            }
        }

        /// <summary>
        /// Fits the image inside the inner area while keeping its aspect ratio, centres it, and
        /// derives pixels per tile for the marker and frame. Example: an inner area of 400 by 300
        /// with a 100 by 200 image gives ratios 4 and 1.5. Scaling by 4 yields 400 by 800, which is
        /// too tall, so 1.5 is used for 150 by 300, placed at (125, 0).
        /// </summary>
        private void CalculateDrawParameters()
        {
            Vector2 mapImageSize = new Vector2(Graphics.GetImageWidth(this.mapImage), Graphics.GetImageHeight(this.mapImage));
            Vector2 mapAreaSize = new Vector2(this.innerWidth, this.innerHeight);

            // A zero inner dimension is treated as 1 pixel, so the ratio below is never zero.
            mapAreaSize.X = mapAreaSize.X == 0 ? 1 : mapAreaSize.X;
            mapAreaSize.Y = mapAreaSize.Y == 0 ? 1 : mapAreaSize.Y;

            mapAreaSize.X /= mapImageSize.X;
            mapAreaSize.Y /= mapImageSize.Y;

            this.mapImageSizeWithScale = Vector2.Zero;
            this.mapImageSizeWithScale = mapImageSize * mapAreaSize.X;
            // Width-based scaling is tried first; if either side overflows, the height ratio is
            // used instead.
            if (this.mapImageSizeWithScale.X > this.innerWidth || this.mapImageSizeWithScale.Y > this.innerHeight)
            {
                this.mapImageSizeWithScale = mapImageSize * mapAreaSize.Y;
            }


            this.mapImagePosition = new Vector2(this.innerWidth, this.innerHeight);
            this.mapImagePosition *= 0.5f;
            this.mapImagePosition -= this.mapImageSizeWithScale * 0.5f;


            Vector2 stepSize = new Vector2(this.mapImageSizeWithScale.X, this.mapImageSizeWithScale.Y);
            stepSize.X /= this.gameWorldWidth;
            stepSize.Y /= this.gameWorldHeight;


            // Marker point: the centre of the player's tile, less half the square size. With 2
            // pixels per tile, start X 10 and player X 3.7, X = image left + 1 - 2 + 2 × 13 =
            // image left + 25.
            this.playerPosition = new Vector2(this.mapImagePosition.X, this.mapImagePosition.Y);
            this.playerPosition += stepSize * 0.5f;
            this.playerPosition.X -= PLAYER_SIZE * 0.5f;
            this.playerPosition.Y -= PLAYER_SIZE * 0.5f;
            this.playerPosition.X += stepSize.X * (this.gameWorldMapStartX + (int)this.playerPositionX);
            this.playerPosition.Y += stepSize.Y * (this.gameWorldMapStartY + (int)this.playerPositionY);


            var recantSize = new Vector2(stepSize.X, stepSize.Y);
            recantSize.X *= mapWidth;
            recantSize.Y *= mapHeight;
            recantSize.X = recantSize.X + RECT_THICKNESS;
            recantSize.Y = recantSize.Y + RECT_THICKNESS;

            // Frame corner: the top-left of the current map's region, moved out by the bar
            // thickness so the bars sit outside the region.
            this.rectStartPosition = new Vector2(this.mapImagePosition.X, this.mapImagePosition.Y);
            rectStartPosition.X += stepSize.X * (gameWorldMapStartX);
            rectStartPosition.Y += stepSize.Y * (gameWorldMapStartY);
            rectStartPosition.X -= RECT_THICKNESS;
            rectStartPosition.Y -= RECT_THICKNESS;
        }
        private Bitmap getMapThumbnail(Map rom, int width, int height)
        {
            return createMapThumbnail(rom, width, height);
        }
        /// <summary>
        /// Builds the chip set for the map to get terrain colours and paints the thumbnail. It then
        /// resets the chip info and releases the three textures that the build produced.
        /// </summary>
        private Bitmap createMapThumbnail(Map rom, int inWidth, int inHeight)
        {
            var ret = new Bitmap(inWidth, inHeight);

            var chipInfo = new ChipSetInfo();
            SharpKmyGfx.Texture background, shadow, foreground;
            chipInfo.build(rom, out background, out shadow, out foreground);

            var g = System.Drawing.Graphics.FromImage(ret);
            this.drawMapThumbnail(chipInfo, inWidth, inHeight, g, rom, 0, 0, rom.Width, rom.Height);
            chipInfo.Reset();
            background.Release();
            shadow.Release();
            foreground.Release();
            return ret;
        }
        /// <summary>
        /// Fills one rectangle per tile with the representative colour of its top terrain chip.
        /// Each rectangle is areaWidth / map width pixels wide, so passing the map's own size gives
        /// one pixel per tile.
        /// </summary>
        private void drawMapThumbnail(ChipSetInfo chips, int areaWidth, int areaHeight, System.Drawing.Graphics g, Map currentRom, int startX, int startY, int width, int height)
        {
            float areaW = areaWidth;
            float areaH = areaHeight;
            float mapW = currentRom.Width;
            float mapH = currentRom.Height;
            float drawW = areaW / mapW;
            float drawH = areaH / mapH;
            for (int i = startX; i < startX + width; ++i)
            {
                for (int j = startY; j < startY + height; ++j)
                {
                    int index = currentRom.getTerrainAttrib(i, j, Map.AttribDir.TOP);
                    var list = currentRom.getChipList();
                    // Tiles whose attribute is not in the chip list are left unpainted.
                    if (list.ContainsKey(index) == false) continue;
                    var color = chips.getTerrainReplesentativeColor(list[index]);
                    // Height 4 keeps the colour; each level above or below adds or subtracts 10
                    // per channel, clamped to 0 to 255. Height 6 adds 20 and height 0 subtracts
                    // 40.
                    int offSet = (currentRom.getTerrainHeight(i, j) - 4) * 10;
                    int red = Math.Max(color.R + offSet, 0);
                    int green = Math.Max(color.G + offSet, 0);
                    int blue = Math.Max(color.B + offSet, 0);
                    if (red > 255) red = 255;
                    if (green > 255) green = 255;
                    if (blue > 255) blue = 255;

                    var brushColor = System.Drawing.Color.FromArgb(red, green, blue);
                    g.FillRectangle(new System.Drawing.SolidBrush(brushColor), i * drawW, j * drawH, drawW, drawH);
                }
            }
        }
    }

}
