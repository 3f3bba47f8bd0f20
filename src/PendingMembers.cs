using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common.GameData;
using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

// The layout files (GameContentCreator, BattleContentReplacer, SliderRenderer) read members that the battle (issue 6) brings.
// Until they land, those members are declared here with the names and types the callers use, and hold nothing:
// no battle (battleSequenceManager null).
// Delete each section when its issue brings the real one.
namespace Mellero.Engine
{
    // issue 6: the battle on the map scene
    public partial class MapScene
    {
        internal BattleSequenceManager battleSequenceManager;
        internal bool isBattle;
    }

    // issue 6: what BattleContentReplacer reads of the battle
    internal class ChoiceWindowDrawer
    {
        internal class ChoiceItemData
        {
            internal string text;
            internal Icon.Ref iconRef;
            internal string number;
        }

        internal List<ChoiceItemData> GetChoicesData()
        {
            return new List<ChoiceItemData>();
        }
    }

    internal class BattlePlayerData
    {
        internal string Name;
        internal Hero player;
        internal int MaxHitPoint, HitPoint, MaxMagicPoint, MagicPoint, Power, VitalityBase, Magic, Speed, Attack, ElementAttack, Defense, Dexterity, Evasion, Critical;
    }

    internal class BattleEnemyData
    {
        internal class Monster
        {
            internal int level;
            internal int exp;
            internal float levelGrowthRate;
        }

        internal string Name;
        internal Monster monster;
        internal int MaxHitPoint, HitPoint, MaxMagicPoint, MagicPoint, Power, VitalityBase, Magic, Speed, Attack, ElementAttack, Defense, Dexterity, Evasion, Critical;
    }

    internal class BattleSequenceManager
    {
        internal class BattleViewer
        {
            internal ChoiceWindowDrawer battleCommandChoiceWindowDrawer;
            internal ChoiceWindowDrawer itemSelectWindowDrawer;
            internal string displayMessageText;
        }

        internal class ResultViewer
        {
            internal Dictionary<NItem, int> dropItemCountTable;
            internal Dictionary<NItem, Texture> itemIconTable;
            internal int exp;
            internal int money;
        }

        internal BattleViewer battleViewer;
        internal BattleViewer Viewer;
        internal ResultViewer resultViewer;
        internal List<BattlePlayerData> playerData;
        internal List<BattleEnemyData> enemyData;
    }
}
