/*
 * Shows the party's reserve members as a paged, single-column list of up to four status rows per
 * page, with an optional line of text above the rows, and records which row the player decides on.
 * CreateMemberData turns each reserve member into a DrawingProperty of images, icons and text laid
 * out relative to its row. These are stored in statusDigestDataList in party order, so a list
 * index equals a Selected value. UpdateCallback moves the selection by keys, row taps or the page
 * strip, all through singleColumnPageSelector. DrawStatus draws only the page holding Selected.
 * Result stays -1 until a decide key, or a tap on the already selected row, copies Selected into
 * it.
 */
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;
using Icon = Mellero.Common.Resource.Icon;
using Condition = Mellero.Common.Rom.Condition;

namespace Mellero.Engine
{
    internal class OtherMemberWindow : CommonWindow
    {
        /// <summary>
        /// Header text. A non-empty value shrinks every row and shifts the rows and touch areas
        /// down.
        /// </summary>
        private string sentence = string.Empty;
        /// <summary>
        /// Holds one entry per reserve member, in party.Reserves order. It must be cleared before
        /// CreateMemberData runs, because that method only appends.
        /// </summary>
        private List<DrawingProperty> statusDigestDataList = new List<DrawingProperty>();

        /// <summary>
        /// Multiplies the portrait's source crop size in DrawImage, so a region twice the on-screen
        /// size is drawn shrunk into the row.
        /// </summary>
        private static readonly float ImageScale = 2.0f;
        /// <summary>
        /// Height of one row: a quarter of the space left after the header and page strip. It is
        /// recomputed in both CreateMemberData and DrawStatus.
        /// </summary>
        private int itemHeight;
        /// <summary>
        /// Owns the cursor (Selected) and the rows per page (Row); every paging calculation below
        /// divides by Row.
        /// </summary>
        private SingleColumnPageSelector singleColumnPageSelector = new SingleColumnPageSelector(0, 0);
        /// <summary>
        /// Colour source for the blinking cursor box on the selected row.
        /// </summary>
        private Blinker blinker = new Blinker(Color.White, new Color(0.5f, 0.5f, 0.5f, 0.5f), 30 /* frame */);

        /// <summary>
        /// Covers the whole inner area; only IsTouchDown reads it.
        /// </summary>
        private TouchRectCollider touchRectCollider;
        /// <summary>
        /// Vertical shift applied to rows and touch areas when a header line is shown.
        /// </summary>
        private const int TEXT_OFFSET_Y = 35;
        /// <summary>
        /// Holds one collider per row of the current page, rebuilt by CreateTouchCollider.
        /// </summary>
        private TouchColliders4Row touchCollider = new TouchColliders4Row();
        /// <summary>
        /// Draws the page indicator and reports taps on it as a target page.
        /// </summary>
        private WindowPageDrawer windowPageDrawer;

        internal string Sentence
        {
            private get => sentence;
            set
            {
                sentence = value;
                // Clearing first matters because CreateMemberData appends; without it every member
                // would appear twice.
                statusDigestDataList.Clear();
                CreateMemberData(); // 文章の影響もあるので作り直す
            }
        }

        /// <summary>
        /// -1 means nothing has been decided yet; otherwise it holds the index of the decided
        /// reserve member.
        /// </summary>
        internal int Result { get; set; }

        internal int Selected
        {
            get => singleColumnPageSelector.Selected;
            set => singleColumnPageSelector.Selected = value;
        }

        /// <summary>
        /// Row index drawn with a solid white box as a fixed highlight; Show sets it to -1, meaning
        /// none.
        /// </summary>
        internal int SelectingIndex { get; set; }
        /// <summary>
        /// While false, key and touch input are ignored and the blinking cursor is hidden.
        /// </summary>
        internal bool IsUsing { get; set; }

        internal OtherMemberWindow()
        {
            Result = 0;
            Selected = 0; // カーソル位置
            itemHeight = 0;
        }

        public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            base.Initialize(pset, x, y, maxWidth, maxHeight);

            // windowPos is the window centre, so subtracting half the padded inner size gives the
            // content area's top-left corner.
            var innerSize = maxWindowSize;
            innerSize.X -= p.window.paddingLeft + p.window.paddingRight;
            innerSize.Y -= p.window.paddingTop + p.window.paddingBottom;

