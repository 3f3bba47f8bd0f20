/*
 * Ties the map scene parts together. initialize loads the map named by the game data before
 * building the map objects and then the menu. Update lets the menu take the frame before the map,
 * and Draw paints the map first so the menu and toast appear over it.
 */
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
            InitializeMenu();
        }

        public override void finalize()
        {
        }

        public override void Update()
        {
            if (!UpdateMenu())
            {
                UpdateMap();
            }
        }

        public override void Draw()
        {
            DrawMap();
            DrawMenu();
        }

        internal void ReservationChangeScene(GameMain.Scenes scene)
        {
            owner.ReservationChangeScene(scene);
        }
    }
}
