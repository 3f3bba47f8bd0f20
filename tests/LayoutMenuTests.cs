/*
 * Drives the layout menu directly on top of a new game, without the title or the player loop. Run
 * feeds the key lines through SharpKmy.Entry and calls Input.Update, menu Update, Draw and
 * endFrame once per frame until Entry.update returns false. It then returns the menu and the
 * captured output for the tests to check.
 */
using System;
using System.IO;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    public class LayoutMenuTests
    {
        // 見本のゲームを新しく始め，マップシーンの上でレイアウトメニューを開いて keys で動かす
        static LayoutMenuController Run(string keys, out GameMain game, out string output, Action<GameMain> prepare = null)
        {
            game = PlayerStartTests.NewGame();
            // prepare can change the party before the menu is initialized.
            prepare?.Invoke(game);
            // The menu is given a MapScene parent that owns the game.
            var menu = new LayoutMenuController { Parent = new MapScene { owner = game } };
            menu.Initialize();
            var writer = new StringWriter();
            SharpKmy.Entry.setInput(new StringReader(keys));
            SharpKmy.Entry.setOutput(writer);
            menu.Show();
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
            // Three presses of Z open the main menu's first entry, pick the weapon slot and choose
            // "(Remove)". Afterwards the slot is empty and the party holds two of item 302. No
            // cancel key is pressed, so the menu stays open.
            var menu = Run("Z\nZ\nZ\n", out game, out output);

            Assert.Contains("Weapon: Bronze Sword", output);
            Assert.Contains("(Remove)", output);
            Assert.Contains("Weapon: ---", output);
            Assert.Null(game.data.party.Players[0].equipments[0]);
            Assert.Equal(2, game.data.party.GetItemNum(new Guid("00000000-0000-0000-0000-000000000302"), false));
            Assert.True(menu.isVisible());
        }

        [Fact]
        public void CancelClosesTheSubMenuThenTheMainMenu()
        {
            GameMain game;
            string output;
            // With the slime's Guid in party.Casts, the entry opened by Down and Z lists "Green
            // Slime" and shows "????" for other entries; two presses of X then close the sub-menu
            // and the main menu.
            var menu = Run("Down\nZ\nX\nX\n", out game, out output, g => g.data.party.Casts.Add(new Guid("00000000-0000-0000-0000-000000000501")));

            Assert.Contains("Green Slime", output);
            Assert.Contains("????", output);
            Assert.False(menu.isVisible());
        }
    }
}
