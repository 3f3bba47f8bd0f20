/*
 * Battle-time entries for party members and monsters. Each reports IsHero so shared battle code
 * can tell the sides apart, and both leave Update empty.
 */
using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // 戦闘中の味方: パーティのメンバーの値を戦闘の間だけ持つ
    internal class BattlePlayerData : BattleCharacterBase
    {
        internal Hero player;

        public override bool IsHero
        {
            get { return true; }
        }

        public override void Update()
        {
        }
    }

    // 戦闘中の敵: モンスター (敵の Cast) の値
    internal class BattleEnemyData : BattleCharacterBase
    {
        internal Cast monster;

        public override bool IsHero
        {
            get { return false; }
        }

        public override void Update()
        {
        }
    }
}