            var contentsPos = new Vector2(windowPos.X - innerSize.X * 0.5f, windowPos.Y - innerSize.Y * 0.5f);
            var innerPos = new Vector2(contentsPos.X, contentsPos.Y);
            var sizeVec2 = new Vector2(innerWidth, innerHeight);
            var vec2 = new SharpKmyMath.Vector2(innerPos.X, innerPos.Y);
            touchRectCollider = new TouchRectCollider(vec2, new SharpKmyMath.Vector2(sizeVec2.X, sizeVec2.Y), 0);

            // Assigns the field directly and skips the setter, so no rows are built here; Show
            // builds them.
            sentence = p.gs.glossary.member_other;
            windowPageDrawer = new WindowPageDrawer(pset.pageImgId);
        }

        internal override void Show()
        {
            base.Show();
            // Clears any decision stored during an earlier opening.
            Result = -1;

            // カーソル記憶
            if (p.owner.Parent.owner.data.system.cursorPosition == SystemData.CursorPosition.Save)
            {
                // The cursor goes back to the first member only when the system cursor setting
                // equals Save. With any other setting, the previous Selected carries over.
                Selected = 0;
            }
            // Refreshes the reserve portraits and rebuilds all rows so they match the current
            // party.
            ReCreateMemberData();
            SelectingIndex = -1;
        }

        internal override void Hide()
        {
            base.Hide();
            // Row data is dropped while hidden; Show and Unlock rebuild it.
            statusDigestDataList.Clear();
        }

        internal override void Unlock()
        {
            base.Unlock();
            // Unlocking also discards any earlier decision and rebuilds the rows from current
            // party data.
            Result = -1;
            ReCreateMemberData();
        }

        internal override void Resize()
        {
            base.Resize();
            // Only the height is recomputed, from the full window height minus the vertical
            // padding; innerWidth is not touched here.
            innerHeight = (int)maxWindowSize.Y - p.window.paddingTop - p.window.paddingBottom;
        }

        internal override void UpdateCallback()
        {
            // Keys are handled first, so a decide key in the same frame decides on the row just
            // moved to. Touch runs last and can still change Selected or Result.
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
            if (!IsUsing)
                return;

            // Only the decide trigger is handled; otherwise Result is left unchanged.
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
            {
                Result = Selected;
            }
        }

        private void ProcSelectMember()
        {
            if (!IsUsing)
                return;

            int tmpSelected = Selected;
            // Only one direction is taken per frame, checked in the order up, down, right, left.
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

            // The select sound plays only when the cursor actually moved, so pressing against an
            // edge the selector won't pass stays silent.
            if (tmpSelected != Selected)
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
            if (!IsUsing)
            {
                return;
            }

            // Left and right touches flip pages like the arrow keys, and both can apply in one
            // frame.
            if (p.owner.IsTouchedLeft())
            {
                MoveLeft();
            }

            if (p.owner.IsTouchedRight())
            {
                MoveRight();
            }

            if (Touch.IsDown())
            {
                var currentSelected = Selected;
                // -2 means the touch missed every row collider; any other value is the index of
                // the touched row.
                var result = touchCollider.IsTouchingAny(Touch.GetTouchPosition(0));
                if (result != -2)
                {
                    singleColumnPageSelector.Go2TargetRowNotClamp(result);
                    // Tapping the row that is already selected decides it. Tapping another row
                    // only moves the cursor and plays the select sound.
                    if (Selected == currentSelected)
                    {
                        Result = Selected;
                    }
                    else
                    {
                        Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
                    }

                    // A row hit ends touch handling for this frame, so the page strip is not
                    // checked.
                    return;
                }
            }

            // Despite its name, this value is the page number: with Row 4, Selected 6 gives page
            // 1.
            var row = Selected / singleColumnPageSelector.Row;
            // Update returns -2 when no page was chosen; otherwise it returns the page to jump to.
            var pageResult = windowPageDrawer.Update(row);
            if (pageResult != -2)
            {
                var oldSelected = Selected;
                singleColumnPageSelector.Go2TargetColumn(pageResult);
                if (Selected != oldSelected)
                {
                    Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
                }
            }
        }

