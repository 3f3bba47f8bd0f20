/*
 * Shows the cast dictionary as a paged list of five rows per page, each row holding a face image
 * and the cast's name. ReCreateDegestDataList reads every Cast from the catalog and builds one
 * DrawingProperty per cast, plus the row touch colliders and the page bar. The page selector owns
 * the selected index. UpdateCallback handles keys, cancel and touch each frame, and DrawCallback
 * draws the page that contains Selected. Result is -1 while no choice is made, -2 on cancel, and a
 * cast index when an already selected row is tapped; GetSelectCast maps Selected back to a Cast.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    class DictionarySelectWindow : CommonWindow
    {
        private string sentence = string.Empty;
        
        /// <summary>
        /// Heading drawn above the rows. Setting it calls CreateDictionaryData at once, which
        /// appends to casts and statusDigestDataList without clearing them. ReCreateDegestDataList
        /// is the call that clears first.
        /// </summary>
        internal string Sentence
        {
            private get { return sentence; } 
            set { sentence = value;CreateDictionaryData(); } 
        }

        /// <summary>
        /// Show and Unlock reset this to -1. Within this class it becomes -2 on cancel, and becomes
        /// a cast index only when the tapped row was already selected.
        /// </summary>
        internal int Result { get; set; }

        /// <summary>
        /// Index into casts across all pages, held by singleColumnPageSelector. The page is
        /// Selected / 5 and the on-screen row is Selected % 5.
        /// </summary>
        internal int Selected
        {
            get { return singleColumnPageSelector.Selected; }
            set { singleColumnPageSelector.Selected = value; }
        }

        private SingleColumnPageSelector singleColumnPageSelector = new SingleColumnPageSelector(0, 0);
        private int itemHeight;
        /// <summary>
        /// Blinks the selection highlight between white and translucent grey.
        /// </summary>
        private Blinker blinker = new Blinker(Color.White, new Color(0.5f, 0.5f, 0.5f, 0.5f), 30);
        /// <summary>
        /// One entry set per cast, in the same order as casts, so an index into one list is an
        /// index into the other.
        /// </summary>
        private List<DrawingProperty> statusDigestDataList = new List<DrawingProperty>();
        private WindowPageDrawer windowPageDrawer;
        /// <summary>
        /// Hit areas for the rows of one page. An IsTouchingAny result of -2 is treated as no row
        /// hit.
        /// </summary>
        private TouchColliders4Row touchCollider = new TouchColliders4Row();
        private List<Cast> casts = new List<Cast>();
        private const int TEXT_OFFSET_Y = 35;
        /// <summary>
        /// Rows per page. It is passed to the page selector as its Row count and is also used to
        /// split the height into rows.
        /// </summary>
        private const int ROW = 5;

        internal DictionarySelectWindow()
        {
            Result = 0;
            Selected = 0;

            itemHeight = 0;
        }

        public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            base.Initialize(pset, x, y, maxWidth, maxHeight);
            windowPageDrawer = new WindowPageDrawer(pset.pageImgId);
        }

        internal override void Show()
        {
            base.Show();
            Result = -1;

            // The selection goes back to the first cast only when the system cursor-position
            // setting is Cast. Otherwise the previous selection carries over.
            if (p.owner.Parent.owner.data.system.cursorPosition == SystemData.CursorPosition.Cast)
            {
                Selected = 0;
            }
            ReCreateDegestDataList();
        }

        internal override void Hide()
        {
            base.Hide();
            sentence = string.Empty;
            statusDigestDataList.Clear();
        }

        internal override void Unlock()
        {
            base.Unlock();
            // Unlocking starts a fresh decision with Result -1 and rebuilds the list.
            Result = -1;
            ReCreateDegestDataList();
        }

        internal override void Resize()
        {
            base.Resize();
            innerHeight = (int)maxWindowSize.Y - p.window.paddingTop - p.window.paddingBottom;
        }

        internal override void UpdateCallback()
        {
            // Keys are read before touch, so in one frame a tap can still move a selection that a
            // key press already changed.
            ProcSelectMember();
            ProcDecideAndCancel();
            blinker.update();
            UpdateTouch();
        }

        internal override void DrawCallback()
        {
            DrawStatus();
        }

        private void ProcDecideAndCancel()
        {
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU))
            {
                Result = -2; //キャンセル
            }
        }

        private void ProcSelectMember()
        {
            // The selection is saved before moving and compared afterwards, so the select sound
            // plays only on an actual change.
            int sel = Selected;

            // Only one direction is handled per frame, checked in the order up, down, right, left.
            if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU))
            {
                MoveUp();
            }
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
            {
                MoveDown();
            }
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU))
            {
                MoveRight();
            }
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU))
            {
                MoveLeft();
            }

            if (sel != Selected)
            {
                Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
            }
        }

        private void MoveUp()
        {
            singleColumnPageSelector.MoveUp();
        }

        private void MoveDown()
        {
            singleColumnPageSelector.MoveDown();
        }

        private void MoveLeft()
        {
            singleColumnPageSelector.MoveLeft();
        }

        private void MoveRight()
        {
            singleColumnPageSelector.MoveRight();
        }

        private void UpdateTouch()
        {
            // Touching close cancels with a sound but does not return, so paging and row taps are
            // still processed this frame.
            if (p.owner.IsTouchedClose())
            {
                Result = -2; //キャンセル
                Audio.PlaySound(p.owner.Parent.owner.se.cancel, 0, 1, 1);
            }

            if (p.owner.IsTouchedRight())
            {
                MoveRight();
            }

            if (p.owner.IsTouchedLeft())
            {
                MoveLeft();
            }

            if(Touch.IsDown())
            {
                int checkSel = Selected;
                // Tapping a different row moves the selection to that row and plays the select
                // sound. Tapping the row that is already selected confirms it by copying Selected
                // into Result. The early return skips the page bar for that frame.
                int index = touchCollider.IsTouchingAny(Touch.GetTouchPosition(0));
                if (index != -2)
                {
                    singleColumnPageSelector.Go2TargetRowNotClamp(index);
                    if(Selected == checkSel)
                    {
                        Result = Selected;
                    }
                    else
                    {
                        Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
                    }
                    return;
                }
            }

            int currentPage = Selected / singleColumnPageSelector.Row;
            // The page bar's result of -2 means no page was picked; any other value is handed to
            // Go2TargetColumn, with a sound if the selection moves.
            int page = windowPageDrawer.Update(currentPage);

            if (page != -2)
            {
                int selectChecker = Selected;
                singleColumnPageSelector.Go2TargetColumn(page);
                if (Selected != selectChecker)
                {
                    Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
                }
            }
        }

        internal Cast GetSelectCast()
        {
            // Returns null for an empty list; otherwise returns the cast at Selected, which relies
            // on Selected staying within casts.
            if (casts.Count == 0)
            {
                return null;
            }

            return casts[Selected];
        }

        internal void ReCreateDegestDataList()
        {
            // Both lists are cleared here because CreateDictionaryData only appends.
            statusDigestDataList.Clear();
            casts.Clear();

            CreateDictionaryData();
        }

        private void CreateDictionaryData()
        {
            CreateDictionaryData(p.owner.Parent.owner.catalog.getFilteredItemList(typeof(Cast), true));
        }

        private void CreateDictionaryData(List<RomItem> items)
        {
            // A null list leaves casts, the selector and the layout as they were.
            if (items == null) return;

            foreach (RomItem romItem in items)
            {
                Cast cast = romItem as Cast;
                casts.Add(cast);
            }

            // The selector is sized to the total cast count, with ROW rows per page.
            singleColumnPageSelector.Initialize(casts.Count, ROW);

            int pageDrawSize = 0;

            // The page count rounds up: 12 casts with 5 rows give 12 / 5 = 2 remainder 2, so 3
            // pages. From two pages on, 25 pixels are reserved for the page bar.
            int totalPage = items.Count / singleColumnPageSelector.Row;
            if (items.Count % singleColumnPageSelector.Row != 0)
            {
                totalPage++;
            }
            if (totalPage >= 2)
            {
                pageDrawSize = 25;
            }

            // Row height is the inner height, less 32 for a heading and 25 for a page bar, split
            // into ROW rows with integer division. innerHeight 400 with a heading and three pages
            // gives (400 - 32 - 25) / 5 = 68.
            itemHeight = innerHeight;
            if (Sentence != string.Empty) { itemHeight -= 32; }
            itemHeight -= pageDrawSize;
            itemHeight /= ROW;

            foreach (Cast cast in casts)
            {
                Guid face = cast.face;
                Common.Catalog catalog = p.owner.Parent.owner.catalog;
                SliceAnimationSet faceImg = catalog.getItemFromGuid(face) as SliceAnimationSet;
                Texture mask = null;

                // The first frame of the face animation becomes the row image. A null mask is
                // skipped at draw time.
                if (faceImg != null)
                {
                    mask = faceImg.items[0].texture.getResource(null) as Texture;
                }

                Color maskColor = Color.White;

                string mess = cast.Name;
                DrawingProperty memberDigestDrawingData = new DrawingProperty();

                float margin = 10;

                //マスク画像をセット
                DrawingImageParameter imageData = new DrawingImageParameter(mask, new Vector2(margin / 2f, margin / 2f), new Vector2(itemHeight - margin, itemHeight - margin), maskColor);
                // The image sits 5 pixels in from the row's top-left, in a square itemHeight - 10
                // wide. DrawImage then fits and centres the texture inside that square.
                memberDigestDrawingData.Add(imageData);

                //テキストをセット
                Vector2 pos = new Vector2(innerWidth - 10, itemHeight / 3);
                // The name is right-aligned 10 pixels from the right edge, a third of the way down
                // the row; itemHeight / 3 uses integer division.
                DrawingTextParameter textData = new DrawingTextParameter(mess, pos, TextDrawer.HorizontalAlignment.Right, Color.White, 0.9f);
                memberDigestDrawingData.Add(textData);

                statusDigestDataList.Add(memberDigestDrawingData);
            }

            // Colliders and the page bar depend on itemHeight and the entry count, so they are
            // built only after both are set.
            CreateTouchCollider();
        }

        private void CreateTouchCollider()
        {
            // windowPos is treated as the window centre: half the inner size is subtracted from it
            // to find the inner area's top-left in screen space.
            Vector2 size = maxWindowSize;
            size.X -= p.window.paddingLeft + p.window.paddingRight;
            size.Y -= p.window.paddingTop + p.window.paddingBottom;

            Vector2 windowSizeOffsetHead = new Vector2(windowPos.X - size.X * 0.5f, windowPos.Y - size.Y * 0.5f);

            SharpKmyMath.Vector2 basePos = new SharpKmyMath.Vector2(windowSizeOffsetHead.X, windowSizeOffsetHead.Y);

            // With a heading the rows start TEXT_OFFSET_Y (35) lower, matching DrawStatus.
            if (Sentence != string.Empty)
            {
                basePos.y += TEXT_OFFSET_Y;
            }

            // One box covers all rows of a page, and CreateColliders splits it into Row equal hit
            // areas.
            SharpKmyMath.Vector2 box = new SharpKmyMath.Vector2(innerWidth, itemHeight * singleColumnPageSelector.Row);

            touchCollider.CreateColliders(basePos, box, singleColumnPageSelector.Row);

            int totalPage = statusDigestDataList.Count / singleColumnPageSelector.Row;
            if (statusDigestDataList.Count % singleColumnPageSelector.Row != 0)
            {
                totalPage++;
            }

            // With one page or none, the page bar is initialised with zero pages and the row
            // geometry.
            if (totalPage < 2)
            {
                windowPageDrawer.Initialize(0, basePos, box, new SharpKmyMath.Vector2(windowSizeOffsetHead.X, windowSizeOffsetHead.Y));
                return;
            }

            // With several pages, the bar's y is rebuilt from 0 and placed just below the rows, 25
            // pixels high over the full inner width. The inner top-left goes in as the last
            // argument.
            basePos.y = 0;
            if (Sentence != string.Empty)
            {
                basePos.y += TEXT_OFFSET_Y;
            }
            
            basePos.y += box.y;

            box.x = innerWidth;
            box.y = 25;

            windowPageDrawer.Initialize(totalPage, basePos, box, new SharpKmyMath.Vector2(windowSizeOffsetHead.X, windowSizeOffsetHead.Y));
        }

        private void DrawStatus()
        {
            if (windowState != WindowState.SHOW_WINDOW) { return; }

            // An empty list draws neither the heading nor the page bar.
            if (casts.Count == 0)
            {
                return;
            }

            int pageDrawSize = 0;

            int totalPage = statusDigestDataList.Count / singleColumnPageSelector.Row;
            if (statusDigestDataList.Count % singleColumnPageSelector.Row != 0)
            {
                totalPage++;
            }
            if (totalPage >= 2)
            {
                pageDrawSize = 25;
            }

            // itemHeight is recomputed every frame with the same formula as CreateDictionaryData,
            // so a resize shows without a rebuild.
            itemHeight = innerHeight;
            if (Sentence != string.Empty) { itemHeight -= 32; }
            itemHeight -= pageDrawSize;
            itemHeight /= ROW;

            Vector2 currentPos = new Vector2(0, 0);
            Vector2 currentArea = new Vector2(innerWidth, itemHeight);

            if (Sentence != string.Empty)
            {
                float alpha = this.color.A / 255f;

                Color c = new Color((byte)(Color.White.R * alpha), (byte)(Color.White.G * alpha), (byte)(Color.White.B * alpha), this.color.A);

                p.textDrawer.DrawStringSoloColor(Sentence, currentPos, 0, TextDrawer.HorizontalAlignment.Left, c, 1);
                currentPos.Y += TEXT_OFFSET_Y;
            }

            // First cast index on the current page: Selected 7 with 5 rows gives 5 * (7 / 5) = 5,
            // so the rows show casts 5 to 9.
            int statusDigestIdxBase = singleColumnPageSelector.Row * (Selected / singleColumnPageSelector.Row);

            for (int idy = 0; idy < singleColumnPageSelector.Row; idy++)
            {
                // Frames are drawn 1 pixel inside the row on every side; the position and size are
                // then restored for the content.
                currentPos.X++;
                currentPos.Y++;
                currentArea.X -= 2;
                currentArea.Y -= 2;

                // Slots past the last cast on the final page get no frame and no content.
                if (statusDigestIdxBase < statusDigestDataList.Count)
                {
                    p.unselBox.Draw(currentPos, currentArea);
                }

                // The highlight follows the row of Selected on this page and is hidden while the
                // window is locked.
                if (Selected % singleColumnPageSelector.Row == idy && !locked)
                {
                    p.selBox.Draw(currentPos, currentArea, blinker.getColor());
                }

                currentPos.X--;
                currentPos.Y--;
                currentArea.X += 2;
                currentArea.Y += 2;

                if (statusDigestIdxBase < statusDigestDataList.Count)
                {
                    DrawingProperty memberDigestDrawingData = statusDigestDataList[statusDigestIdxBase];

                    #region 画像の描画
                    foreach (DrawingImageParameter imageData in memberDigestDrawingData.ImageData)
                    {
                        DrawImage(imageData, currentPos);
                    }

                    foreach (DrawingChipImageParameter chipImageData in memberDigestDrawingData.ChipImageData)
                    {
                        // A chip with no image ends the whole draw pass for this frame, including
                        // later rows and the page bar.
                        if (chipImageData.ChipImageId == null)
                        {
                            return;
                        }
                        Graphics.DrawChipImageWithScale(chipImageData, currentPos);
                    }
                    #endregion 画像の描画

                    #region 図形の描画
                    foreach (DrawingFillRectParamter fillRectData in memberDigestDrawingData.FillRectData)
                    {
                        DrawFillRect(fillRectData, currentPos);
                    }
                    #endregion 図形の描画

                    #region テキストの描画
                    foreach (DrawingTextParameter textData in memberDigestDrawingData.TextData)
                    {
                        DrawText(textData, currentPos);
                    }
                    #endregion テキストの描画
                }

                // Rows are stacked by the full itemHeight.
                currentPos.Y += currentArea.Y;
                statusDigestIdxBase++;
            }

            int currentPage = Selected / singleColumnPageSelector.Row;

            windowPageDrawer.Draw(color, currentPage);
        }

        /// <summary>
        /// Fits the texture into Area while keeping its aspect ratio, and centres it along the
        /// shorter axis from a top-left at Pos. A 64 by 32 texture in a 58 by 58 box becomes 58 by
        /// 29 and moves down 14.5 pixels.
        /// </summary>
        private void DrawImage(DrawingImageParameter imageData, Vector2 pos)
        {
            Texture imageId = imageData.ImageId;
            Vector2 area = imageData.Area;
            float scale = imageData.Scale;

            if (imageId == null)
            {
                return;
            }

            pos += imageData.Pos;

            float w = Graphics.GetImageWidth(imageId);
            float h = Graphics.GetImageHeight(imageId);

            if (w > h)
            {
                scale = h / w;
                area.Y = area.X * scale;

                float offset = area.X - area.Y;
                pos.Y += offset / 2f;
            }
            else
            {
                scale = w / h;
                area.X = area.Y * scale;

                float offset = area.Y - area.X;
                pos.X += offset / 2f;
            }

            Rectangle destRect = new Rectangle((int)pos.X, (int)pos.Y, (int)area.X, (int)area.Y);
            // The source rectangle starts one pixel in on both axes and keeps the texture's full
            // width and height.
            Rectangle srcRect = new Rectangle(1, 1, Graphics.GetImageWidth(imageId), Graphics.GetImageHeight(imageId));

            float alpha = this.color.A / 255f;

            // Every channel is scaled by the window alpha so that rows fade with the window.
            Color c = new Color((byte)(imageData.Color.R * alpha), (byte)(imageData.Color.G * alpha), (byte)(imageData.Color.B * alpha), (byte)(imageData.Color.A * alpha));

            Graphics.DrawImage(imageId, destRect, srcRect, c, 1);
        }

        private void DrawFillRect(DrawingFillRectParamter fillRectData, Vector2 pos)
        {
            pos += fillRectData.Pos;

            float alpha = this.color.A / 255f;
            DrawingFillRectParamter.RGBA rgba = fillRectData.Rgba;

            Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y, (byte)(rgba.Red * alpha), (byte)(rgba.Green * alpha), (byte)(rgba.Blue * alpha), (byte)(rgba.Alpha * alpha), 1);
        }

        private void DrawText(DrawingTextParameter textData, Vector2 pos)
        {
            pos += textData.Pos;

            float alpha = this.color.A / 255f;

            Color c = new Color((byte)(textData.Color.R * alpha), (byte)(textData.Color.G * alpha), (byte)(textData.Color.B * alpha), (byte)(textData.Color.A * alpha));
            p.textDrawer.DrawStringSoloColor(textData.Text, pos, 0, textData.HorizontalAlignment, c, textData.Scale);
        }

        /// <summary>
        /// Per-row drawing entries, with one list per kind; each Add overload picks its list by
        /// argument type.
        /// </summary>
        public class DrawingProperty
        {
            public List<DrawingImageParameter> ImageData { get; private set; }
            public List<DrawingChipImageParameter> ChipImageData { get; private set; }
            public List<DrawingFillRectParamter> FillRectData { get; private set; }
            public List<DrawingTextParameter> TextData { get; private set; }

            public DrawingProperty()
            {
                ImageData = new List<DrawingImageParameter>();
                ChipImageData = new List<DrawingChipImageParameter>();
                FillRectData = new List<DrawingFillRectParamter>();
                TextData = new List<DrawingTextParameter>();
            }

            public void ClearAll()
            {
                ImageData.Clear();
                ChipImageData.Clear();
                FillRectData.Clear();
                TextData.Clear();
            }

            public void Add(DrawingImageParameter imageData)
            {
                ImageData.Add(imageData);
            }

            public void Add(DrawingChipImageParameter chipImageData)
            {
                ChipImageData.Add(chipImageData);
            }
            public void Add(DrawingFillRectParamter fillRectData)
            {
                FillRectData.Add(fillRectData);
            }

            public void Add(DrawingTextParameter textData)
            {
                TextData.Add(textData);
            }
        }
    }
}
