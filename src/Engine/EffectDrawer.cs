namespace Mellero.Engine
{
    // 2D のスプライトアニメーション (この環境の描画は画面を持たない)
    internal class EffectDrawer
    {
    }
}
