/*
 * Lists party members with name, level, HP and MP and lets one be picked. Each
 * ReCreateDegestDataList overload takes a party, copies its players into heroes, resizes
 * SelectableStates and the selector, and may then mark which rows can be picked. UpdateCallback
 * turns a pick on a row that cannot be picked into the cancel sound and -1. Show rebuilds the list
 * from the current party using the dead-member rule, so a list based on an item or a save has to
 * be built after Show.
 */
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.GameData;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// パーティメンバーの状態の一覧 (アイテムやスキルの対象選び、セーブデータの中身にも使う)
    /// </summary>
    internal class StatusDigest : CommonWindow
    {
        /// <summary>
        /// One page holds Party.MAX_PARTY rows.
        /// </summary>
        private const int ROW = Party.MAX_PARTY;
        private SingleColumnPageSelector selector = new SingleColumnPageSelector(0, ROW);
        private List<Hero> heroes = new List<Hero>();
        private Party party;

        internal string Sentence = "";
        internal bool DisableDead = true;
        internal bool AllSelect;
        internal bool[] SelectableStates = new bool[0];
        internal int Result = -1;

        internal int Selected
        {
            get { return selector.Selected; }
            set { selector.Selected = value; }
        }

        internal Hero GetSelectHero()
        {
            return Selected < heroes.Count ? heroes[Selected] : null;
        }

        internal void ReCreateDegestDataList()
        {
            SetHeroes(p.owner.Parent.owner.data.party);
            for (int i = 0; i < heroes.Count; i++)
            {
                // With DisableDead set, members in a dead condition cannot be picked; clearing it
                // makes every member pickable.
                SelectableStates[i] = !(DisableDead && heroes[i].IsDeadCondition());
            }
        }

        internal void ReCreateDegestDataList(Party.ItemStack itemStack)
        {
            SetHeroes(p.owner.Parent.owner.data.party);
            for (int i = 0; i < heroes.Count; i++)
            {
                SelectableStates[i] = heroes[i].isAvailableItem(itemStack.item);
            }
        }

        // セーブデータの中身を見せる (空きスロットなら gameData は null)
        internal void ReCreateDegestDataList(GameDataManager gameData, ImageInstance[] images)
        {
            // SelectableStates stays all false here, so any pick in a save preview is rejected.
            SetHeroes(gameData == null ? new Party() : gameData.party);
        }

        private void SetHeroes(Party party)
        {
            this.party = party;
            heroes = new List<Hero>(party.Players);
            // The array has at least 8 entries, even for a shorter party.
            SelectableStates = new bool[System.Math.Max(heroes.Count, 8)];
            selector.Initialize(heroes.Count, ROW);
        }

        internal override void Show()
        {
            base.Show();
            Result = -1;
            AllSelect = false;
            ReCreateDegestDataList();
        }

        internal override void Unlock()
        {
            base.Unlock();
            Result = -1;
        }

        internal override void UpdateCallback()
        {
            Result = UpdateListSelection(selector);
            // Result indexes SelectableStates directly, which works because both are sized from
            // the same heroes list.
            if (Result >= 0 && !SelectableStates[Result])
            {
                Audio.PlaySound(p.owner.Parent.owner.se.cancel);
                Result = -1;
            }
        }

        internal override void DrawCallback()
        {
            var glossary = p.gs.glossary;
            if (Sentence != "")
            {
                // Sentence is drawn 32 pixels above the point windowPos minus half of
                // maxWindowSize.
                p.textDrawer.DrawStringSoloColor(Sentence, windowPos - maxWindowSize / 2 - new Vector2(0, 32), innerWidth, TextDrawer.HorizontalAlignment.Left, color);
            }
            // A row reads like "Hero Lv5 HP 30/40 MP 10/12" when the glossary's level, HP and MP
            // labels are Lv, HP and MP.
            DrawListRows(selector, i => string.Format("{0} {1}{2} {3} {4}/{5} {6} {7}/{8}", party.getHeroName(heroes[i].romGuid), glossary.level, heroes[i].level,
                glossary.hp, heroes[i].hitpoint, heroes[i].maxHitpoint, glossary.mp, heroes[i].magicpoint, heroes[i].maxMagicpoint));
        }
    }
}
