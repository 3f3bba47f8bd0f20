using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

// The layout files (GameContentCreator, BattleContentReplacer, MapRenderer) read members that other issues bring.
// Until they land, those members are declared here with the names and types the callers use, and hold nothing:
// no pause menu (mapScene.menuWindow null), no battle (battleSequenceManager null), no map thumbnail.
// Delete each section when its issue brings the real one.
namespace Mellero.Engine
{
    // issue 4: MenuControllerBase (BrinoTor/engine/Scene/NPause.cs) and CommonWindow (MelleroEngine_2/Game/CommonWindow/CommonWindow.cs)
    internal abstract class MenuControllerBase
    {
        internal CommonWindow.ParamSet Res { get; set; }

        internal CommonWindow.ImageInstance[] RefreshPartyChr(Party party, CommonWindow.ImageInstance[] imageInstances)
        {
            return imageInstances;
        }
    }

    internal class CommonWindow
    {
        internal class ImageInstance
        {
            internal Texture image;
            internal GfxResourceBase graphic;
        }

        internal class ParamSet
        {
            internal ImageInstance[] partyChars;
            internal ImageInstance[] reserveChars;
        }
    }

    // issues 4, 5 and 6: the pause menu, the hero and the battle on the map scene
    public partial class MapScene
    {
        internal MenuControllerBase menuWindow;
        internal MapCharacter hero;
        internal BattleSequenceManager battleSequenceManager;
        internal bool isBattle;
    }

    // issue 5: the hero's position and the map chips
    public partial class MapCharacter
    {
        internal Vector3 pos;
    }

    internal class ChipSetInfo
    {
        internal bool build(Map rom, out SharpKmyGfx.Texture colTexture, out SharpKmyGfx.Texture nrmTexture, out SharpKmyGfx.Texture mskTexture, bool animate)
        {
            colTexture = null;
            nrmTexture = null;
            mskTexture = null;
            return false;
        }

        internal void Reset()
        {
        }

        internal Color getTerrainReplesentativeColor(System.Guid chip)
        {
            return Color.White;
        }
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
