using Mellero.Common.Resource;

namespace Mellero.Engine
{
    public partial class MapCharacter
    {
        internal MapScene owner;
        internal GfxResourceBase graphic;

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
