using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    internal class TitleScene : SceneBase
    {
        TextDrawer textDrawer;

        public override void initialize()
        {
            textDrawer = new TextDrawer(0);
        }

        public override void finalize()
        {
        }

        public override void Update()
        {
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
            {
                owner.StartNewGame();
            }
        }

        public override void Draw()
        {
            textDrawer.DrawStringSoloColor(owner.catalog.getGameSettings().name, new Vector2(480, 200), 0, TextDrawer.HorizontalAlignment.Center, Color.White);
        }
    }
}
