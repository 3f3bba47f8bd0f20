/*
 * Builds and draws a hero status panel: the name, a white bar, then label/value rows for level,
 * HP, MP, the combat stats and experience. CreatePreviewFromHero shows the hero's current values.
 * CreatePreviewFromHeroAndItem previews an equipment change: it puts the candidate item into the
 * hero's slot, recomputes, takes a snapshot, and then restores the original item. CompareStatus
 * turns each before/after pair into an arrow prefix and a color. Both builders fill the same two
 * command lists, which DrawCallback replays each frame while the window is shown. Hide also
 * empties the lists.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    class StatusPreviewWindow : CommonWindow
    {
        /// <summary>
        /// Immutable snapshot of the stats that equipment can change, taken from a Hero so values
        /// before and after a swap can be compared.
        /// </summary>
        class Status
        {
            public readonly int level;
            public readonly int maxHp;
            public readonly int maxMp;
            public readonly int attack;
            public readonly int attackElement;
            public readonly int magic;
            public readonly int defense;
            public readonly int speed;
            public readonly int dexterity;
            public readonly int evasion;

            public Status(int level, int maxHp, int maxMp, int attack, int attackElement, int magic, int defense, int speed, int dexterity, int evasion)
            {
                this.level = level;
                this.maxHp = maxHp;
                this.maxMp = maxMp;
                this.attack = attack;
                this.attackElement = attackElement;
                this.magic = magic;
                this.defense = defense;
                this.speed = speed;
                this.dexterity = dexterity;
                this.evasion = evasion;
            }

            /// <summary>
            /// Attack is power plus attackBase, and defense is vitality plus defenseBase. Dexterity
            /// and evasion are taken as they are, without the 100 cap that CreatePreviewFromHero
            /// applies.
            /// </summary>
            public Status(Hero hero)
            {
                level = hero.level;
                maxHp = hero.maxHitpoint;
                maxMp = hero.maxMagicpoint;
                attack = hero.power + hero.attackBase;
                attackElement = hero.elementAttack;
                magic = hero.magic;
                defense = hero.vitality + hero.defenseBase;
                speed = hero.speed;
                dexterity = hero.dexterityBase;
                evasion = hero.evasionBase;
            }
        }

        /// <summary>
        /// Draw commands rebuilt by both builders. Each builder clears them first, so calling one
        /// after the other replaces the first preview instead of adding to it.
        /// </summary>
        List<DrawingFillRectParamter> fillRectDataList = new List<DrawingFillRectParamter>();
        List<DrawingTextParameter> textDataList = new List<DrawingTextParameter>();

        internal StatusPreviewWindow()
        {

        }

        internal override void UpdateCallback()
        {

        }

        internal override void DrawCallback()
        {
            DrawStatusPreview();
        }

        /// <summary>
        /// base.Hide runs before the lists are cleared, so a later DrawCallback while hidden has
        /// nothing to draw in either case.
        /// </summary>
        internal override void Hide()
        {
            base.Hide();

            // 消す際にクリアしたほうがアイテム一覧で戻るなどの操作をするときに対処しやすい
            ClearList();
        }

        internal void ClearList()
        {
            fillRectDataList.Clear();
            textDataList.Clear();
        }

        /// <summary>
        /// Row layout: name at Y=0, bar at Y=35, level at 50, then rows every 26 pixels with an
        /// extra 13 after MP and after evasion. Labels sit left at X=0 and values are right-aligned
        /// at innerWidth.
        /// </summary>
        internal void CreatePreviewFromHero(Hero hero)
        {
            ClearList();
            string heroName = p.owner.Parent.owner.data.party.getHeroName(((RomItem)hero.rom).guId);
            float scale = 0.9f;

            // Preview開始時の場所からのoffsetなので0開始ですが、ウィンドウの場所を
            // 変えた際にちょっとずれるかも
            float offsetY = 0;

            // HeroName
            Vector2 heroNamePos = new Vector2(0, offsetY);
            DrawingTextParameter textData = new DrawingTextParameter(heroName, heroNamePos, TextDrawer.HorizontalAlignment.Left, Color.White , scale);
            textDataList.Add(textData);

            // “status”
            DrawingFillRectParamter.RGBA fillRectColor = new DrawingFillRectParamter.RGBA(255, 255, 255, 255);
            Vector2 fillRectPos = heroNamePos;
            fillRectPos.Y += 35;
            Vector2 fillRectArea = new Vector2(innerWidth, 4);
            DrawingFillRectParamter fillRectData = new DrawingFillRectParamter(fillRectColor, fillRectPos, fillRectArea);
            fillRectDataList.Add(fillRectData);

            // Row text uses scale 0.8, which is smaller than the 0.9 used for the hero name.
            scale = 0.8f;
            Vector2 statusPos = fillRectPos;
            statusPos.Y += 15;
            // intervalPos shares statusPos's Y but has X set to innerWidth. Both are advanced
            // together so each value stays on the same line as its label.
            Vector2 intervalPos = statusPos;
            intervalPos.X = innerWidth;

            float interval = 26;

            // Statuses
            int level = hero.level;
            int maxHp = hero.maxHitpoint;
            int hp = hero.hitpoint;
            int maxMp = hero.maxMagicpoint;
            int mp = hero.magicpoint;
            int attackPower = hero.power + hero.attackBase;
            int attackElement = hero.elementAttack;
            int protect = hero.vitality + hero.defenseBase;
            int magicPower = hero.magic;
            int speed = hero.speed;
            // Dexterity and evasion are displayed capped at 100; no other stat is clamped.
            int dexterity = Math.Min(100, hero.dexterityBase);
            int evasion = Math.Min(100, hero.evasionBase);
            int exp = hero.exp;
            // Shown as Party.GetExp for this growth rate at level minus one, minus the current
            // exp; GetExp decides what that threshold means.
            int nextExp = Party.GetExp(hero.rom.levelGrowthRate, hero.level - 1) - hero.exp;

            // Glossary
            GameSettings.Glossary gsg = p.gs.glossary;

            // レベル
            textData = new DrawingTextParameter(gsg.level, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(level.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // ヒットポイント
            textData = new DrawingTextParameter(gsg.hp, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(hp.ToString() + "/" + maxHp.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // マジックポイント
            textData = new DrawingTextParameter(gsg.mp, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(mp.ToString() + "/" + maxMp.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            // The 1.5x step puts a 39-pixel gap between the HP/MP group and the combat stats. With
            // the base at 50, the rows fall at 50, 76, 102, then 141 onward.
            statusPos.Y += interval * 1.5f;
            intervalPos.Y += interval * 1.5f;

            // 攻撃力
            textData = new DrawingTextParameter(gsg.attackPower, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(attackPower.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 属性攻撃
            textData = new DrawingTextParameter(gsg.elementAttackPower, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(attackElement.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 防御力
            textData = new DrawingTextParameter(gsg.defense, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(protect.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 魔法
            textData = new DrawingTextParameter(gsg.magic, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(magicPower.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 素早さ
            textData = new DrawingTextParameter(gsg.speed, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(speed.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 器用
            textData = new DrawingTextParameter(gsg.dexterity, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(dexterity.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 回避
            textData = new DrawingTextParameter(gsg.evasion, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(evasion.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval * 1.5f;
            intervalPos.Y += interval * 1.5f;

            // 経験値
            textData = new DrawingTextParameter(gsg.exp, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(exp.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 次
            textData = new DrawingTextParameter(gsg.nextLevel, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(nextExp.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;
        }

        /// <summary>
        /// The hero is really changed during this call: equipments[part] is replaced and
        /// refreshEquipmentEffect(true) is run, then both are undone. Callers should not read the
        /// hero between these steps. part must be a valid index into equipments.
        /// </summary>
        internal void CreatePreviewFromHeroAndItem(Hero hero, NItem item, int part)
        {
            ClearList();

            // A null candidate is replaced by a default-constructed NItem, so the slot is still
            // filled with some item during the comparison.
            if (item == null)
            {
                item = new NItem();
            }
            // The original item is saved so it can be put back after the "after" snapshot.
            NItem bakItem = hero.equipments[part];

            Status before = new Status(hero);

            // Update status
            hero.equipments[part] = item;
            hero.refreshEquipmentEffect(true);

            Status after = new Status(hero);

            // restore item
            hero.equipments[part] = bakItem;
            // The refresh after the restore is required. Without it the hero would keep stats
            // computed for the previewed item even though the original item is back in the slot.
            hero.refreshEquipmentEffect(true);

            string heroName = p.owner.Parent.owner.data.party.getHeroName(((RomItem)hero.rom).guId);
            float scale = 0.9f;

            // Preview開始時の場所からのoffsetなので0開始ですが、ウィンドウの場所を
            // 変えた際にちょっとずれるかも
            float offsetY = 0;

            // HeroName
            Vector2 heroNamePos = new Vector2(0, offsetY);
            DrawingTextParameter textData = new DrawingTextParameter(heroName, heroNamePos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);

            // “status”
            DrawingFillRectParamter.RGBA fillRectColor = new DrawingFillRectParamter.RGBA(255, 255, 255, 255);
            Vector2 fillRectPos = heroNamePos;
            fillRectPos.Y += 35;
            Vector2 fillRectArea = new Vector2(innerWidth, 4);
            DrawingFillRectParamter fillRectData = new DrawingFillRectParamter(fillRectColor, fillRectPos, fillRectArea);
            fillRectDataList.Add(fillRectData);

            scale = 0.8f;
            Vector2 statusPos = fillRectPos;
            statusPos.Y += 15;
            Vector2 intervalPos = statusPos;
            intervalPos.X = innerWidth;

            float interval = 26;

            // Glossary
            GameSettings.Glossary gsg = p.gs.glossary;
            // color is shared by every value row and is overwritten by each CompareStatus call.
            // The level row reads it before any comparison, while it is still white.
            Color color = Color.White;

            int nextExp = Party.GetExp(hero.rom.levelGrowthRate, hero.level - 1) - hero.exp;

            // レベル
            textData = new DrawingTextParameter(gsg.level, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(hero.level.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // ヒットポイント
            string recovered = CompareStatus(before.maxHp, after.maxHp, ref color);
            // HP shows current hitpoint over the post-swap max, colored by the max-HP comparison
            // only. For example, with max 100 before and 120 after, it shows "↑ 57/120" in light
            // blue.
            textData = new DrawingTextParameter(gsg.hp, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(recovered + hero.hitpoint.ToString() + "/" + after.maxHp, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // マジックポイント
            string mRecovered = CompareStatus(before.maxMp, after.maxMp, ref color);
            textData = new DrawingTextParameter(gsg.mp, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(mRecovered + hero.magicpoint.ToString() + "/" + after.maxMp, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval * 1.5f;
            intervalPos.Y += interval * 1.5f;

            // 攻撃力
            string recoverAtt = CompareStatus(before.attack, after.attack, ref color);
            textData = new DrawingTextParameter(gsg.attackPower, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            // Only the post-swap value is printed; the earlier value shows only as the arrow
            // direction and color.
            textData = new DrawingTextParameter(recoverAtt + after.attack, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 属性攻撃
            string recoverAttElement = CompareStatus(before.attackElement, after.attackElement, ref color);
            textData = new DrawingTextParameter(gsg.elementAttackPower, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(recoverAttElement + after.attackElement, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 防御力
            string recoverDef = CompareStatus(before.defense, after.defense, ref color);
            textData = new DrawingTextParameter(gsg.defense, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(recoverDef + after.defense, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 魔力
            string recoverMagic = CompareStatus(before.magic, after.magic, ref color);
            textData = new DrawingTextParameter(gsg.magic, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(recoverMagic + after.magic, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 素早さ
            string recoverSpeed = CompareStatus(before.speed, after.speed, ref color);
            textData = new DrawingTextParameter(gsg.speed, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(recoverSpeed + after.speed, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 器用
            string recoverDexterity = CompareStatus(before.dexterity, after.dexterity, ref color);
            textData = new DrawingTextParameter(gsg.dexterity, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(recoverDexterity + after.dexterity, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 回避
            string recoverEvasion = CompareStatus(before.evasion, after.evasion, ref color);
            textData = new DrawingTextParameter(gsg.evasion, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(recoverEvasion + after.evasion, intervalPos, TextDrawer.HorizontalAlignment.Right, color, scale);
            textDataList.Add(textData);

            statusPos.Y += interval * 1.5f;
            intervalPos.Y += interval * 1.5f;

            // 経験値
            textData = new DrawingTextParameter(gsg.exp, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(hero.exp.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;

            // 次
            textData = new DrawingTextParameter(gsg.nextLevel, statusPos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);
            textData = new DrawingTextParameter(nextExp.ToString(), intervalPos, TextDrawer.HorizontalAlignment.Right, Color.White, scale);
            textDataList.Add(textData);

            statusPos.Y += interval;
            intervalPos.Y += interval;
        }

        /// <summary>
        /// Returns the prefix and sets color for one stat. A higher value after the swap gives "↑ "
        /// and LightBlue, a lower one gives "↓ " and LightPink, and an equal one gives an empty
        /// prefix and White.
        /// </summary>
        private string CompareStatus(int before, int after, ref Color color)
        {
            // Set color based on compared values
            if (before < after)
            {
                // up
                color = Color.LightBlue;
                return "↑ ";
            }
            else if (before > after)
            {
                // down
                color = Color.LightPink;
                return "↓ ";
            }
            else
            {
                // reset color
                color = Color.White;
                return "";
            }
        }

        /// <summary>
        /// Same replay as in the skill preview, but with no chip images. Text is drawn before
        /// rectangles, so the bar is painted over any text it overlaps.
        /// </summary>
        private void DrawStatusPreview()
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
        }

        /// <summary>
        /// The stored position is an offset, added to the origin pos and truncated to whole pixels
        /// before drawing.
        /// </summary>
        private void DrawFillRect(DrawingFillRectParamter fillRectData, Vector2 pos)
        {
            pos += fillRectData.Pos;
            var color = fillRectData.Rgba;

            Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y, color.Red, color.Green, color.Blue, color.Alpha);
        }

        /// <summary>
        /// The text is drawn with the color and scale stored in the command, so the highlight
        /// chosen at build time is the one that appears.
        /// </summary>
        private void DrawText(DrawingTextParameter textData, Vector2 pos)
        {
            pos += textData.Pos;
            p.textDrawer.DrawStringSoloColor(textData.Text, pos, 0, textData.HorizontalAlignment, textData.Color, textData.Scale);
        }
    }
}
