using System;
using System.IO;
using System.Xml.Serialization;
using Mellero.Common.Rom;

namespace Mellero.Common.GameData
{
    public class GameDataManager
    {
        public static string sSaveDir = "save";

        public Party party = new Party();
        public SystemData system = new SystemData();
        public Guid currentMap;
        public int x;
        public int z;

        public static GameDataManager CreateNew(Catalog catalog)
        {
            var gs = catalog.getGameSettings();
            var data = new GameDataManager();
            foreach (var guid in gs.party)
            {
                data.party.Players.Add(new Hero(catalog.getItemFromGuid<Cast>(guid)));
            }
            data.currentMap = gs.startMap;
            data.x = gs.startX;
            data.z = gs.startZ;
            return data;
        }

        public static string GetSavePath(int index)
        {
            return Path.Combine(sSaveDir, "save" + (index + 1) + ".xml");
        }

        public static void Save(GameDataManager data, int index)
        {
            Directory.CreateDirectory(sSaveDir);
            using (var stream = new FileStream(GetSavePath(index), FileMode.Create))
            {
                new XmlSerializer(typeof(GameDataManager)).Serialize(stream, data);
            }
        }

        public static GameDataManager Load(Catalog catalog, int index)
        {
            if (!File.Exists(GetSavePath(index)))
            {
                return null;
            }
            GameDataManager data;
            using (var stream = Util.getFileStream(GetSavePath(index)))
            {
                data = (GameDataManager)new XmlSerializer(typeof(GameDataManager)).Deserialize(stream);
            }
            foreach (var hero in data.party.Players)
            {
                hero.rom = catalog.getItemFromGuid<Cast>(hero.romGuid);
            }
            return data;
        }
    }
}
