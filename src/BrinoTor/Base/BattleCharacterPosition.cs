/*
 * Battle formation helpers: the default center of the battle field and where each party member
 * stands relative to the leader.
 */
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // バトルでのキャラクターの並び。戦う場所の中心の既定値
    public partial class BattleCharacterPosition
    {
        public static readonly Vector3 DEFAULT_BATTLE_FIELD_CENTER = new Vector3(8, 0, 8);

        // 先頭 (index 0) の両脇に一人ずつ交互に並ぶ: dirRad は先頭の向き
        internal static Vector3 GetMemberPosition(Vector3 leader, float dirRad, int index)
        {
            // side alternates: index 0 gives 0 (the leader's own spot), 1 gives 1, 2 gives -1, 3
            // gives 2 and 4 gives -2. Each step is one unit along (cos, 0, -sin) of dirRad, so
            // with dirRad 0, index 1 stands at leader + (1, 0, 0).
            int side = index % 2 == 1 ? (index + 1) / 2 : -(index / 2);
            return leader + new Vector3((float)System.Math.Cos(dirRad), 0, -(float)System.Math.Sin(dirRad)) * side;
        }
    }
}
