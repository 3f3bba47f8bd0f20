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

            var binds = generator.Generate("DECIDE|JUMP Z ControlKey+Up PAD_BUTTON0:0.7");
            Assert.Equal(3, binds.Count);
            Assert.Equal(BindProperty.Actions.DECIDE | BindProperty.Actions.JUMP, binds[0].Action);
            Assert.Equal((int)Keys.Z, binds[0].InputProperties[0].Item1);
            Assert.Equal(2, binds[1].InputProperties.Count);
            Assert.Equal(BindProperty.InputIds.PAD_BUTTON0, binds[2].InputProperties[0].Item2);
            Assert.Equal(0.7f, binds[2].InputProperties[0].Item3);

            Assert.Null(generator.Generate("DECIDE"));
            Assert.Null(generator.Generate("FLY Z"));
            Assert.Null(generator.Generate("DECIDE NoSuchKey"));
        }
    }
}
