using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // バトルでのキャラクターの並び。戦う場所の中心の既定値
    public partial class BattleCharacterPosition
    {
        public static readonly Vector3 DEFAULT_BATTLE_FIELD_CENTER = new Vector3(8, 0, 8);
    }
}
