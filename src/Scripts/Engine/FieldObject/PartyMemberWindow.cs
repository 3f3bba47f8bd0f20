/*
 * Shows the party as a paged list of status panels, at most four per page, and turns key and touch
 * input into a chosen member index. CreateMemberData builds one DrawingProperty per hero
 * (portrait, level, experience, HP, MP, ailment, name), each laid out relative to its row's
 * top-left. CreateTouchCollider then places the row colliders and the page strip over that same
 * area, and DrawStatus replays the current page's entries every frame. Selected lives in the
 * SingleColumnPageSelector, which CreateMemberData re-initializes on each rebuild. Result stays -1
 * until a decide key or a second tap on the selected row sets it, and Show and Unlock reset it to
 * -1.
 */
using Mellero.Common;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Resource;
using Mellero.Common.Rom;
using System.Collections.Generic;
using Xna = Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    class PartyMemberWindow : CommonWindow
    {
        /// <summary>
        /// Passed to each portrait's DrawingImageParameter. DrawImage reads a source rectangle this
        /// many times larger than the destination, so a 75-pixel slot samples a 150-pixel crop.
        /// </summary>
        private static readonly float ImageScale = 2f;
        /// <summary>
        /// Vertical space in pixels taken by the heading sentence: DrawStatus moves the rows down
        /// by it, and CreateTouchCollider moves the colliders down by it.
        /// </summary>
        private const int TEXT_OFFSET_Y = 35;

        /// <summary>
        /// Setting the heading rebuilds every entry, because an empty or non-empty heading changes
        /// the row height and collider offsets that CreateMemberData computes.
        /// </summary>
        internal string Sentence { private get { return sentence; }
            set
            {
                sentence = value;
                statusDigestDataList.Clear();
                CreateMemberData();
            }
        }
        string sentence = string.Empty;

        /// <summary>
        /// Index of the member confirmed by the player, or -1 while nothing has been confirmed.
        /// </summary>
        internal int Result { get; set; }
        /// <summary>
        /// Forwarded to the page selector, so the page and row are derived from it: page = Selected
        /// / Row, and row within the page = Selected % Row.
        /// </summary>
        internal int Selected { get { return singleColumnPageSelector.Selected; } set { singleColumnPageSelector.Selected = value; } }
        /// <summary>
        /// Height of one row slot, set by CreateMemberData and recomputed by every DrawStatus from
        /// innerHeight. It is always a quarter of the list area, even when fewer than four rows are
        /// used.
        /// </summary>
        int itemHeight = 0;

        /// <summary>
        /// Index of a member to mark with a steady white box, separate from the blinking cursor;
        /// Show sets it to -1, which marks none.
        /// </summary>
        internal int SelectingIndex { get; set; }

        /// <summary>
        /// Gates all keyboard and touch handling and the blinking cursor; while false the window
        /// only displays.
        /// </summary>
        internal bool IsUsing { get; set; }

        /// <summary>
        /// One entry per hero in party order. It is rebuilt by ReCreateMemberData and cleared on
        /// Hide.
        /// </summary>
        List<DrawingProperty> statusDigestDataList = new List<DrawingProperty>();

        private SingleColumnPageSelector singleColumnPageSelector = new SingleColumnPageSelector(0, 0);
        /// <summary>
        /// Cursor tint alternating between white and half-transparent grey, advanced once per
        /// UpdateCallback.
        /// </summary>
        Blinker blinker = new Blinker(Xna.Color.White, new Xna.Color(0.5f, 0.5f, 0.5f, 0.5f), 30);

        /// <summary>
        /// Per-row hit areas over the list; the index it returns is fed straight to the selector as
        /// a target row.
        /// </summary>
        private TouchColliders4Row touchCollider = new TouchColliders4Row();
        /// <summary>
        /// Covers the whole inner content area; IsTouchDown uses it to report any touch on the
        /// list.
        /// </summary>
        private TouchRectCollider touchRectCollider;
        private WindowPageDrawer windowPageDrawer;

        /// <summary>
        /// Deferred draw list for one member. Positions are offsets from the row's top-left, and
        /// DrawStatus adds the row offset when replaying them in this order: images, chip images,
        /// fill rectangles, text.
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

            public void Add(DrawingImageParameter imageData) { ImageData.Add(imageData); }
            public void Add(DrawingChipImageParameter chipImageData) { ChipImageData.Add(chipImageData); }
            public void Add(DrawingFillRectParamter fillRectData) { FillRectData.Add(fillRectData); }
            public void Add(DrawingTextParameter textData) { TextData.Add(textData); }
        }

        internal PartyMemberWindow()
        {
            Result = -1;
            Selected = 0;
            itemHeight = 0;
        }

        public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            base.Initialize(pset, x, y, maxWidth, maxHeight);

            // タッチコライダを作る
            Xna.Vector2 baseMaxSize = maxWindowSize;
            // windowPos is treated as the window centre: subtracting half of the padded-in size
            // gives the content area's top-left, which anchors the whole-content collider.
            baseMaxSize.X -= p.window.paddingLeft + p.window.paddingRight;
            baseMaxSize.Y -= p.window.paddingTop + p.window.paddingBottom;
            Xna.Vector2 listBaseOffset = new Xna.Vector2(windowPos.X - baseMaxSize.X * 0.5f, windowPos.Y - baseMaxSize.Y * 0.5f);
            SharpKmyMath.Vector2 touchRectBaseOffset = new SharpKmyMath.Vector2(listBaseOffset.X, listBaseOffset.Y);
            touchRectCollider = new TouchRectCollider(touchRectBaseOffset, new SharpKmyMath.Vector2(innerWidth, innerHeight));

            // Writes the field rather than the property, so no entries are built here; Show builds
            // them.
            sentence = p.gs.glossary.member_party;

            windowPageDrawer = new WindowPageDrawer(pset.pageImgId);
        }

        internal override void Show()
        {
            base.Show();
            Result = -1;

            // The selection is reset to the first member only when the system cursor setting is
            // LEFT; otherwise the previous selection is kept across openings.
            if (p.owner.Parent.owner.data.system.cursorPosition == SystemData.CursorPosition.LEFT)
                Selected = 0;

            // Entries are rebuilt on every opening, so changes to HP, MP, ailments or party made
            // while hidden are shown.
            ReCreateMemberData();
            SelectingIndex = -1;
        }

        internal override void Hide()
        {
            base.Hide();

            statusDigestDataList.Clear();
        }

        internal override void Unlock()
        {
            base.Unlock();

            // Clearing Result on unlock keeps a decision made before locking from being read
            // again, and the rebuild picks up any data changed meanwhile.
            Result = -1;

            ReCreateMemberData();
        }

        internal override void Resize()
        {
            base.Resize();

            // Only the height is recomputed: the full vertical size minus top and bottom padding,
            // which CreateMemberData and DrawStatus divide into rows.
            innerHeight = (int)maxWindowSize.Y - p.window.paddingTop - p.window.paddingBottom;
        }

        internal override void UpdateCallback()
        {
            // Movement runs before the decide check, so a decision in the same frame takes the
            // already moved selection. Touch runs last and can overwrite Result.
            ProcSelectMember();
            ProcDecideAndCancel();
            blinker.update();

            // タッチ入力
            UpdateTouch();
        }

        internal override void DrawCallback()
        {
            DrawStatus();
        }

        void ProcDecideAndCancel()
        {
            if (!IsUsing)
                return;

            // Result keeps this value until Show or Unlock resets it; repeated presses write the
            // same index again.
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
                Result = Selected;
        }

        void ProcSelectMember()
        {
            if (!IsUsing)
                return;

            // Snapshot taken so the select sound plays only when a key actually changed Selected.
            int latestSelected = Selected;

            if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU))
                MoveUp();
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
                MoveDown();
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU))
                MoveRight();
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU))
                MoveLeft();

            // 選択カーソル移動時SE再生
            if (latestSelected != Selected)
                Audio.PlaySound(p.owner.Parent.owner.se.select);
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
            singleColumnPageSelector.MoveRight();
        }

        private void MoveRight()
        {
            singleColumnPageSelector.MoveLeft();
        }

        private void UpdateTouch()
        {
            if (!IsUsing)
                return;

            // 押されていたらマス目選択
            if (Touch.IsDown())
            {
                int latestSelected = Selected;
                // -2 means no row was hit; any other value is passed to the selector as the target
                // row.
                int idx = touchCollider.IsTouchingAny(Touch.GetTouchPosition(0));
                if (idx != -2)
                {
                    singleColumnPageSelector.Go2TargetRowNotClamp(idx);
                    // Tapping the row that is already selected confirms it, while tapping another
                    // row only moves the cursor and plays the select sound. The return skips the
                    // page strip for this frame.
                    if (Selected == latestSelected)
                    {
                        Result = Selected;
                    }
                    else
                    {
                        // 選択カーソル移動時SE再生
                        Audio.PlaySound(p.owner.Parent.owner.se.select);
                    }
                    return;
                }
            }

            // ページをタッチしていたら
            int currentPage = Selected / singleColumnPageSelector.Row;
            int idxPage = windowPageDrawer.Update(currentPage);
            if (idxPage != -2)
            {
                int latestSelected = Selected;
                // Moving the selector to another column switches the displayed page.
                singleColumnPageSelector.Go2TargetColumn(idxPage);

                // 選択カーソル移動時SE再生
                if (Selected != latestSelected)
                {
                    Audio.PlaySound(p.owner.Parent.owner.se.select);
                }
                return;
            }
        }

        internal bool IsTouchDown()
        {
            // True only while a touch is down and it lands inside the content rectangle built in
            // Initialize or on the page strip.
            if (Touch.IsDown())
            {
                if (touchRectCollider.IsTouching(Touch.GetTouchPosition(0)) != -2)
                    return true;

                if (windowPageDrawer.IsTouching())
                    return true;

                return false;
            }

            return false;
        }

        internal void ReCreateMemberData()
        {
            // Cleared first because CreateMemberData only appends.
            statusDigestDataList.Clear();

            CreateMemberData();
        }

        void CreateMemberData()
        {
            // Rebuilds from live game data with the party portraits. No item stack is passed, so
            // only dead heroes are greyed.
            CreateMemberData(p.owner.Parent.owner.data, p.owner.Res.partyChars, null);
        }

        void CreateMemberData(GameDataManager gamedata, ImageInstance[] charcterImages, Party.ItemStack itemStack = null)
        {
            if (gamedata == null)
                return;

            Party party = gamedata.party;
            // Rows per page equal the party size capped at four, with a floor of one, so an empty
            // party still gives a non-zero Row, which is used as a divisor in paging and drawing.
            int nRow = 4;
            if (party.PlayerCount < 4)
            {
                nRow = party.PlayerCount;
                if (nRow == 0) nRow = 1;
            }
            singleColumnPageSelector.Initialize(party.PlayerCount, nRow);

            int nCharacter = 0;
            // Row height is the inner height minus 32 for the heading and 25 for the page strip,
            // split in four. For example, innerHeight 400 with a heading and 6 heroes (2 pages)
            // gives (400 - 32 - 25) / 4 = 85 with integer division.
            itemHeight = innerHeight;
            if (Sentence != string.Empty)
                itemHeight -= 32;

            int windowPageHeight = 0;
            // Ceiling division: 6 members over 4 rows is 1 remainder 2, so 2 pages. A page strip
            // is reserved only from 2 pages up.
            int maxPage = singleColumnPageSelector.ItemAmount / singleColumnPageSelector.Row;
            if ((singleColumnPageSelector.ItemAmount % singleColumnPageSelector.Row) != 0)
                maxPage++;
            if (maxPage >= 2)
                windowPageHeight = 25;
            itemHeight -= windowPageHeight;

            itemHeight /= 4;
            foreach (Hero hero in party.Players)
            {
                Texture image = null;
                // Portraits pair with heroes by position, and heroes beyond the image array reuse
                // the first image.
                if (nCharacter < charcterImages.Length)
                {
                    image = charcterImages[nCharacter].image;
                }
                else
                {
                    image = charcterImages[0].image;
                }

                // Grey marks a dead hero, or one that cannot use the given item. This tint applies
                // to the portrait and ailment icon only.
                Xna.Color dispColor = hero.IsDeadCondition() ? Xna.Color.Gray : Xna.Color.White;
                if (itemStack != null && !hero.isAvailableItem(itemStack.item))
                    dispColor = Xna.Color.Gray;

                string name = party.getHeroName(hero.rom.guId);
                int level = hero.level;
                int nowExp = hero.exp;
                int maxHP = hero.maxHitpoint;
                int nowHP = hero.hitpoint;
                int maxMP = hero.maxMagicpoint;
                int nowMP = hero.magicpoint;

                // 状態
                string ailmentsWord = p.gs.glossary.ailments + ": ";
                string ailments = "";
                Xna.Color condColor = Xna.Color.White;
                Icon.Ref icon = null;
                // With no active condition, the glossary's normal word shows in white. Otherwise
                // the first catalog condition the hero has wins, so catalog order decides which
                // ailment shows when several are active.
                if (hero.conditionInfoDic.Count == 0)
                {
                    ailments = p.gs.glossary.normal;
                    condColor = Xna.Color.White;
                }
                else
                {
                    foreach (Condition cond in Catalog.sInstance.getFilteredItemList(typeof(Condition)))
                    {
                        if (hero.conditionInfoDic.ContainsKey(cond.guId))
                        {
                            ailments = cond.Name;
                            condColor = cond.textColor;
                            icon = cond.icon;
                            break;
                        }
                    }
                }

                DrawingProperty prop = new DrawingProperty();

                // IMG PARAM
                float imgWidthPadding = 10;
                // The portrait fills a square of the row height minus 10 pixels, inset 5 on each
                // side; for example, itemHeight 85 gives a 75-pixel square at (5, 5).
                DrawingImageParameter imageParam = new DrawingImageParameter(image, new Xna.Vector2(imgWidthPadding * 0.5f, imgWidthPadding * 0.5f), new Xna.Vector2(itemHeight - imgWidthPadding, itemHeight - imgWidthPadding), dispColor, ImageScale);
                prop.Add(imageParam);

                // TEXT PARAM
                float paramScale = 0.6f;
                // Text columns start 10 pixels right of the square portrait. Labels and values sit
                // 60 apart, and lines are 20 apart: level at y 5, experience at y 25.
                float paramOffsetY = 5;

                // LEVEL
                prop.Add(new DrawingTextParameter(p.gs.glossary.level + ":", new Xna.Vector2(itemHeight + 10, paramOffsetY), TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));
                prop.Add(new DrawingTextParameter(level.ToString(), new Xna.Vector2(itemHeight + 10 + 60, paramOffsetY), TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));

                // EXP
                prop.Add(new DrawingTextParameter(p.gs.glossary.exp + ":", new Xna.Vector2(itemHeight + 10, paramOffsetY + 20), TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));
                prop.Add(new DrawingTextParameter(nowExp.ToString(), new Xna.Vector2(itemHeight + 10 + 60, paramOffsetY + 20), TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));

                // HP
                Xna.Vector2 hpLabelXY = new Xna.Vector2(itemHeight + 10, paramOffsetY);
                // HP and MP form a second column 140 pixels further right, with each value 40
                // after its label.
                hpLabelXY.X += 140;
                prop.Add(new DrawingTextParameter(p.gs.glossary.hp + ":", hpLabelXY, TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));
                Xna.Vector2 hpXY = hpLabelXY;
                hpXY.X += 40;
                prop.Add(new DrawingTextParameter(nowHP.ToString() + "/" + maxHP.ToString(), hpXY, TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));

                // MP
                Xna.Vector2 mpLabelXY = hpLabelXY;
                mpLabelXY.Y += 20;
                prop.Add(new DrawingTextParameter(p.gs.glossary.mp + ":", mpLabelXY, TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));
                Xna.Vector2 mpXY = mpLabelXY;
                mpXY.X += 40;
                prop.Add(new DrawingTextParameter(nowMP.ToString() + "/" + maxMP.ToString(), mpXY, TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));

                // STATUS
                Xna.Vector2 ailmentsOffset = new Xna.Vector2(itemHeight + 10, paramOffsetY);
                // The ailment line sits at y 45, below level and experience. Its icon, when
                // present, sits 80 pixels further right at half of a 32-pixel chip.
                ailmentsOffset.Y += 40;
                prop.Add(new DrawingTextParameter(ailmentsWord + ailments, ailmentsOffset, TextDrawer.HorizontalAlignment.Left, condColor, paramScale));

                // STATUS ICON
                if (icon != null)
                {
                    Xna.Vector2 iconOffset = ailmentsOffset;
                    iconOffset.X += 80;
                    DrawingChipImageParameter condIcon = new DrawingChipImageParameter(Graphics.GetIconImgId(icon.guId), iconOffset, new Xna.Vector2(icon.x, icon.y), new Xna.Vector2(32, 32), dispColor, 0.5f);
                    prop.Add(condIcon);
                }

                // HERO NAME
                Xna.Vector2 nameOffset = ailmentsOffset;
                // The name goes 40 right of and 15 below the ailment line. Its scale rises from
                // 0.6 to 0.8 only when no page strip takes space.
                nameOffset.X += 40;
                nameOffset.Y += 15;
                if (windowPageHeight == 0)
                    paramScale = 0.8f;
                prop.Add(new DrawingTextParameter(name, nameOffset, TextDrawer.HorizontalAlignment.Left, Xna.Color.White, paramScale));

                statusDigestDataList.Add(prop);
                nCharacter++;
            }

            // Colliders depend on the itemHeight and row count just computed, so they are rebuilt
            // after every data rebuild.
            CreateTouchCollider();
        }

        void CreateTouchCollider()
        {
            // タッチコライダを更新・作成
            Xna.Vector2 baseMaxSize = maxWindowSize;
            baseMaxSize.X -= p.window.paddingLeft + p.window.paddingRight;
            baseMaxSize.Y -= p.window.paddingTop + p.window.paddingBottom;
            Xna.Vector2 listBaseOffset = new Xna.Vector2(windowPos.X - baseMaxSize.X * 0.5f, windowPos.Y - baseMaxSize.Y * 0.5f);
            SharpKmyMath.Vector2 touchBaseOffset = new SharpKmyMath.Vector2(listBaseOffset.X, listBaseOffset.Y);

            // コライダ作成
            if (Sentence != string.Empty)
                touchBaseOffset.y += TEXT_OFFSET_Y;
            // Row colliders start below the heading and span Row slots of itemHeight; for example,
            // 4 rows of 85 give a 340-pixel-tall area split in four.
            SharpKmyMath.Vector2 touchSize = new SharpKmyMath.Vector2(innerWidth, itemHeight * singleColumnPageSelector.Row);
            touchCollider.CreateColliders(touchBaseOffset, touchSize, singleColumnPageSelector.Row);

            int maxPage = statusDigestDataList.Count / singleColumnPageSelector.Row;
            if ((statusDigestDataList.Count % singleColumnPageSelector.Row) != 0)
                maxPage++;
            if (maxPage < 2)
            {
                // With one page, a page size of 0 keeps the page drawer from drawing or reacting,
                // since both need at least 2 pages.
                windowPageDrawer.Initialize(0, touchBaseOffset, touchSize, new SharpKmyMath.Vector2(listBaseOffset.X, listBaseOffset.Y));
            }
            else
            {
                // For several pages, the strip's position is rebuilt relative to the content
                // top-left: heading offset plus list height, 25 pixels tall. The absolute origin
                // is passed separately as the collision offset; for example, a heading and a
                // 340-pixel list put the strip at y 375.
                touchBaseOffset.y = 0;
                if (Sentence != string.Empty)
                    touchBaseOffset.y += TEXT_OFFSET_Y;
                touchBaseOffset.y += touchSize.y;
                touchSize.x = innerWidth;
                touchSize.y = 25;
                windowPageDrawer.Initialize(maxPage, touchBaseOffset, touchSize, new SharpKmyMath.Vector2(listBaseOffset.X, listBaseOffset.Y));
            }
        }

        void DrawStatus()
        {
            // Only the SHOW_WINDOW state draws anything.
            if (windowState != WindowState.SHOW_WINDOW)
                return;

            int windowPageHeight = 0;
            int maxPage = statusDigestDataList.Count / singleColumnPageSelector.Row;
            if ((statusDigestDataList.Count % singleColumnPageSelector.Row) != 0)
                maxPage++;
            if (maxPage >= 2)
                windowPageHeight = 25;

            // Uses the same formula as CreateMemberData, so a Resize between rebuilds is reflected
            // in drawing.
            itemHeight = innerHeight;
            if (Sentence != string.Empty)
                itemHeight -= 32;
            itemHeight -= windowPageHeight;
            itemHeight /= 4;

            Xna.Vector2 drawOffset = new Xna.Vector2(0, 0);
            Xna.Vector2 drawSize = new Xna.Vector2(innerWidth, itemHeight);

            if (Sentence != string.Empty)
            {
                // The heading is white scaled by the window alpha, with RGB premultiplied, so it
                // fades with the window.
                float alpha = color.A / 255.0f;
                Xna.Color drawingColor = new Xna.Color((byte)(Xna.Color.White.R * alpha), (byte)(Xna.Color.White.G * alpha), (byte)(Xna.Color.White.B * alpha), color.A);
                p.textDrawer.DrawStringSoloColor(Sentence, drawOffset, 0, TextDrawer.HorizontalAlignment.Left, drawingColor);
                drawOffset.Y += TEXT_OFFSET_Y;
            }

            // 描画用に現在のページの先頭を取得しておく
            int drawIdx = singleColumnPageSelector.Row * (Selected / singleColumnPageSelector.Row);
            for (int i = 0; i < singleColumnPageSelector.Row; i++)
            {
                // カーソル画像は１ドット大きめに描画
                drawOffset.X++;
                drawOffset.Y++;
                drawSize.X -= 2;
                drawSize.Y -= 2;
                // Empty slots on a partial last page get no background box.
                if (drawIdx < statusDigestDataList.Count)
                    p.unselBox.Draw(drawOffset, drawSize);
                // The blinking cursor shows only on the selected row while the window is active
                // and unlocked. SelectingIndex adds a steady white box on its member when that
                // member is on this page.
                if (((Selected % singleColumnPageSelector.Row) == i) && !locked && IsUsing)
                    p.selBox.Draw(drawOffset, drawSize, blinker.getColor());
                if (drawIdx == SelectingIndex && !locked)
                {
                    p.selBox.Draw(drawOffset, drawSize, Xna.Color.White);
                }

                // カーソル画像を元のサイズに戻す
                drawOffset.X--;
                drawOffset.Y--;
                drawSize.X += 2;
                drawSize.Y += 2;

                if (drawIdx < statusDigestDataList.Count)
                {
                    // 描画
                    DrawingProperty drawingData = statusDigestDataList[drawIdx];
                    // Entries are drawn from the slot's unshrunk top-left, and each element adds
                    // its own offset.
                    foreach (DrawingImageParameter imageData in drawingData.ImageData)
                        DrawImage(imageData, drawOffset);
                    foreach (DrawingChipImageParameter chipImageData in drawingData.ChipImageData)
                    {
                        if (chipImageData.ChipImageId == null)
                            continue;
                        Graphics.DrawChipImageWithScale(chipImageData, drawOffset);
                    }
                    foreach (DrawingFillRectParamter fillRectData in drawingData.FillRectData)
                        DrawFillRect(fillRectData, drawOffset);
                    foreach (DrawingTextParameter textData in drawingData.TextData)
                        DrawText(textData, drawOffset);
                }

                // Advances by one row height, since drawSize.Y is back to itemHeight here.
                drawOffset.Y += drawSize.Y;
                drawIdx++;
            }

            int currentPage = Selected / singleColumnPageSelector.Row;
            windowPageDrawer.Draw(color, currentPage);
        }

        void DrawImage(DrawingImageParameter imageData, Xna.Vector2 pos)
        {
            Texture imageId = imageData.ImageId;
            Xna.Vector2 area = imageData.Area;
            float scale = imageData.Scale;

            if (imageId == null)
                return;

            pos += imageData.Pos;
            Xna.Rectangle dstRect = new Xna.Rectangle((int)pos.X, (int)pos.Y, (int)area.X, (int)area.Y);
            // The source is the destination size times scale, centred horizontally then moved 15
            // right, and placed at a third of the spare height minus 10. For example, a 256-wide
            // image with area 75 and scale 2 gives a 150-wide source at x 68.
            Xna.Rectangle srcRect = new Xna.Rectangle(0, 0, (int)(area.X * scale), (int)(area.Y * scale));
            srcRect.X = (Graphics.GetImageWidth(imageId) - srcRect.Width) / 2 + 15;
            srcRect.Y = ((Graphics.GetImageHeight(imageId) - srcRect.Height) / 3) - 10;

            // Every channel, alpha included, is multiplied by the window alpha, so the element
            // fades with the window.
            float alpha = color.A / 255f;
            Xna.Color drawingColor = new Xna.Color((byte)(imageData.Color.R * alpha), (byte)(imageData.Color.G * alpha), (byte)(imageData.Color.B * alpha), (byte)(imageData.Color.A * alpha));
            Graphics.DrawImage(imageId, dstRect, srcRect, drawingColor, Graphics.BlendTypes.BLEND_ALPHA);
        }

        void DrawFillRect(DrawingFillRectParamter fillRectData, Xna.Vector2 pos)
        {
            pos += fillRectData.Pos;

            float alpha = color.A / 255f;
            var rgba = fillRectData.Rgba;
            Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y, (byte)(rgba.Red * alpha), (byte)(rgba.Green * alpha), (byte)(rgba.Blue * alpha), (byte)(rgba.Alpha * alpha), Graphics.BlendTypes.BLEND_ALPHA);
        }

        void DrawText(DrawingTextParameter textData, Xna.Vector2 pos)
        {
            pos += textData.Pos;
            float alpha = color.A / 255f;
            Xna.Color drawingColor = new Xna.Color((byte)(textData.Color.R * alpha), (byte)(textData.Color.G * alpha), (byte)(textData.Color.B * alpha), (byte)(textData.Color.A * alpha));
            p.textDrawer.DrawStringSoloColor(textData.Text, pos, 0, textData.HorizontalAlignment, drawingColor, textData.Scale);
        }
    }
}
