/*
 * Wraps a MapCharacter for battle effects; getPos turns its XNA position into a SharpKmyMath
 * vector.
 */
namespace Mellero.Engine
{
    // 戦闘に出るマップのキャラクター: エフェクトはその位置と向きを使う
    internal class BattleActor
    {
        internal MapCharacter mapChr;

        internal BattleActor(MapCharacter mapChr)
        {
            this.mapChr = mapChr;
        }

        internal SharpKmyMath.Vector3 getPos()
        {
            return Common.Util.ToKmyVector(mapChr.pos);
        }
    }
}
