using System;
using System.IO;
using System.Xml.Serialization;
using Mellero.Common.GameData;
using Mellero.Common.Rom;

namespace Mellero.Common
{
    public class GameDataManager
    {
        public static string sSaveDir = "save";

        public Party party = new Party();
        public SystemData system = new SystemData();
        public Guid currentMap;
        public int x;
        public int z;
        public DateTime saveDate;

        public class StartPoint
        {
            public Guid map;
            public int x;
            public int z;
        }

        [System.Xml.Serialization.XmlIgnore]
        public StartPoint start
        {
            get
            {
                return new StartPoint { map = currentMap, x = x, z = z };
            }
        }

        private System.Collections.Generic.IEnumerable<Hero> AllHeroes()
        {
            foreach (var hero in party.Players)
            {
                yield return hero;
            }
            foreach (var hero in party.Reserves)
            {
                yield return hero;
            }
            if (party.Trainer != null)
            {
                yield return party.Trainer;
            }
        }

        public static GameDataManager CreateNew(Catalog catalog)
        {
            var gs = catalog.getGameSettings();
            var data = new GameDataManager();
            foreach (var guid in gs.party)
            {
                data.party.Players.Add(new Hero(catalog.getItemFromGuid<Cast>(guid), catalog));
            }
            foreach (var guid in gs.reserve)
            {
                data.party.Reserves.Add(new Hero(catalog.getItemFromGuid<Cast>(guid), catalog));
            }
            foreach (var start in gs.startItems)
            {
                data.party.AddItem(catalog.getItemFromGuid<NItem>(start.item), start.num);
            }
            data.party.money = gs.startMoney;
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
            foreach (var hero in data.AllHeroes())
            {
                hero.PrepareSave();
            }
            foreach (var stack in data.party.Items)
            {
                stack.itemGuid = stack.item == null ? Guid.Empty : stack.item.guId;
            }
            data.saveDate = DateTime.Now;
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
            foreach (var hero in data.AllHeroes())
            {
                hero.Resolve(catalog);
            }
            foreach (var stack in data.party.Items)
            {
                stack.item = catalog.getItemFromGuid<NItem>(stack.itemGuid);
            }
            data.party.Items.RemoveAll(x => x.item == null);
            return data;
        }
    }
}
