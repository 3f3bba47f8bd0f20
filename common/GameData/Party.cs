using System.Collections.Generic;

namespace Mellero.Common.GameData
{
    public class Party
    {
        public List<Hero> Players = new List<Hero>();
        public int money;

        public int GetMoney()
        {
            return money;
        }
    }
}
