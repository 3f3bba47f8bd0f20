/*
 * Shows one decorative menu item through its own LayoutDrawer. Initialize wraps paramSet.def in a
 * one-item MenuSettings. Every other method forwards to the drawer through ?., so all of them do
 * nothing when def was null or Initialize has not run.
 */
using System.Collections.Generic;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// メニューの飾りの部品 (ゲーム設定の MenuSettings の項目1つ) を表示する: 描画は LayoutDrawer に任せる
    /// </summary>
    internal class MenuGuiContainer
    {
        private LayoutDrawer layoutDrawer;

        internal void Initialize(CommonWindow.ParamSet paramSet)
        {
            if (paramSet.def == null)
            {
                return;
            }
            var settings = new MenuSettings();
            settings.items = new List<MenuSettings.MenuItem> { paramSet.def };
            layoutDrawer = new LayoutDrawer(GameMain.instance, paramSet.owner.Parent.owner.catalog, settings, false);
        }

        internal void setContents()
        {
            layoutDrawer?.ConfigureContentProperty(-1);
        }

        internal void Show()
        {
            layoutDrawer?.Show();
        }

        internal void Hide()
        {
            layoutDrawer?.Hide();
        }

        internal void Restart()
        {
            layoutDrawer?.Hide();
            layoutDrawer?.Show();
        }

        internal void Update()
        {
            layoutDrawer?.Update();
        }

        internal void Draw()
        {
            layoutDrawer?.Draw();
        }

        internal void UnLoadTextures()
        {
            layoutDrawer?.Release();
        }
    }
}
