using System;
using System.Collections.Generic;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// 一人のメンバーの装備欄 (左右でメンバーを替える)
    /// </summary>
    internal class EquipWindow : CommonWindow
    {
        private SingleColumnPageSelector selector = new SingleColumnPageSelector(Cast.EQUIP_SLOTS, Cast.EQUIP_SLOTS);
        private int heroIndex;

        internal Dictionary<Guid, Texture> IconDic;
        internal int Result = -1;

        // 代入し直すと表示を作り直す
        internal int HeroIndex
        {
            get { return heroIndex; }
            set
            {
                heroIndex = value;
                Result = -1;
            }
        }

        internal int Selected
        {
            get { return selector.Selected; }
        }

        private Hero Hero
        {
            get { return p.owner.Parent.owner.data.party.GetPlayer(heroIndex); }
        }

        internal void Release()
        {
        }

        internal override void Show()
        {
            base.Show();
            Result = -1;
            if (p.owner.Parent.owner.data.system.cursorPosition != SystemData.CursorPosition.KEEP)
            {
                selector.Selected = 0;
            }
        }

        internal override void Unlock()
        {
            base.Unlock();
            Result = -1;
        }

        internal override void UpdateCallback()
        {
            Result = -1;
            var party = p.owner.Parent.owner.data.party;
            int nextHero = heroIndex;
            if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU))
                nextHero = (heroIndex + party.PlayerCount - 1) % party.PlayerCount;
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU))
                nextHero = (heroIndex + 1) % party.PlayerCount;
            if (nextHero != heroIndex)
            {
                Audio.PlaySound(p.owner.Parent.owner.se.select);
                HeroIndex = nextHero;
                return;
            }
            Result = UpdateListSelection(selector);
        }

        internal override void DrawCallback()
        {
            var hero = Hero;
            DrawListRows(selector, i => hero.equipments[i] == null ? p.gs.glossary.nothing : hero.equipments[i].name);
        }
    }
}
