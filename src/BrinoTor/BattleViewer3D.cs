using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // 戦闘の3D表示: カメラが注視する戦闘の中心
    public partial class BattleViewer3D
    {
        internal static Vector3 center;
    }
}
