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
            initializeMap();
        }

        public override void finalize()
        {
        }

        public override void Update()
        {
            UpdateMap();
        }

        public override void Draw()
        {
            DrawMap();
        }

        internal void ReservationChangeScene(GameMain.Scenes scene)
        {
            owner.ReservationChangeScene(scene);
        }
    }
}
