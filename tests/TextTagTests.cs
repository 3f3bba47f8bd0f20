/*
 * Checks that text tags inside panels expand to live game values when drawn in a render container.
 * Tags tested include party names and status, money, item name and count, and time; tags indexing
 * past the end of their list must draw nothing. Draw starts a new sample game, sets the leader's
 * HP and wraps each string as a panel. DrawPanels puts those panels in a one-container menu,
 * routes the engine's input and output through strings, runs one Show/Update/Draw frame and
 * returns what was printed.
 */
using System;
using System.IO;
using System.Linq;
using Mellero.Common.Rom;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    public class TextTagTests
    {
        internal static MenuSettings.MenuItem Panel(string text)
        {
            return new MenuSettings.MenuItem { text = text, size = new Microsoft.Xna.Framework.Vector2(400, 40) };
        }

        // 見本のゲームで新しく始めたデータに対し、RenderContainer の中のパネルが描くテキスト（1 フレーム分）
        static string Draw(int containerIndex, params string[] texts)
        {
            var game = PlayerStartTests.NewGame();
            // 64 differs from the maximum of 120 in the expected text, so current and maximum HP
            // can be told apart.
            game.data.party.Players[0].hitpoint = 64;
            return DrawPanels(game, containerIndex, texts.Select(Panel).ToArray());
        }

        // RenderContainer の中のパネルを1フレーム描いたテキスト
        internal static string DrawPanels(GameMain game, int containerIndex, params MenuSettings.MenuItem[] panels)
        {
            var container = new MenuSettings.MenuItem { layoutObjectType = MenuSettings.MenuItem.LayoutObjectType.RenderContainer, containerIndex = containerIndex };
            container.subItems.AddRange(panels);
            var settings = new MenuSettings();
            settings.items.Add(container);

            var writer = new StringWriter();
            // An empty input reader means no key is pressed during the frame.
            SharpKmy.Entry.setInput(new StringReader(""));
            SharpKmy.Entry.setOutput(writer);
            var layout = new LayoutDrawer(game, game.catalog, settings, false);
            layout.Show();
            layout.Update();
            layout.Draw();
            // Every expected string ends with a ---- line after the panels' text.
            SharpKmy.Entry.endFrame();
            // Carriage returns are stripped so the expected strings can use bare newlines.
            return writer.ToString().Replace("\r", "");
        }

        [Fact]
        public void TagsShowThePartyTheMoneyAndTheRowsItem()
        {
            // Mixed-case \PartyName still expands (to Borg), so tag names are matched regardless
            // of case.
            var output = Draw(1, @"\partyname[0] HP \partystatus[0][2]/\partystatus[0][1]", @"\PartyName[2] Lv \partystatus[2][0]", @"\money G", @"\itemname x\itemnum", @"\time");

            Assert.Equal("Aren HP 64/120\nBorg Lv 2\n500 G\nBronze Sword x1\n00:00:00\n----\n", output);
        }

        [Fact]
        public void TagsPastTheEndOfTheirListShowNoValue()
        {
            var output = Draw(9, @"[\partyname[5]]", @"\partystatus[5][2]", @"<\itemname>", @"\partystatus[99]", @"(\reservename[5])", @"\reservestatus[5][2]");

            Assert.DoesNotContain(@"\", output);
            Assert.DoesNotContain("Aren", output);
            Assert.DoesNotContain("Potion", output);
            // Bracketed panels keep their literal characters around an empty tag; panels holding
            // only a tag print no line at all.
            Assert.Equal("[]\n<>\n()\n----\n", output);
        }
    }
}
