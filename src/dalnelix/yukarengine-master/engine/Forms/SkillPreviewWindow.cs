/*
 * Builds and draws a read-only preview of one hero's skills: the hero name, a colored bar under
 * it, then one row per skill with a 32x32 icon and a possibly shortened name.
 * CreatePreviewFromHero computes every position and color once and stores them as draw commands in
 * three lists. DrawCallback then replays those lists on each frame through DrawSkillPreview. The
 * lists keep their contents until the next CreatePreviewFromHero call, so the preview is rebuilt
 * only when the caller asks for it. GetContentText fits names to the row width by cutting
 * characters and adding an ellipsis.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    class SkillPreviewWindow : CommonWindow
    {
        private const string EllipsisText = "...";
        /// <summary>
        /// Draw commands filled by CreatePreviewFromHero and read by DrawSkillPreview; positions in
        /// them are offsets that are added to a zero origin at draw time.
        /// </summary>
        List<DrawingChipImageParameter> chipImageDataList = new List<DrawingChipImageParameter>();
        List<DrawingFillRectParamter> fillRectDataList = new List<DrawingFillRectParamter>();
        List<DrawingTextParameter> textDataList = new List<DrawingTextParameter>();

        internal SkillPreviewWindow()
        {

        }

        internal override void UpdateCallback()
        {
        }

        internal override void DrawCallback()
        {
            DrawSkillPreview();
        }

        private void ClearList()
        {
            chipImageDataList.Clear();
            fillRectDataList.Clear();
            textDataList.Clear();
        }

        /// <summary>
        /// Clears the previous commands, then lays out the preview from the top: name at Y=0, a
        /// 4-pixel bar at Y=35, first skill row at Y=50, and later rows 33 apart.
        /// </summary>
        internal void CreatePreviewFromHero(Hero hero, SkillList skillList)
        {
            ClearList();
            string heroName = p.owner.Parent.owner.data.party.getHeroName(((RomItem)hero.rom).guId);
            float scale = 0.9f;//heroNameスケール

            float offsetY = 0;

            // alive : dead = white : gray
            Color heroNameColor = Color.White;
            if (hero.IsDeadCondition())
            {
                heroNameColor = Color.Gray;
            }

            // heroName
            Vector2 heroNamePos = new Vector2(0, offsetY);
            DrawingTextParameter textData = new DrawingTextParameter(heroName, heroNamePos, TextDrawer.HorizontalAlignment.Left, heroNameColor, scale);
            textDataList.Add(textData);

            // “skill”
            DrawingFillRectParamter.RGBA fillRectColor = new DrawingFillRectParamter.RGBA(heroNameColor.R, heroNameColor.G, heroNameColor.B, heroNameColor.A);
            Vector2 fillRectPos = heroNamePos;
            fillRectPos.Y += 35;
            Vector2 fillRectArea = new Vector2(innerWidth, 4);
            DrawingFillRectParamter fillRectData = new DrawingFillRectParamter(fillRectColor, fillRectPos, fillRectArea);
            fillRectDataList.Add(fillRectData);

            // Icon
            Vector2 iconPos = fillRectPos;
            iconPos.Y += 15;

            // Icon 
            scale = 0.75f;
            float iconHeightMax = 33f;

            int index = 0;
            foreach (var item in hero.skills)
            {
                Color iconcolor = Color.Gray;

                // A skill is drawn white only if it can be used on the field, HP is strictly
                // greater than its HP cost and MP is at least its MP cost; an HP cost equal to
                // current HP keeps it gray.
                if (GetUsableOnField(item) && hero.hitpoint > item.option.consumptionHitpoint && hero.magicpoint >= item.option.consumptionMagicpoint)
                {
                    iconcolor = Color.White;
                }

                Texture iconTexture = null;
                // If the icon's guId is not in IconDic, the command is stored with a null texture
                // rather than skipped.
                if (skillList.IconDic.ContainsKey(item.icon.guId))
                {
                    iconTexture = skillList.IconDic[item.icon.guId];
                }

                // icon
                var iconData = new DrawingChipImageParameter(iconTexture, iconPos, new Vector2(item.icon.x, item.icon.y), new Vector2(32, 32), iconcolor);
                chipImageDataList.Add(iconData);

                // name : lead text icon size(32) * 1.25, margin y(3)
                Vector2 skillNamePos = iconPos; skillNamePos += new Vector2(40f, 3f);
                // The name starts 40 pixels right of the icon, and its available width is
                // innerWidth minus that X.
                textData = new DrawingTextParameter(GetContentText(((RomItem)item).name, (int)(innerWidth - skillNamePos.X), scale), skillNamePos, TextDrawer.HorizontalAlignment.Left, iconcolor, scale);
                textDataList.Add(textData);

                //次の行
                iconPos.Y += iconHeightMax;
                // Overflow trace with innerHeight 150: rows go at 50, 83 and 116, and after the
                // third row Y becomes 149, where 149+33 > 150. If more skills follow, that third
                // row is removed and replaced by the total-count text at Y=116, so two rows
                // remain. If the third skill is the last one, it stays and the loop just stops.
                if (iconPos.Y + iconHeightMax > innerHeight)
                {
                    // It is not last skill
                    if (index != hero.skills.Count - 1)
                    {
                        //↓を付けるスペースを作るために最終行は削除する
                        chipImageDataList.RemoveAt(chipImageDataList.Count - 1);
                        textDataList.RemoveAt(textDataList.Count - 1);

                        // 表示しきれないことを表すためにスキルの総数を表示
                        string totalText = string.Format(p.gs.glossary.skillTotal, hero.skills.Count);
                        // strPos is placed on the removed row's Y and right-aligned at innerWidth.
                        Vector2 strPos = iconPos;
                        strPos.X = innerWidth;
                        strPos.Y -= iconHeightMax;
                        textData = new DrawingTextParameter(totalText, strPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
                        textDataList.Add(textData);
                    }

                    break;
                }
                index++;
            }

            // With no skills the loop never runs, so the message sits at the first row position,
            // Y=50.
            if (hero.skills.Count == 0)
            {
                // no skill message
                var strPos = iconPos;
                var color = Color.White;
                textData = new DrawingTextParameter(GetContentText(p.gs.glossary.noSkill, (int)(innerWidth - iconPos.X), scale), strPos, TextDrawer.HorizontalAlignment.Left, color, scale);
                textDataList.Add(textData);
            }
        }

        /// <summary>
        /// Nothing is drawn unless the window is in SHOW_WINDOW. Text is drawn first, then
        /// rectangles, then chip images, so icons end up on top.
        /// </summary>
        private void DrawSkillPreview()
        {
            if (windowState != WindowState.SHOW_WINDOW)
            {
                return;
            }

            Vector2 pos = new Vector2(0, 0);

            // draw string parameters
            foreach (var textData in textDataList)
            {
                DrawText(textData, pos);
            }

            // draw fillrect parameters
            foreach (var fillRectData in fillRectDataList)
            {
                DrawFillRect(fillRectData, pos);
            }

            foreach (var chipImageData in chipImageDataList)
            {
                // ChipImageData.ChipImageId is null when no item
                if (chipImageData.ChipImageId == null )
                {
                    continue;
                }
                Graphics.DrawChipImage(chipImageData, pos);
            }
        }

        private void DrawChipImage(DrawingChipImageParameter chipImageData, Vector2 pos)
        {
            // ChipImageData.ChipImageId is null when no item
            if (chipImageData.ChipImageId == null)
            {
                return;
            }
            pos += chipImageData.Pos;
            Graphics.DrawChipImage(chipImageData.ChipImageId, (int)pos.X, (int)pos.Y, (int)chipImageData.SrcChip.X, (int)chipImageData.SrcChip.Y, chipImageData.Color.R, chipImageData.Color.G, chipImageData.Color.B, chipImageData.Color.A);
        }

        private void DrawFillRect(DrawingFillRectParamter fillRectData, Vector2 pos)
        {
            pos += fillRectData.Pos;
            var color = fillRectData.Rgba;

            Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y, color.Red, color.Green, color.Blue, color.Alpha);
        }

        private void DrawText(DrawingTextParameter textData, Vector2 pos)
        {
            pos += textData.Pos;
            p.textDrawer.DrawStringSoloColor(textData.Text, pos, 0, textData.HorizontalAlignment, textData.Color, textData.Scale);
        }

        /// <summary>
        /// Only skills with a non-null friendEffect can count as usable, in addition to the
        /// availableInField flag.
        /// </summary>
        private bool GetUsableOnField(NSkill skill)
        {
            // FeildでEventから使えるスキルかをチェック NSkill.FriendEffectをチェックするスキルしか対応できません。
            return skill.option.availableInField && skill.friendEffect != null;

        }

        /// <summary>
        /// Returns the text unchanged when its scaled width is strictly less than width. Otherwise
        /// it drops one trailing character at a time until the scaled width fits in width minus the
        /// scaled ellipsis width, then appends "...". For example, with width 100 and an ellipsis
        /// width of 12, the text is cut until it is at most 88 wide.
        /// </summary>
        internal string GetContentText(string text, int width, float scale)
        {
            // ... width
            var ellipsisWidth = p.textDrawer.MeasureString(EllipsisText).X * scale;

            // No Ellipsis
            if (p.textDrawer.MeasureString(text).X * scale < width) { return text; }

            // Create Ellipsis Text
            for (var result = text; ; )
            {
                // Each pass measures the whole string again, so the cost grows with the number of
                // characters removed.
                if (p.textDrawer.MeasureString(result).X * scale <= (width - ellipsisWidth))
                {
                    return (result + EllipsisText);
                }
                result = result.Remove(result.Length - 1);
            }
        }
    }
}
