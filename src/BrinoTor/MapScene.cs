using Microsoft.Xna.Framework;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    public partial class MapScene : SceneBase
    {
        internal Map map;
        internal MapCharacter hero;
        TextDrawer textDrawer;

        public override void initialize()
        {
            map = owner.catalog.getItemFromGuid<Map>(owner.data.currentMap);
            textDrawer = new TextDrawer(0);
            hero = new MapCharacter(this, true);
            hero.pos = new Vector3(owner.data.x, 0, owner.data.z);
            InitializeMenu();
        }

        public override void finalize()
        {
        }

        public override void Update()
        {
            UpdateMenu();
        }

        public override void Draw()
        {
            textDrawer.DrawStringSoloColor(map.name, new Vector2(16, 16), 0, TextDrawer.HorizontalAlignment.Left, Color.White);
            DrawMenu();
        }

        internal void ReservationChangeScene(GameMain.Scenes scene)
        {
            owner.ReservationChangeScene(scene);
        }
    }
}