        internal bool IsTouchDown()
        {
            if (Touch.IsDown())
            {
                var result = touchRectCollider.IsTouching(Touch.GetTouchPosition(0));
                // True only while a touch is down inside the inner area; -2 from the collider
                // means outside.
                return result != -2;
            }

            return false;
        }

        internal void ReCreateMemberData()
        {
            statusDigestDataList.Clear();
            // Portraits are refreshed from the party before rebuilding, because CreateMemberData
            // reads one image per reserve member from this array by position.
            p.owner.Res.reserveChars = p.owner.RefreshReserveChr(p.owner.Parent.owner.data.party,
                p.owner.Res.reserveChars);
            CreateMemberData();
        }

        private void CreateMemberData()
        {
            CreateMemberData(p.owner.Parent.owner.data, p.owner.Res.reserveChars);
        }

        /// <summary>
        /// Appends one DrawingProperty per reserve member. When an itemStack is given, members that
        /// can't use its item are greyed, but the wrapper above calls this without one.
        /// </summary>
        private void CreateMemberData(GameDataManager gamedata, CommonWindow.ImageInstance[] charcterImages,
            Party.ItemStack itemStack = null)
        {
            if (gamedata == null)
                return;
            var party = gamedata.party;
            // The per-page count is the reserve count capped at four, and it is raised to one when
            // there are no reserves, so it is never zero.
            var total = 4;
            if (party.ReserveCount < 4)
            {
                total = party.ReserveCount;
                if (total == 0)
                {
                    total = 1;
                }
            }

            singleColumnPageSelector.Initialize(party.ReserveCount, total);

            var memberIdx = 0;
            var pageAreaHeight = 0;
            // The page count is rounded up from the image array length. For example, 5 images at
            // Row 4 give 2 pages, which reserves a 25-pixel page strip.
            var pageCount = charcterImages.Length / singleColumnPageSelector.Row;
            if (charcterImages.Length % singleColumnPageSelector.Row != 0)
                pageCount++;

            if (pageCount >= 2)
                pageAreaHeight = 25;
            // Worked example: innerHeight 400 with a header and two pages gives (400 - 32 - 25) /
            // 4 = 85 by integer division. The divisor stays 4 even when a page holds fewer rows.
            itemHeight = innerHeight;
            if (Sentence != string.Empty)
            {
                itemHeight -= 32;
            }

            itemHeight -= pageAreaHeight;
            itemHeight /= 4;
            foreach (Hero member in party.Reserves)
            {
                // Images are matched to members by position, so the array must hold at least as
                // many entries as there are reserves.
                Texture img = charcterImages[memberIdx].image;
                Color color = Color.White;
                // Dead members are greyed, and the same colour also tints the ailment icon.
                if (member.IsDeadCondition()) color = Color.Gray;
                if (itemStack != null && !member.isAvailableItem(itemStack.item))
                {
                    color = Color.Gray;
                }

                string name = party.getHeroName(member.rom.guId);
                int level = member.level;
                int exp = member.exp;
                int curMaxHP = member.maxHitpoint;
                int hp = member.hitpoint;
                int curMaxMP = member.maxMagicpoint;
                int mp = member.magicpoint;
                string ailmentsOfWitch = p.gs.glossary.ailments + ": ";
                // Stays empty if none of the member's conditions appears in the filtered catalog
                // list, leaving only the label.
                string ailmentsOfWhat = "";
                Color ailmentsColor = Color.White;
                Icon.Ref icon = null;
                // A member with no conditions shows the glossary's normal term in white.
                if (member.conditionInfoDic.Count == 0)
                {
                    ailmentsOfWhat = p.gs.glossary.normal;
                    ailmentsColor = Color.White;
                }
                else
                {
                    // 通常以外の条件全てを表示しちゃうといろいろと長くなっちゃうので、
                    // とりあえず一つのみにしておく。
                    // 表示順は、catalog の条件リストの順番である。
                    foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true))
                    {
                        if (member.conditionInfoDic.ContainsKey(condition.guId))
                        {
                            ailmentsOfWhat = condition.Name;
                            ailmentsColor = condition.textColor;
                            icon = condition.icon;
                            break;
                        }
                    }
                }

