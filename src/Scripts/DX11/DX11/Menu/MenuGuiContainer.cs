namespace Mellero.Engine
{
    /// <summary>
    /// メニューの飾りの部品 (ゲーム設定の MenuSettings の項目1つ) を表示する
    /// </summary>
    internal class MenuGuiContainer
    {
        private CommonWindow.ParamSet p;
        private bool visible;

        internal void Initialize(CommonWindow.ParamSet paramSet)
        {
            p = paramSet;
        }

        internal void setContents()
        {
        }

        internal void Show()
        {
            visible = true;
        }

        internal void Hide()
        {
            visible = false;
        }

        internal void Restart()
        {
            visible = true;
        }

        internal void Update()
        {
        }

        internal void Draw()
        {
        }

        internal void UnLoadTextures()
        {
        }
    }
}
