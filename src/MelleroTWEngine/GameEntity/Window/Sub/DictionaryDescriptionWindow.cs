/*
 * Builds and draws a detail panel for one cast: its name, description, a few skill and drop-item
 * names, five stats and its face image. ReCreateDictionryDescription turns a Cast into a
 * DrawingProperty of positioned text and image entries, and does so only when the cast changes.
 * DrawCallback replays those entries every frame through DrawStatus, scaling every color by the
 * window's alpha. Hide clears the cached entries and the remembered cast, so the next call
 * rebuilds even for the same cast. Sentence, when set, is drawn as a heading above the panel and
 * pushes everything down.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    class DictionaryDescriptionWindow : CommonWindow
    {
        /// <summary>
        /// Heading text. An empty string means no heading, and every check compares against
        /// string.Empty.
        /// </summary>
        private string sentence = string.Empty;

        internal string Sentence
        {
            private get { return sentence; }
            set { sentence = value; }
        }
        /// <summary>
        /// Height left for the panel below the heading. It is set when a description is built:
        /// innerHeight, minus 32 when Sentence is non-empty.
        /// </summary>
        private int itemHeight;
        /// <summary>
        /// Cached drawing entries for the current cast. CreateDictionryDescription replaces them as
        /// a whole, and DrawStatus replays them each frame.
        /// </summary>
        private DrawingProperty dictionaryDrwingData = new DrawingProperty();
        private const int TEXT_OFFSET_Y = 35;
        private const int VIEW_COUNT = 4;
        /// <summary>
        /// Cast whose entries are cached, compared by reference so that
        /// ReCreateDictionryDescription can skip rebuilding for the same cast.
        /// </summary>
        private Cast currentCast = null;

        internal DictionaryDescriptionWindow()
        {
            itemHeight = 0;
        }

        public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            base.Initialize(pset, x, y, maxWidth, maxHeight);
        }

        internal override void Show()
        {
            base.Show();
        }

        internal override void Hide()
        {
            base.Hide();
            // Resetting currentCast to null means a later request for the same cast is rebuilt
            // rather than skipped against emptied drawing data.
            sentence = string.Empty;
            dictionaryDrwingData.ClearAll();
            currentCast = null;
        }

        internal override void Unlock()
        {
            base.Unlock();
        }

        internal override void Resize()
        {
            base.Resize();
            // innerHeight comes from the maximum window height minus top and bottom padding, so
            // the layout below is sized to the fully opened window.
            innerHeight = (int)maxWindowSize.Y - p.window.paddingTop - p.window.paddingBottom;
        }

        internal override void UpdateCallback()
        {
        }

        internal override void DrawCallback()
        {
            DrawStatus();
        }

        internal void ReCreateDictionryDescription(Cast cast)
        {
            // Clearing before the rebuild matters when cast is null. In that case
            // CreateDictionryDescription returns without building anything, so the panel goes
            // empty while currentCast keeps its previous value.
            if (currentCast == cast)
            {
                return;
            }

            dictionaryDrwingData.ClearAll();
            CreateDictionryDescription(cast);
        }

        private void CreateDictionryDescription(Cast cast)
        {
            if (cast == null) { return; }

            currentCast = cast;

            // itemHeight is worked out before anything is laid out. With innerHeight 300 and a
            // heading set it becomes 268.
            itemHeight = innerHeight;
            if (Sentence != string.Empty) { itemHeight -= 32; }

            Guid face = cast.face;
            Common.Catalog catalog = p.owner.Parent.owner.catalog;
            SliceAnimationSet faceImg = catalog.getItemFromGuid(face) as SliceAnimationSet;
            Texture mask = null;

            // Only the first frame of the face animation set is used as the portrait. With no
            // matching animation set the mask stays null and DrawImage skips it.
            if(faceImg != null)
            {
                mask = faceImg.items[0].texture.getResource(null) as Texture;
            }
            
            Color maskColor = Color.White;

            string mess = cast.Name;
            string desc = cast.description;
            List<SkillInfo> skillList = new List<SkillInfo>();

            // Collection stops after the fifth entry is added. The join loop below stops at index
            // 3, or runs on to index 4 when an earlier entry had no catalog match.
            foreach (SkillInfo skill in cast.availableSkills)
            {
                skillList.Add(skill);

                if(skillList.Count > VIEW_COUNT)
                {
                    break;
                }
            }

            List<DropInfo> itemList = new List<DropInfo>();

            // Drops whose item is missing from the catalog are skipped here, so every kept entry
            // resolves to a name. Collection stops after five entries.
            foreach (DropInfo dropItem in cast.dropItems)
            {
                RomItem item = catalog.getItemFromGuid(dropItem.item);
                if (item == null) { continue; }

                itemList.Add(dropItem);

                if (itemList.Count > VIEW_COUNT)
                {
                    break;
                }
            }

            int hp = cast.HP;
            int at = cast.Power;
            int df = cast.Vitality;
            int mg = cast.Magic;
            int sp = cast.speed;

            DrawingProperty drawingData = new DrawingProperty();

            // The text is a fixed vertical stack starting at (10,10): name at y 10 at full size,
            // description at 40, skills at 80, drop items at 100. HP, attack, defense, magic and
            // speed follow at 120 to 200 in 20-pixel steps, all at 0.65 scale.
            float margin = 10;
            Vector2 pos = new Vector2(margin, margin);
            DrawingTextParameter textData  = new DrawingTextParameter(mess, pos, TextDrawer.HorizontalAlignment.Left, Color.White, 1f);
            drawingData.Add(textData);

            Vector2 descPos = pos;
            descPos.Y += 30;
            textData = new DrawingTextParameter(desc, descPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);

            Vector2 skillTextPos = descPos;
            skillTextPos.Y += 40;

            string skillText = p.gs.glossary.skill + ": ";
            // Names are joined with commas. Once three names are written and a fourth entry
            // exists, "..." is appended and the loop ends. Skills A, B, C, D give the glossary
            // label plus "A,B,C...", while exactly three give "A,B,C".
            if (skillList.Count > 0)
            {
                bool isSetName = false;
                int skillCount = 0;
                for (int j = 0; j < skillList.Count; j++)
                {
                    RomItem skill = catalog.getItemFromGuid(skillList[j].skill);
                    if (j == VIEW_COUNT - 1)
                    {
                        if (skillCount == j)
                        {
                            skillText += "...";
                            break;
                        }
                    }

                    if (isSetName && skill != null)
                    {
                        skillText += ",";
                    }

                    isSetName = false;

                    if (skill == null)
                    {
                        continue;
                    }

                    string skillName = skill.name;
                    skillText += skillName;
                    isSetName = true;
                    skillCount++;
                }
            }
            else
            {
                // An empty skill list shows the glossary word for nothing in place of names.
                skillText += p.gs.glossary.nothing;
            }

            textData = new DrawingTextParameter(skillText, skillTextPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);
            Vector2 itemTextPos = skillTextPos;
            itemTextPos.Y += 20;

            string itemText = p.gs.glossary.item + ": ";
            // Same joining rule as the skill text: up to three names, then "..." when a fourth
            // drop exists.
            if (itemList.Count > 0)
            {
                bool isSetName = false;
                int itemCount = 0;
                for (int j = 0; j < itemList.Count; j++)
                {
                    RomItem item = catalog.getItemFromGuid(itemList[j].item);
                    if (j == VIEW_COUNT - 1)
                    {
                        if (itemCount == j)
                        {
                            itemText += "...";
                            break;
                        }
                    }

                    if (isSetName && item != null)
                    {
                        itemText += ",";
                    }

                    isSetName = false;

                    if (item == null)
                    {
                        continue;
                    }

                    string itemName = item.name;
                    itemText += itemName;
                    isSetName = true;
                    itemCount++;
                }
            }
            else
            {
                itemText += p.gs.glossary.nothing;
            }

            textData = new DrawingTextParameter(itemText, itemTextPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);
            Vector2 statusPos = itemTextPos;
            statusPos.Y += 20;

            textData = new DrawingTextParameter(p.gs.glossary.hp + ": " + hp.ToString(), statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);
            statusPos.Y += 20;

            textData = new DrawingTextParameter(p.gs.glossary.attackPower + ": " + at.ToString(), statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);
            statusPos.Y += 20;

            textData = new DrawingTextParameter(p.gs.glossary.defense + ": " + df.ToString(), statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);
            statusPos.Y += 20;

            textData = new DrawingTextParameter(p.gs.glossary.magic + ": " + mg.ToString(), statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);
            statusPos.Y += 20;

            textData = new DrawingTextParameter(p.gs.glossary.speed + ": " + sp.ToString(), statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, 0.65f);
            drawingData.Add(textData);

            // The portrait is anchored at the bottom centre of the inner area, because this
            // window's DrawImage treats Pos as the image's bottom-centre.
            Vector2 maskPos = new Vector2(innerWidth* 0.5f, innerHeight);

            // The portrait box is a square whose side is the height left below the drop-item line.
            // itemTextPos.Y is 100, so innerHeight 300 gives a 200 by 200 box, which DrawImage
            // then shrinks on one axis to keep the aspect ratio.
            float maskSize = innerHeight - itemTextPos.Y;
            Vector2 maskArea = new Vector2(maskSize, maskSize);
            DrawingImageParameter maskData = new DrawingImageParameter(mask, maskPos, maskArea , maskColor, 1f);
            drawingData.Add(maskData);

            // The newly built object replaces the cached one in a single assignment, so DrawStatus
            // never sees a half-built set.
            dictionaryDrwingData = drawingData;
        }

        private void DrawStatus()
        {
            // Drawing happens only in the SHOW_WINDOW state.
            if (windowState != WindowState.SHOW_WINDOW) { return; }

            Vector2 currentPos = new Vector2(0, 0);
            Vector2 currentArea = new Vector2(innerWidth, itemHeight);

            if (Sentence != string.Empty)
            {
                // The heading uses white scaled by the window alpha, plus the window's own alpha,
                // so it fades with the window. At about half alpha each channel is about half.
                float alpha = this.color.A / 255f;

                Color c = new Color((byte)(Color.White.R * alpha), (byte)(Color.White.G * alpha), (byte)(Color.White.B * alpha), this.color.A);

                p.textDrawer.DrawStringSoloColor(Sentence, currentPos, 0, TextDrawer.HorizontalAlignment.Left, c, 1);
                currentPos.Y += TEXT_OFFSET_Y;
            }

            // Entries are drawn one pixel up and left of the inner origin, after the TEXT_OFFSET_Y
            // shift when a heading is shown.
            currentPos.X--;
            currentPos.Y--;
            currentArea.X += 2;
            currentArea.Y += 2;

            // The four kinds are drawn in a fixed order: images, chip images, filled rectangles,
            // then text. Text therefore lands on top whatever order the entries were added in.
            foreach (DrawingImageParameter imageData in dictionaryDrwingData.ImageData)
            {
                DrawImage(imageData, currentPos);
            }

            foreach (DrawingChipImageParameter chipImageData in dictionaryDrwingData.ChipImageData)
            {
                Graphics.DrawChipImageWithScale(chipImageData, currentPos);
            }

            foreach (DrawingFillRectParamter fillRectData in dictionaryDrwingData.FillRectData)
            {
                DrawFillRect(fillRectData, currentPos);
            }

            foreach (DrawingTextParameter textData in dictionaryDrwingData.TextData)
            {
                DrawText(textData, currentPos);
            }

            currentPos.Y += currentArea.Y;
        }

        /// <summary>
        /// Fits the texture into Area times Scale while keeping its aspect ratio: the longer side
        /// fills the box and the shorter shrinks. A 400 by 200 texture in a 200 by 200 box becomes
        /// 200 by 100, centred horizontally on Pos with its bottom edge at Pos.Y.
        /// </summary>
        private void DrawImage(DrawingImageParameter imageData, Vector2 pos)
        {
            Texture imageId = imageData.ImageId;
            Vector2 area = imageData.Area * imageData.Scale;
            float scale = 1;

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
            }
            else
            {
                scale = w / h;
                area.X = area.Y * scale;
            }

            Rectangle destRect = new Rectangle((int)pos.X - (int)(area.X * 0.5f), (int)pos.Y - (int)area.Y, (int)area.X , (int)area.Y );
            // The source rectangle skips the texture's first column and first two rows.
            Rectangle srcRect = new Rectangle(1, 2, Graphics.GetImageWidth(imageId) - 1, Graphics.GetImageHeight(imageId) - 2);

            float alpha = this.color.A / 255f;
            // Every channel, alpha included, is multiplied by the window alpha so the image fades
            // with the window.
            Color c = new Color((byte)(imageData.Color.R * alpha), (byte)(imageData.Color.G * alpha), (byte)(imageData.Color.B * alpha), (byte)(imageData.Color.A * alpha));

            Graphics.DrawImage(imageId, destRect, srcRect, c, 1);
        }

        private void DrawFillRect(DrawingFillRectParamter fillRectData, Vector2 pos)
        {
            // Pos is the rectangle's top-left corner, with the same window-alpha fade as the other
            // entries.
            pos += fillRectData.Pos;

            float alpha = this.color.A / 255f;
            DrawingFillRectParamter.RGBA rgba = fillRectData.Rgba;

            Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y, (byte)(rgba.Red * alpha), (byte)(rgba.Green * alpha), (byte)(rgba.Blue * alpha), (byte)(rgba.Alpha * alpha), 1);
        }

        private void DrawText(DrawingTextParameter textData,Vector2 pos)
        {
            pos += textData.Pos;

            float alpha = this.color.A / 255f;

            Color c = new Color((byte)(textData.Color.R * alpha), (byte)(textData.Color.G * alpha), (byte)(textData.Color.B * alpha), (byte)(textData.Color.A * alpha));
            p.textDrawer.DrawStringSoloColor(textData.Text, pos, 0, textData.HorizontalAlignment, c, textData.Scale);
        }

        /// <summary>
        /// Groups the panel's drawing entries into one list per kind; each Add overload picks its
        /// list by argument type.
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
