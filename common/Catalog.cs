using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Common
{
    [XmlRoot("game")]
    public partial class Catalog
    {
        public const string FILE_NAME = "game.xml";
        public const int ROM_VERSION = 1;

        public static Catalog sInstance;
        public static int sLoadRomVersion;

        [XmlAttribute]
        public int version = ROM_VERSION;

        [XmlArray("items")]
        [XmlArrayItem(typeof(GameSettings)), XmlArrayItem(typeof(Map)), XmlArrayItem(typeof(Cast))]
        [XmlArrayItem(typeof(NItem)), XmlArrayItem(typeof(NSkill)), XmlArrayItem(typeof(Condition))]
        [XmlArrayItem(typeof(Texture)), XmlArrayItem(typeof(Icon)), XmlArrayItem(typeof(SliceAnimationSet)), XmlArrayItem(typeof(NSprite)), XmlArrayItem(typeof(NSpriteSet))]
        [XmlArrayItem(typeof(MapChip)), XmlArrayItem(typeof(Model)), XmlArrayItem(typeof(Particle)), XmlArrayItem(typeof(PhysicsSetup)), XmlArrayItem(typeof(Camera))]
        public List<RomItem> items = new List<RomItem>();

        public static Catalog load(string gameDir)
        {
            var serializer = new XmlSerializer(typeof(Catalog));
            using (var stream = Util.getFileStream(Path.Combine(gameDir, FILE_NAME)))
            {
                sInstance = (Catalog)serializer.Deserialize(stream);
            }
            sLoadRomVersion = sInstance.version;
            return sInstance;
        }

        public RomItem getItemFromGuid(Guid guid)
        {
            return items.FirstOrDefault(x => x.guId == guid);
        }

        public T getItemFromGuid<T>(Guid guid) where T : RomItem
        {
            return getItemFromGuid(guid) as T;
        }

        public List<RomItem> getFilteredItemList(Type type, bool sortByName = false)
        {
            var list = items.Where(x => type.IsInstanceOfType(x));
            return (sortByName ? list.OrderBy(x => x.name) : list).ToList();
        }

        public GameSettings getGameSettings()
        {
            return items.OfType<GameSettings>().First();
        }
    }
}