                var drawingProperty = new DrawingProperty();

                float offsetX = 10;
                float offsetY = 10;
                // The portrait fills the row's left square, inset 5 pixels: with itemHeight 85 it
                // is drawn at 5,5 with a size of 75 by 75.
                var imageData = new DrawingImageParameter(img, new Vector2(offsetX / 2f, offsetY / 2f),
                    new Vector2(itemHeight - offsetX, itemHeight - offsetY), color, ImageScale);
                drawingProperty.Add(imageData);

                float scale = 0.6f;
                float topLineOffsetY = 5;

                DrawingTextParameter textData;
                // Text starts just right of the portrait square, at x 95 for itemHeight 85. Level
                // and exp values sit 60 pixels right of their labels. HP and MP start 140 pixels
                // right, with their values 40 pixels further.
                var pos = new Vector2(itemHeight + 10, topLineOffsetY);
                textData = new DrawingTextParameter(p.gs.glossary.level + ":", pos,
                    TextDrawer.HorizontalAlignment.Left, Color.White, scale);
                drawingProperty.Add(textData);
                textData = new DrawingTextParameter(level.ToString(), pos + new Vector2(60, 0),
                    TextDrawer.HorizontalAlignment.Left, Color.White, scale);
                drawingProperty.Add(textData);

                var expText = p.gs.glossary.exp + ":";
                var exPos = pos + new Vector2(0, 20);
                textData = new DrawingTextParameter(expText, exPos, TextDrawer.HorizontalAlignment.Left,
                    Color.White, scale);
                drawingProperty.Add(textData);
                exPos.X += 60;
                textData = new DrawingTextParameter(exp.ToString(), exPos, TextDrawer.HorizontalAlignment.Left,
                    Color.White, scale);
                drawingProperty.Add(textData);

                var hpPos = pos;
                hpPos.X += 140;
                textData = new DrawingTextParameter(p.gs.glossary.hp + ":", hpPos,
                    TextDrawer.HorizontalAlignment.Left, Color.White, scale);
                drawingProperty.Add(textData);
                var hpLabelPos = hpPos;
                hpLabelPos.X += 40;
                textData = new DrawingTextParameter(hp + "/" + curMaxHP, hpLabelPos,
                    TextDrawer.HorizontalAlignment.Left, Color.White, scale);
                drawingProperty.Add(textData);

                var mpPos = hpPos;
                mpPos.Y += 20;
                textData = new DrawingTextParameter(p.gs.glossary.mp + ":", mpPos,
                    TextDrawer.HorizontalAlignment.Left, Color.White, scale);
                drawingProperty.Add(textData);
                var mpLabelPos = mpPos;
                mpLabelPos.X += 40;
                textData = new DrawingTextParameter(mp + "/" + curMaxMP, mpLabelPos,
                    TextDrawer.HorizontalAlignment.Left, Color.White, scale);
                drawingProperty.Add(textData);

                var ailmentsPos = pos;
                // The ailment line is 40 pixels below the top line, and its text uses the
                // condition's colour.
                ailmentsPos.Y += 40;
                textData = new DrawingTextParameter(ailmentsOfWitch + ailmentsOfWhat, ailmentsPos,
                    TextDrawer.HorizontalAlignment.Left, ailmentsColor, scale);
                drawingProperty.Add(textData);

                if (icon != null)
                {
                    var iconPos = ailmentsPos;
                    // The icon is a 32 by 32 chip drawn at half scale, 80 pixels right of where
                    // the ailment text starts.
                    iconPos.X += 80;
                    var chipImageData = new DrawingChipImageParameter(Graphics.GetIconImgId(icon.guId), iconPos,
                        new Vector2(icon.x, icon.y), new Vector2(32, 32), color, 0.5f);
                    drawingProperty.Add(chipImageData);
                }

