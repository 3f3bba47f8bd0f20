using System;
using System.Xml.Serialization;
using Mellero.Common.Rom;

namespace Mellero.Common.GameData
{
    public class Hero
    {
        [XmlIgnore]
        public Cast rom;
        public Guid romGuid;
        public int level;
        public int hitpoint;
        public int maxHitpoint;
        public int magicpoint;
        public int maxMagicpoint;

        public Hero()
        {
        }

        public Hero(Cast rom)
        {
            this.rom = rom;
            romGuid = rom.guId;
            level = rom.Level;
            hitpoint = maxHitpoint = rom.HP;
            magicpoint = maxMagicpoint = rom.MP;
        }
    }
}
