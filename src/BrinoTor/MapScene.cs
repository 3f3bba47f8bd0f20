using Microsoft.Xna.Framework;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    public partial class MapScene : SceneBase
    {
        internal Map map;
        TextDrawer textDrawer;

        public override void initialize()
        {
            map = owner.catalog.getItemFromGuid<Map>(owner.data.currentMap);
            textDrawer = new TextDrawer(0);
        }

        public override void finalize()
        {
        }

        public override void Update()
        {
        }

        public override void Draw()
        {
            textDrawer.DrawStringSoloColor(map.name, new Vector2(16, 16), 0, TextDrawer.HorizontalAlignment.Left, Color.White);
        }

        internal void ReservationChangeScene(GameMain.Scenes scene)
        {
            owner.ReservationChangeScene(scene);
        }
    }
}