                var namePos = ailmentsPos;
                namePos.X += 40;
                namePos.Y += 15;
                // Scale changes only after all other texts are added, so only the name grows to
                // 0.8, and only when everything fits on one page.
                if (pageAreaHeight == 0)
                    scale = 0.8f;
                textData = new DrawingTextParameter(name, namePos, TextDrawer.HorizontalAlignment.Left,
                    Color.White, scale);
                drawingProperty.Add(textData);
                statusDigestDataList.Add(drawingProperty);

                ++memberIdx;
            }

            // Touch areas depend on itemHeight and the row count, so they are rebuilt after every
            // row rebuild.
            CreateTouchCollider();
        }

        /// <summary>
        /// Row colliders cover innerWidth by Row rows of itemHeight, starting at the content
        /// top-left and below the header when one is shown. When all rows fit on one page, the page
        /// strip is given zero pages. Otherwise it is a 25-pixel band just under the rows, with its
        /// y measured from the content top and contentsPos passed separately.
        /// </summary>
        private void CreateTouchCollider()
        {
            var innerSize = maxWindowSize;
            innerSize.X -= p.window.paddingLeft + p.window.paddingRight;
            innerSize.Y -= p.window.paddingTop + p.window.paddingBottom;

            var contentsPos = new Vector2(windowPos.X - innerSize.X * 0.5f, windowPos.Y - innerSize.Y * 0.5f);
            var vec2 = new SharpKmyMath.Vector2(contentsPos.X, contentsPos.Y);
            if (Sentence != string.Empty)
            {
                vec2.y += TEXT_OFFSET_Y;
            }

            var vec22 = new SharpKmyMath.Vector2(innerWidth, itemHeight * singleColumnPageSelector.Row);
            touchCollider.CreateColliders(vec2, vec22, singleColumnPageSelector.Row);
            // Here the page count is rounded up from the built rows rather than from the image
            // array.
            int pageRowMax = statusDigestDataList.Count / singleColumnPageSelector.Row;
            if (statusDigestDataList.Count % singleColumnPageSelector.Row != 0)
                pageRowMax++;
            if (pageRowMax < 2)
            {
                windowPageDrawer.Initialize(0, vec2, vec22, new SharpKmyMath.Vector2(contentsPos.X, contentsPos.Y));
            }
            else
            {
                vec2.y = 0;
                if (Sentence != string.Empty)
                {
                    vec2.y += TEXT_OFFSET_Y;
                }

                vec2.y += vec22.y;
                vec22.x = innerWidth;
                vec22.y = 25;
                windowPageDrawer.Initialize(pageRowMax, vec2, vec22, new SharpKmyMath.Vector2(contentsPos.X, contentsPos.Y));
            }
        }

        private void DrawStatus()
        {
            // Nothing is drawn unless the window is fully shown.
            if (windowState != WindowState.SHOW_WINDOW)
            {
                return;
            }

            // itemHeight is recomputed each frame with the same formula as in CreateMemberData,
            // except that the page count comes from the built rows.
            var pageAreaHeight = 0;
            var pageCount = statusDigestDataList.Count / singleColumnPageSelector.Row;
            if (statusDigestDataList.Count % singleColumnPageSelector.Row != 0)
                pageCount++;

            if (pageCount >= 2)
                pageAreaHeight = 25;
            itemHeight = innerHeight;
            if (Sentence != string.Empty)
            {
                itemHeight -= 32;
            }

            itemHeight -= pageAreaHeight;
            itemHeight /= 4;
            var pos = new Vector2(0, 0);
            var size = new Vector2(innerWidth, itemHeight);

            if (Sentence != string.Empty)
            {
                // The header is white with its RGB scaled by the window alpha, so it fades along
                // with the window.
                var alpha = color.A / 255.0f;
                var textColor = new Color((byte)(Color.White.R * alpha), (byte)(Color.White.G * alpha),
                    (byte)(Color.White.B * alpha), color.A);
                p.textDrawer.DrawStringSoloColor(Sentence, pos, 0, TextDrawer.HorizontalAlignment.Left, textColor);
                pos.Y += TEXT_OFFSET_Y;
            }

            // First index of the current page: Row 4 and Selected 6 give i = 4, so slots for
            // members 4 to 7 are drawn.
            var i = singleColumnPageSelector.Row * (Selected / singleColumnPageSelector.Row);
            for (var j = 0; j < singleColumnPageSelector.Row; j++)
            {
                // Boxes are inset by one pixel on every side, and the offsets are undone before
                // the row content is drawn.
                pos.X++;
                pos.Y++;
                size.X -= 2;
                size.Y -= 2;
                if (i < statusDigestDataList.Count)
                    p.unselBox.Draw(pos, size);
                // The blinking cursor shows only while the window is unlocked and in use; the
                // SelectingIndex box shows whenever the window is unlocked.
                if (Selected % singleColumnPageSelector.Row == j && !locked && IsUsing)
                    p.selBox.Draw(pos, size, blinker.getColor());
                if (i == SelectingIndex && !locked)
                {
                    p.selBox.Draw(pos, size, Color.White);
                }

                pos.X--;
                pos.Y--;
                size.X += 2;
                size.Y += 2;
                if (i < statusDigestDataList.Count)
                {
                    // Content is drawn by kind, images first and text last, so text sits on top.
                    DrawingProperty drawingProperty = statusDigestDataList[i];
                    foreach (var imageData in drawingProperty.ImageData)
                    {
                        DrawImage(imageData, pos);
                    }

                    foreach (var chipImageData in drawingProperty.ChipImageData)
                    {
                        if (chipImageData.ChipImageId == null)
                        {
                            continue;
                        }

                        Graphics.DrawChipImageWithScale(chipImageData, pos);
                    }

                    foreach (var fillRectData in drawingProperty.FillRectData)
                    {
                        DrawFillRect(fillRectData, pos);
                    }

                    foreach (var textData in drawingProperty.TextData)
                    {
                        DrawText(textData, pos);
                    }
                }

                // pos and size are back to the row's full box here, so pos.Y advances by exactly
                // itemHeight.
                pos.Y += size.Y;
                i++;
            }

            int page = Selected / singleColumnPageSelector.Row;

            windowPageDrawer.Draw(color, page);
        }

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

            var outRect = new Rectangle((int)pos.X, (int)pos.Y, (int)area.X, (int)area.Y);

            // The source crop is area times ImageScale, centred horizontally and then shifted 15
            // pixels right, and placed vertically at a third of the spare height minus 10. For
            // example, a 256 by 256 image with area 75 gives a 150 by 150 crop at x 68, y 25.
            var rect = new Rectangle(0, 0, (int)(area.X * scale), (int)(area.Y * scale));
            rect.X = (Graphics.GetImageWidth(imageId) - rect.Width) / 2 + 15;
            rect.Y = (Graphics.GetImageHeight(imageId) - rect.Height) / 3 - 10;
            // RGB and alpha are all scaled by the window alpha, so the portrait fades together
            // with the window.
            var alpha = color.A / 255.0f;
            var textColor = new Color((byte)(imageData.Color.R * alpha), (byte)(imageData.Color.G * alpha),
                (byte)(imageData.Color.B * alpha),
                (byte)(imageData.Color.A * alpha));

            Graphics.DrawImage(imageId, outRect, rect, textColor);
        }

        private void DrawFillRect(DrawingFillRectParamter fillRectData, Vector2 pos)
        {
            pos += fillRectData.Pos;
            var alpha = color.A / 255.0f;
            var rgba = fillRectData.Rgba;
            Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y,
                (byte)(rgba.Red * alpha), (byte)(rgba.Green * alpha), (byte)(rgba.Blue * alpha),
                (byte)(rgba.Alpha * alpha));
        }

        private void DrawText(DrawingTextParameter textData, Vector2 pos)
        {
            pos += textData.Pos;
            var alpha = color.A / 255.0f;
            var textColor = new Color((byte)(textData.Color.R * alpha), (byte)(textData.Color.G * alpha),
                (byte)(textData.Color.B * alpha), (byte)(textData.Color.A * alpha));
            p.textDrawer.DrawStringSoloColor(textData.Text, pos, 0, textData.HorizontalAlignment,
                textColor, textData.Scale);
        }

        /// <summary>
        /// Per-row draw list grouped by kind, with positions relative to the row's top-left; the
        /// Add overloads route each parameter to its list by type.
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
