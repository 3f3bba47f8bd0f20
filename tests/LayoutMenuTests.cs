/*
 * These tests start the sample game afresh and build a LayoutMenuController on a MapScene that
 * belongs to it. They drive the controller with newline-separated key names fed through
 * SharpKmy.Entry, capture the text it writes, and check that text along with the party state and
 * whether the menu is still visible.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mellero.Common.Rom;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    public class LayoutMenuTests
    {
        static readonly Guid Sword = new Guid("00000000-0000-0000-0000-000000000302");

        // 見本のゲームを新しく始め，マップシーンの上でレイアウトメニューを開いて keys で動かす
        static LayoutMenuController Run(string keys, out GameMain game, out string output, Action<GameMain> prepare = null)
        {
            // prepare runs after the new game exists but before the controller is built, so
            // changes it makes to the catalog or the party are already in place when Initialize
            // runs.
            game = PlayerStartTests.NewGame();
            prepare?.Invoke(game);
            var menu = new LayoutMenuController { Parent = new MapScene { owner = game } };
            menu.Initialize();
            var writer = new StringWriter();
            // Input and output are redirected before Show, so the first frame drawn is captured
            // too.
            SharpKmy.Entry.setInput(new StringReader(keys));
            SharpKmy.Entry.setOutput(writer);
            menu.Show();
            // Input.Update comes before menu.Update so the menu sees this frame's key. Draw
            // follows Update, so each captured frame shows the state after that key.
            while (SharpKmy.Entry.update())
            {
                Input.Update();
                menu.Update();
                menu.Draw();
                SharpKmy.Entry.endFrame();
            }
            output = writer.ToString();
            return menu;
        }

        [Fact]
        public void TheMainMenuOpensTheEquipmentAndTheChosenItemIsEquipped()
        {
            GameMain game;
            string output;
            // The first Z opens the equipment entry and the second picks the weapon slot. The
            // third picks row 0, which is (Remove), so the slot empties.
            var menu = Run("Z\nZ\nZ\n", out game, out output);

            Assert.Contains("Weapon: Bronze Sword", output);
            Assert.Contains("(Remove)", output);
            Assert.Contains("Weapon: ---", output);
            Assert.Null(game.data.party.Players[0].equipments[0]);
            // The sword that was taken off goes back to the inventory, which then holds 2.
            Assert.Equal(2, game.data.party.GetItemNum(Sword, false));
            Assert.True(menu.isVisible());
        }

        [Fact]
        public void AnItemTheHeroCannotEquipIsGreyedOnItsOwnRow()
        {
            GameMain game;
            string output;
            // The sword's cast list gets a fresh Guid, so the hero cannot equip it.
            var menu = Run("Z\nZ\n", out game, out output, g => g.catalog.getItemFromGuid<NItem>(Sword).availableCasts.Add(Guid.NewGuid()));

            // the stand-in prints no colour: read the colour that each row's text is drawn in
            var textRenderer = typeof(RenderPanel).GetField("textRenderer", BindingFlags.NonPublic | BindingFlags.Instance);
            var overrideRenderColor = typeof(AbstractRenderObject).GetField("overrideRenderColor", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each row's children are checked for a colour override on their private text
            // renderer. The MenuIndex is kept for each row that has one.
            var greyedRows = menu.GetMenuControllerState(MenuSettings.MenuItem.ActionTypes.EQUIPMENT_ITEM).LayoutDrawer.getRenderObjects()
                .OfType<MenuSubContainer>().Where(row => row.Children.Any(x => overrideRenderColor.GetValue(textRenderer.GetValue(x)) != null)).Select(row => row.MenuIndex);
            // row 0 is (Remove), row 1 the sword
            Assert.Contains("(Remove)", output);
            Assert.Equal(new[] { 1 }, greyedRows);
        }

        [Fact]
        public void CancelClosesTheSubMenuThenTheMainMenu()
        {
            GameMain game;
            string output;
            // Down moves to the second main entry, Z opens it, the first X closes the sub-menu and
            // the second X closes the main menu.
            var menu = Run("Down\nZ\nX\nX\n", out game, out output, g => g.data.party.Casts.Add(new Guid("00000000-0000-0000-0000-000000000501")));

            Assert.Contains("Green Slime", output);
            Assert.Contains("????", output);
            Assert.False(menu.isVisible());
        }
    }
}
