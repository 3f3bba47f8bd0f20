/*
 * Builds and runs a paged, selectable list of save slots that shows summary data for each saved
 * game and reports which slot the player picks. Initialize sizes the page selector from the
 * configured slot count, then builds one SaveDataInfo of prepared text and image parameters per
 * slot. It also builds the row touch colliders and the page indicator. Each frame, UpdateCallback
 * turns keys and touches into a selection change or a Result, and DrawCallback draws the visible
 * page from the prepared data. Show, DoSave and Initialize rebuild the prepared data so the list
 * matches what is on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Resource;


namespace Mellero.Engine
{
    internal class SaveFileList : CommonWindow
    {
        /// <summary>
        /// Number of slot rows per page; every layout height in this class divides the inner height
        /// by it.
        /// </summary>
        const int   DEFAULT_ROW             = 5;
        /// <summary>
        /// Slot count for the field-initialized selector only; Initialize replaces that selector
        /// with one sized from the configured slot count.
        /// </summary>
        const int   SAVEDATA_AMOUNT         = 40;
        const float MAP_NAME_TEXT_SCALE     = 0.9f;
        const float SAVE_INFO_TEXT_SCALE    = 0.75f;
        const float IMAGE_SCALE             = 3.5f;

        /// <summary>
        /// Holds the prepared draw parameters for one slot, with offsets relative to the slot row's
        /// top-left corner, so drawing needs no file access.
        /// </summary>
        private class SaveDataInfo
        {
            internal List<DrawingImageParameter> ImageData
            {
                get; private set;
            }

            internal List<DrawingTextParameter>  TextData
            {
                get; private set;
            }

            /// <summary>
            /// True only when CreateDrawData found a save date for the slot and built its full
            /// summary; empty slots keep false.
            /// </summary>
            internal bool   IsUsed
            {
                get; set;
            }

            internal SaveDataInfo()
            {
                ImageData   = new List<DrawingImageParameter>();
                TextData    = new List<DrawingTextParameter>();
                IsUsed      = false;
            }

            internal void ClearAll()
            {
                ImageData.Clear();
                TextData .Clear();
            }

            internal void Add(DrawingImageParameter imageData)
            {
                ImageData.Add(imageData);
            }

            internal void Add(DrawingTextParameter textData)
            {
                TextData.Add(textData);
            }
        }

        /// <summary>
        /// -1 means nothing decided yet, -2 means cancelled by key or close touch, and a value of
        /// zero or more is the chosen slot index.
        /// </summary>
        internal int    Result
        {
            get; set;
        }

        /// <summary>
        /// Index across all pages, not the row within a page; the value is stored in the page
        /// selector.
        /// </summary>
        internal int    Selected
        {
            get { return singleColumnPageSelector.Selected; }
            set { singleColumnPageSelector.Selected = value; }
        }

        /// <summary>
        /// Selection as it was at the start of the current update, before input in that frame moved
        /// it.
        /// </summary>
        internal int CurrentSelected
        {
            get; private set;
        }

        private List<SaveDataInfo>          saveDataInfoList            = new List<SaveDataInfo>();
        private SingleColumnPageSelector    singleColumnPageSelector    = new SingleColumnPageSelector(SAVEDATA_AMOUNT, DEFAULT_ROW);
        /// <summary>
        /// Gives the blinking color for the selection highlight, moving between white and a
        /// half-transparent grey.
        /// </summary>
        private Blinker                     blinker                     = new Blinker(Microsoft.Xna.Framework.Color.White, new Microsoft.Xna.Framework.Color(0.5f, 0.5f, 0.5f, 0.5f), 30);
        /// <summary>
        /// Stays null until Initialize creates it.
        /// </summary>
        private WindowPageDrawer            windowPageDrawer            = null;
        private TouchColliders4Row          touchCollider               = new TouchColliders4Row();


        /// <summary>
        /// This Selected value goes to the field-initialized selector, which Initialize later
        /// replaces.
        /// </summary>
        internal SaveFileList() 
        { 
            Result   = -1;
            Selected =  0;
        }

        public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            base.Initialize(pset, x, y, maxWidth, maxHeight);
            // Math.Max keeps at least one item, so the row and page arithmetic below never works
            // on an empty list.
            this.singleColumnPageSelector = new SingleColumnPageSelector(Math.Max(1, pset.gs.saveSlotNum), DEFAULT_ROW);
            CreateDrawData();
            // Must exist before CreateTouchCollider, which calls Initialize on it in the
            // single-page branch without a null check.
            windowPageDrawer = new WindowPageDrawer(pset.pageImgId);
            CreateTouchCollider();
        }

        internal override void UpdateCallback()
        {
            // Taken before any input handling so that it holds the pre-move value for the whole
            // frame.
            CurrentSelected = Selected;

            // Decide and cancel are checked before movement, so a decide in the same frame as an
            // arrow key keeps the slot that was selected before the move.
            ProcDecideAndCancel();
            ProcSelectSaveData();

            blinker.update();
            UpdateTouch();
        }

        internal override void DrawCallback()
        {
            DrawSaveData();
        }

        internal override void Show()
        {
            base.Show();

            // Clears any answer left from the previous time the window was open.
            Result = -1;

            // When the system cursor-position setting equals LAST, the selection restarts at the
            // first slot; with any other value the previous selection is kept.
            if (p.owner.Parent.owner.data.system.cursorPosition == SystemData.CursorPosition.LAST)
            {
                Selected = 0;
            }
            // Rebuilt on every show so that saves made since the last build appear.
            CreateDrawData();
        }

        /// <summary>
        /// Indexes the prepared list, so CreateDrawData must have run after the selector was last
        /// resized.
        /// </summary>
        internal bool   SaveDataExist()
        {
            return saveDataInfoList[Selected].IsUsed;
        }

        internal bool   HaveSaved()
        {
            foreach (var data in saveDataInfoList)
            {
                if (data.IsUsed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the current game to the selected slot, shows the saved message, then rebuilds the
        /// prepared data so the slot's summary updates right away.
        /// </summary>
        internal void   DoSave()
        {
            p.owner.Parent.owner.DoSave(this.Selected);
            p.owner.Parent.M.ShowToast(p.gs.glossary.saved);
            CreateDrawData();
        }

        /// <summary>
        /// Returns null, with null images, when the selected slot has no save date. Otherwise it
        /// loads the slot and builds character images for the loaded party, then rebuilds the
        /// images for the active party.
        /// </summary>
        internal GameDataManager    GetSelectSaveData(out ImageInstance[] charcterImages)
        {
            GameDataManager ret = null;
            charcterImages = null;
            if (string.IsNullOrEmpty(Mellero.Common.Util.getSaveDate(this.Selected, false)))
            {
                return ret;
            }

            Catalog catalog     = p.owner.Parent.owner.catalog;
            Party   nowParty    = p.owner.Parent.owner.data.party;
            ImageInstance[] charItems = p.partyChars;

            ret = GameDataManager.Load(catalog, this.Selected);
            // RefreshPartyChr is called for the loaded party first, and the next call restores the
            // active party, so the order must stay as it is.
            charcterImages = p.owner.RefreshPartyChr(ret.party, p.partyChars);

            // いじった値をパーティを元に戻す
            p.owner.Res.partyChars = p.owner.RefreshPartyChr(nowParty, charItems);
            return ret;
        }

        /// <summary>
        /// Rebuilds one SaveDataInfo per slot in index order, so list index equals slot index. Each
        /// used slot is read from disk here, so the cost grows with the number of saved slots.
        /// </summary>
        private void    CreateDrawData()
        {
            this.saveDataInfoList.Clear();

            SaveDataInfo            drawData    = new SaveDataInfo();
            float                   scale       = 1.0f;
            int                     pageHeight  = 0;
            // Ceiling division: 40 slots over 5 rows gives 8 pages, and 7 slots gives 1 with
            // remainder 2, so 2 pages.
            int                     pageNum     = singleColumnPageSelector.ItemAmount / singleColumnPageSelector.Row;
            if (singleColumnPageSelector.ItemAmount % singleColumnPageSelector.Row != 0)
            {
                pageNum++;
            }
            if (pageNum >= 2)
            {
                // A 25-pixel strip is kept for the page indicator only when there is more than one
                // page; CreateTouchCollider and DrawSaveData reserve the same height.
                pageHeight = 25;
            }
            // Example: innerHeight 400 with several pages gives (400 - 25) / 5 = 75 pixels per
            // slot; integer division drops any remainder.
            int slotHeight = (this.innerHeight - pageHeight) / singleColumnPageSelector.Row;

            Vector2                 drawStartPos = Vector2.Zero;
            // Indents all slot content 15 pixels from the row's left edge.
            drawStartPos.X += 15;

            for (int i = 0; i < singleColumnPageSelector.ItemAmount; ++i)
            {
                drawData    = new SaveDataInfo();
                string date = Mellero.Common.Util.getSaveDate(i, false);
                // A slot with no save date shows only its numbered label, a quarter of a slot
                // down, and keeps IsUsed false.
                if (string.IsNullOrEmpty(date))
                {
                    string          slotName    = p.gs.glossary.saveData + i.ToString();
                    var             nameArea    = drawStartPos;
                    nameArea.Y += (float) slotHeight * 0.25f;
                    scale = 1.0f;
                    DrawingTextParameter mapName = new DrawingTextParameter(slotName, nameArea,
                                                                            TextDrawer.HorizontalAlignment.Left,
                                                                            Microsoft.Xna.Framework.Color.White, scale);
                    drawData.Add(mapName);
                    this.saveDataInfoList.Add(drawData);
                    continue;
                }

                Catalog         catalog         = p.owner.Parent.owner.catalog;

                GameDataManager loadData        = GameDataManager.Load(catalog, i);
                string          mapName_Text    = "";
                Vector2         mapName_Area    = drawStartPos;

                // When the start map's guid matches no Map in the catalog, the map-name line stays
                // empty.
                Mellero.Common.Rom.Map map        = catalog.getItemFromGuid(loadData.start.map) as Mellero.Common.Rom.Map;
                if (map != null)
                {
                    mapName_Text = map.name;
                }
                scale                           = MAP_NAME_TEXT_SCALE;
                DrawingTextParameter mapName2   = new DrawingTextParameter(mapName_Text, mapName_Area,
                                                        TextDrawer.HorizontalAlignment.Left,
                                                        Microsoft.Xna.Framework.Color.White, scale);
                drawData.Add(mapName2);

                // date_Split[1] needs at least one space in the save date; the two pieces are
                // drawn as two lines at 0.35 and 0.6 of the slot height.
                string[]        date_Split      = date.Split(' ');
                var             date_Area       = mapName_Area;
                date_Area.Y += (float) slotHeight * 0.35f;
                scale                           = SAVE_INFO_TEXT_SCALE;
                DrawingTextParameter playDate1  = new DrawingTextParameter(date_Split[0], date_Area,
                                                        TextDrawer.HorizontalAlignment.Left,
                                                        Microsoft.Xna.Framework.Color.White, scale);
                date_Area.Y += (float) slotHeight * 0.25f;
                DrawingTextParameter playDate2  = new DrawingTextParameter(date_Split[1], date_Area,
                                                        TextDrawer.HorizontalAlignment.Left,
                                                        Microsoft.Xna.Framework.Color.White, scale);
                drawData.Add(playDate1);
                drawData.Add(playDate2);
                // Moves back to the first date line so the portrait and hero name line up with it.
                date_Area.Y -= (float) slotHeight * 0.25f;

                Texture         imageId         = null;
                Party           nowParty        = p.owner.Parent.owner.data.party;
                ImageInstance[] nowCharImage    = p.owner.Res.partyChars;
                // Building images for the loaded party changes the shared party images, so the
                // next line rebuilds them for the active party at once.
                ImageInstance[] charImages      = p.owner.RefreshPartyChr(loadData.party, p.partyChars);
                p.owner.Res.partyChars          = p.owner.RefreshPartyChr(nowParty, nowCharImage);

                // The branch tests the active party's Trainer. When it is null, the first built
                // character image is used; otherwise the loaded party's first member face is read
                // from the catalog.
                if (p.owner.Parent.owner.data.party.Trainer == null)
                {
                    imageId     = charImages[0].image;
                }
                else
                {
                    SliceAnimationSet slice     = p.owner.Parent.owner.catalog.getItemFromGuid(loadData.party.getMemberFace(0)) as SliceAnimationSet;
                    var pair                    = new ImageInstance();
                    if (slice != null)
                    {
                        // When no SliceAnimationSet is found, imageId stays null and DrawImage
                        // skips the portrait.
                        imageId = slice.items[0].texture.getResource(null) as Texture;
                        Graphics.LoadImage(imageId);
                    }
                }

                var         imageStartPos   = date_Area;
                // Square portrait box at 60% of the slot height, e.g. 45x45 pixels for a 75-pixel
                // slot.
                var         imageArea       = new Vector2(slotHeight * 0.6f, slotHeight * 0.6f);
                // The portrait starts 45% of the inner width to the right, level with the first
                // date line.
                imageStartPos.X             += (float) innerWidth * 0.45f;
                scale                       = IMAGE_SCALE;
                DrawingImageParameter imageData     = new DrawingImageParameter(imageId, imageStartPos, imageArea, Microsoft.Xna.Framework.Color.White, scale);
                drawData.Add(imageData);

                Hero        leader              = loadData.party.GetMember(0);
                string      heroName            = loadData.party.getHeroName(leader.rom.guId);

                var         heroName_Area       = imageStartPos;
                // Hero name sits 10 pixels to the right of the portrait box.
                heroName_Area.X += imageArea.X + 10;
                scale                           = SAVE_INFO_TEXT_SCALE;
                DrawingTextParameter nameData   = new DrawingTextParameter(heroName, heroName_Area,
                                                                TextDrawer.HorizontalAlignment.Left,
                                                                Microsoft.Xna.Framework.Color.White, scale);
                drawData.Add(nameData);

                var         level_Area          = heroName_Area;
                level_Area.Y                    += (float) slotHeight * 0.25f;
                var         level               = leader.level;
                DrawingTextParameter levelText  = new DrawingTextParameter(p.gs.glossary.level, level_Area,
                                                                TextDrawer.HorizontalAlignment.Left,
                                                                Microsoft.Xna.Framework.Color.White, scale);
                // The level value is right-aligned at 55 pixels from where the level label starts.
                level_Area.X                    += 55;
                DrawingTextParameter levelData  = new DrawingTextParameter(level.ToString(), level_Area,
                                                                TextDrawer.HorizontalAlignment.Right,
                                                                Microsoft.Xna.Framework.Color.White, scale);
                drawData.Add(levelText);
                drawData.Add(levelData);

                drawData.IsUsed = true;

                this.saveDataInfoList.Add(drawData);
            }
        }

        /// <summary>
        /// Builds touch colliders over the Row visible slot rows and places the page indicator
        /// below them when there are two or more pages. Both use the window's inner top-left,
        /// worked out from the centered window position.
        /// </summary>
        private void    CreateTouchCollider()
        {
            var         innerSize           = maxWindowSize;
            innerSize.X                     -= p.window.paddingLeft + p.window.paddingRight;
            innerSize.Y                     -= p.window.paddingTop + p.window.paddingBottom;
            // windowPos is treated as the window center, so half the inner size is subtracted to
            // get the top-left.
            var         innerStartPos       = new Vector2(this.windowPos.X - innerSize.X * 0.5f,
                                                            this.windowPos.Y - innerSize.Y * 0.5f);

            var         itemAreaPos         = new SharpKmyMath.Vector2(innerStartPos.X, innerStartPos.Y);
            int         pageHeight          = 0;
            if (singleColumnPageSelector.IsMultiPage())
            {
                pageHeight                  = 25;
            }
            int         slotHeight          = (innerHeight - pageHeight) / singleColumnPageSelector.Row;
            var         itemAreaSize        = new SharpKmyMath.Vector2(innerWidth, slotHeight * singleColumnPageSelector.Row);
            // The collider area covers Row full slots, so the leftover pixels from the slotHeight
            // division and the page strip fall outside it.
            touchCollider.CreateColliders(itemAreaPos, itemAreaSize, singleColumnPageSelector.Row);

            int         pageNum             = singleColumnPageSelector.ItemAmount / singleColumnPageSelector.Row;
            if (singleColumnPageSelector.ItemAmount % singleColumnPageSelector.Row != 0)
            {
                pageNum++;
            }
            // Single page: the drawer is initialized with zero pages over the item area.
            if (pageNum < 2)
            {
                windowPageDrawer.Initialize(0, itemAreaPos, itemAreaSize, new SharpKmyMath.Vector2(innerStartPos.X, innerStartPos.Y));
                return;
            }

            // The page strip's y becomes the item area's height (Row * slotHeight), its x is kept,
            // and its size becomes the inner width by 25.
            itemAreaPos.y                   = 0;
            itemAreaPos.y                   += itemAreaSize.y;
            itemAreaSize.x                  = innerWidth;
            itemAreaSize.y                  = 25;

            if (windowPageDrawer == null)
            {
                return;
            }
            windowPageDrawer.Initialize(pageNum, itemAreaPos, itemAreaSize, new SharpKmyMath.Vector2(innerStartPos.X, innerStartPos.Y));
        }

        /// <summary>
        /// Decide stores the current slot and plays no sound here; cancel stores -2 and plays the
        /// cancel sound.
        /// </summary>
        private void    ProcDecideAndCancel()
        {
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
            {
                this.Result = Selected;
                return;
            }
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU))
            {
                this.Result = -2;
                Audio.PlaySound(p.owner.Parent.owner.se.cancel);
            }
        }

        /// <summary>
        /// The else-if chain handles at most one direction per frame, with priority up, down, left,
        /// right. The select sound plays only when the index actually changed.
        /// </summary>
        private void    ProcSelectSaveData()
        {
            int         prevSelect  = Selected;

            if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU))
            {
                MoveUp();
            }
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
            {
                MoveDown();
            }
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU))
            {
                MoveLeft();
            }
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU))
            {
                MoveRight();
            }

            if (prevSelect != Selected)
            {
                Audio.PlaySound(p.owner.Parent.owner.se.select);
            }
        }

        private void    MoveUp()
        {
            singleColumnPageSelector.MoveUp();
        }

        private void    MoveDown()
        {
            singleColumnPageSelector.MoveDown();
        }

        private void    MoveLeft()
        {
            singleColumnPageSelector.MoveLeft();
        }
        
        private void    MoveRight()
        {
            singleColumnPageSelector.MoveRight();
        }

        /// <summary>
        /// Handles close, page-turn, row and page-indicator touches in that order. The first row
        /// hit ends the method, so the page indicator is not checked in that frame.
        /// </summary>
        private void    UpdateTouch()
        {
            // Sets -2 but does not return; the steps below still run in the same frame.
            if (p.owner.IsTouchedClose())
            {
                this.Result = -2;
                Audio.PlaySound(p.owner.Parent.owner.se.cancel);
            }
            int         prevSelect  = Selected;

            if (p.owner.IsTouchedLeft())
            {
                MoveLeft();
            }
            if (p.owner.IsTouchedRight())
            {
                MoveRight();
            }
            if (prevSelect != Selected)
            {
                Audio.PlaySound(p.owner.Parent.owner.se.select);
            }

            if (Touch.IsDown())
            {
                int         oldSelected = Selected;
                // IsTouchingAny returns -2 when the touch hits no row.
                int         num         = touchCollider.IsTouchingAny(Touch.GetTouchPosition(0));

                if (num != -2)
                {
                    singleColumnPageSelector.Go2TargetRowNotClamp(num);
                    // Tapping the row that is already selected confirms it. Example: Selected is 7
                    // and a tap on that row leaves it at 7, so Result becomes 7; a tap on another
                    // row only moves the selection.
                    if (Selected == oldSelected)
                    {
                        Result = Selected;
                        return;
                    }
                    Audio.PlaySound(p.owner.Parent.owner.se.select);
                    return;
                }
            }

            // With 5 rows, Selected 7 is on page 1.
            int         nowPage     = Selected / singleColumnPageSelector.Row;
            int         selectPage  = windowPageDrawer.Update(nowPage);

            // -2 means no page was tapped; otherwise the selection jumps to the chosen page.
            if (selectPage != -2)
            {
                int     nowSelected = Selected;

                singleColumnPageSelector.Go2TargetColumn(selectPage);

                if (Selected != nowSelected)
                {
                    Audio.PlaySound(p.owner.Parent.owner.se.select);
                }
            }
        }

        /// <summary>
        /// Draws only the current page's Row rows, and only when the window is fully shown. Each
        /// row gets an inset frame, the highlight if selected, and then the slot's prepared
        /// content.
        /// </summary>
        private void    DrawSaveData()
        {
            if (windowState != WindowState.SHOW_WINDOW)
            {
                return;
            }
            int         pageHeight  = 0;

            if (singleColumnPageSelector.IsMultiPage())
            {
                pageHeight = 25;
            }
            int         slotHeight  = (innerHeight - pageHeight) / singleColumnPageSelector.Row;

            var         pos         = new Vector2(0, 0);
            var         size        = new Vector2(innerWidth, slotHeight);

            // First slot index of the current page: Selected 7 with 5 rows gives 5.
            int         count       = singleColumnPageSelector.Row * (Selected / singleColumnPageSelector.Row); // 左上端ブロックから描画始めるため
            for (int i = 0; i < singleColumnPageSelector.Row; ++i)
            {
                // Frames are inset by one pixel on each side, and the next block restores the full
                // row rectangle for the content.
                ++pos.X;
                ++pos.Y;
                size.X -= 2;
                size.Y -= 2;

                // Rows past the last slot on the final page get no frame.
                if (count < singleColumnPageSelector.ItemAmount)
                {
                    p.unselBox.Draw(pos, size, color);
                }

                // Highlight is hidden while the window is locked.
                if (Selected % singleColumnPageSelector.Row == i && !locked)
                {
                    p.selBox.Draw(pos, size, blinker.getColor());
                }

                --pos.X;
                --pos.Y;
                size.X += 2;
                size.Y += 2;

                if (count < this.saveDataInfoList.Count)
                {
                    DrawSaveDataInfo(this.saveDataInfoList[count], pos, size);
                }
                
                // Rows are stacked by slotHeight, the same height the colliders use.
                pos.Y += size.Y;
                ++count;
            }

            int         selectPage  = Selected / singleColumnPageSelector.Row;
            windowPageDrawer.Draw(color, selectPage);
        }

        private void    DrawSaveDataInfo(SaveDataInfo drawData, Vector2 pos, Vector2 size)
        {
            // Image
            foreach (var item in drawData.ImageData)
            {
                DrawImage(item, pos);
            }

            // Text
            foreach (var item in drawData.TextData)
            {
                DrawText(item, pos, size);
            }
        }

        /// <summary>
        /// Draws a scaled crop of the image into the slot's portrait box, faded by the window's
        /// alpha. A null image draws nothing.
        /// </summary>
        private void    DrawImage(DrawingImageParameter imageData, Vector2 pos)
        {
            var     image           = imageData.ImageId;
            var     area            = imageData.Area;
            float   imageScale      = imageData.Scale;
            if (image == null)
            {
                return;
            }

            pos                     += imageData.Pos;
            var     imageArea       = new Rectangle((int) pos.X, (int) pos.Y, (int) area.X, (int) area.Y);
            // The source crop is Scale times the box size. Example: 45 * 3.5 gives 157 pixels per
            // side after the int cast.
            var     origArea        = new Rectangle(0, 0, (int) (area.X * imageScale), (int) (area.Y * imageScale));
            // Centers the crop horizontally plus 15 pixels, and puts it a third of the leftover
            // height down minus 10. For a 256x256 image: X = 99 / 2 + 15 = 64 and Y = 99 / 3 - 10
            // = 23.
            origArea.X              = (Graphics.GetImageWidth(image) - origArea.Width) / 2 + 15;
            origArea.Y              = (Graphics.GetImageHeight(image) - origArea.Height) / 3 - 10;

            // The window alpha scales every channel. Example: A = 128 gives about 0.502, so white
            // becomes 128 in each channel.
            float   blinkCoeff      = color.A / 255.0f;
            var     col             = new Microsoft.Xna.Framework.Color((byte) (imageData.Color.R * blinkCoeff),
                                                                    (byte) (imageData.Color.G * blinkCoeff),
                                                                    (byte) (imageData.Color.B * blinkCoeff),
                                                                    (byte) (imageData.Color.A * blinkCoeff));

            Graphics.DrawImage(image, imageArea, origArea, col, 1);
        }

        /// <summary>
        /// Draws one prepared text at its offset in the row. RGB is faded by the window alpha, and
        /// alpha is set to the window alpha.
        /// </summary>
        private void    DrawText(DrawingTextParameter textData, Vector2 pos, Vector2 size)
        {
            pos                         += textData.Pos;
            float   blinkCoeff          = color.A / 255.0f;
            var     col                 = new Microsoft.Xna.Framework.Color((byte) (textData.Color.R * blinkCoeff),
                                                                        (byte) (textData.Color.G * blinkCoeff),
                                                                        (byte) (textData.Color.B * blinkCoeff),
                                                                        color.A);
            // The width passed to GetContentText runs from the text's start to the row's right
            // edge. For example, the map name at x 15 gets innerWidth - 15.
            float   areaWidth           = size.X - pos.X;
            string  renderingText       = p.textDrawer.GetContentText(textData.Text, (int) areaWidth, textData.Scale);
            p.textDrawer.DrawStringSoloColor(renderingText, pos, 0, textData.HorizontalAlignment, col, textData.Scale);
        }
    }
}
