/*
 * Checks how input bindings are built. One test parses binding lines with BindPropertyGenerator.
 * The other runs Input.Initialize twice against a pad assignment file in a fresh temporary folder:
 * the first run finds no file and writes the defaults, and the second run reads a hand-written
 * file, sets Config accordingly and passes the assignment to the SharpKmyCore controller.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    public class InputTests
    {
        [Fact]
        public void BindingLinesGiveOneBindingPerInputAndRefuseUnknownNames()
        {
            var generator = new BindPropertyGenerator();

            // Action names are joined with "|" and apply to every binding on the line; each
            // following token becomes one binding. "ControlKey+Up" gives a single binding with two
            // inputs, and ":0.7" attaches 0.7 as the pad input's third value.
            var binds = generator.Generate("DECIDE|JUMP Z ControlKey+Up PAD_BUTTON0:0.7");
            Assert.Equal(3, binds.Count);
            Assert.Equal(BindProperty.Actions.DECIDE | BindProperty.Actions.JUMP, binds[0].Action);
            Assert.Equal((int)Keys.Z, binds[0].InputProperties[0].Item1);
            Assert.Equal(2, binds[1].InputProperties.Count);
            Assert.Equal(BindProperty.InputIds.PAD_BUTTON0, binds[2].InputProperties[0].Item2);
            Assert.Equal(0.7f, binds[2].InputProperties[0].Item3);

            // A line with no inputs, an unknown action name or an unknown key name gives null
            // instead of a partial list.
            Assert.Null(generator.Generate("DECIDE"));
            Assert.Null(generator.Generate("FLY Z"));
            Assert.Null(generator.Generate("DECIDE NoSuchKey"));
        }
    
        [Fact]
        public void PadAssignmentsAreWrittenFromTheDefaultThenReadAndPushedToTheController()
        {
            // The folder name is unique, so the pad file cannot exist yet and the first Initialize
            // has to create it.
            var dir = Path.Combine(Path.GetTempPath(), "mellero-pad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game", "input.cfg");
            var pad = Path.Combine(dir, GameMain.PAD_CONFIG_NAME);

            Input.Initialize(new TextInputConfigStreamer(), cfg, pad);
            Assert.Contains("PAD_CAMERA_HORIZONTAL_ROT_CLOCKWISE", File.ReadAllText(pad));
            Assert.True(Config.Instance.IsCameraHorizontalRotUseStick);
            Assert.False(Config.Instance.IsCameraZoomUseStick);

            // Only the zoom-out assignment is listed, so after the reload zoom uses the stick and
            // horizontal rotation no longer does.
            File.WriteAllText(pad, "<Config><ControlPadAssignList><ControlPadAssign><Name>PAD_CAMERA_ZOOM_OUT</Name><InputID>STICK</InputID></ControlPadAssign></ControlPadAssignList></Config>");
            Input.Initialize(new TextInputConfigStreamer(), cfg, pad);
            Assert.True(Config.Instance.IsCameraZoomUseStick);
            Assert.False(Config.Instance.IsCameraHorizontalRotUseStick);
            // The last input handed to the controller carries the assignment's name and the STICK
            // input id.
            var pushed = SharpKmyCore.InputCore.controller.getInputs().Last();
            Assert.Equal("PAD_CAMERA_ZOOM_OUT", pushed.Item1);
            Assert.Equal(SharpKmyIO.INPUTID.STICK, pushed.Item3);
        }
    }
}
