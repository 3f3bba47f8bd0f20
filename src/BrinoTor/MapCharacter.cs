using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    public partial class MapCharacter
    {
        internal MapScene owner;
        internal GfxResourceBase graphic;
        internal Vector3 pos;

        internal MapCharacter()
        {
        }

        internal MapCharacter(MapScene owner, bool isHero)
        {
            this.owner = owner;
        }

        internal void ChangeGraphic(GfxResourceBase graphic, GfxResourceBase subGraphic = null)
        {
            this.graphic = graphic;
        }

        internal void Reset(bool keepGraphic)
        {
            if (!keepGraphic)
                graphic = null;
        }
    }
}
