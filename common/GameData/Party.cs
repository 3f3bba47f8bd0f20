/*
 * Holds the party's members, inventory, met monsters, trainer and money, all written by
 * XmlSerializer except each stack's resolved item. Members can be looked up among players only,
 * among reserves only, or across both with players first. Face, graphic and name lookups fall back
 * to Guid.Empty, the cast or the catalog when a hero or its cast is missing. AddItem merges into
 * the first matching stack, caps it at the item's maxNum and drops it once it reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Mellero.Common.Rom;

namespace Mellero.Common.GameData
{
    public class Party
    {
        public class ItemStack
        {
            /// <summary>
            /// Runtime item reference that is not saved; only itemGuid goes into the file.
            /// </summary>
            [XmlIgnore]
            public NItem item;
            [XmlAttribute("item")]
            public Guid itemGuid;
            [XmlAttribute]
            public int num;

            public ItemStack()
            {
            }

            public ItemStack(NItem item, int num)
            {
                this.item = item;
                this.num = num;
            }
        }

        public const int MAX_PARTY = 4;
        /// <summary>
        /// The limit on item kinds used by checkInventoryEmptyNum.
        /// </summary>
        public const int MAX_ITEM_KINDS = 99;

        /// <summary>
        /// Players are the active members and come before Reserves in combined indexing.
        /// </summary>
        public List<Hero> Players = new List<Hero>();
        public List<Hero> Reserves = new List<Hero>();
        [XmlArrayItem("stack")]
        public List<ItemStack> Items = new List<ItemStack>();
        // the monsters met, for the dictionary
        [XmlArrayItem("guid")]
        public List<Guid> Casts = new List<Guid>();
        /// <summary>
        /// Kept apart from Players and Reserves, so member lookups and the equipped-item count
        /// leave it out.
        /// </summary>
        public Hero Trainer;
        public int money;

        [XmlIgnore]
        public int PlayerCount
        {
            get
            {
                return Players.Count;
            }
        }

        [XmlIgnore]
        public int ReserveCount
        {
            get
            {
                return Reserves.Count;
            }
        }

        public int GetMoney()
        {
            return money;
        }

        // the experience a hero needs in all to leave level (lv + 1) for the next one
        public static int GetExp(float rate, int lv)
        {
            // A negative level needs no experience.
            if (lv < 0)
            {
                return 0;
            }
            // Computes rate * 5 * next * (next - 1) with next = lv + 2. With rate 1, lv 0 gives 5
            // * 2 * 1 = 10 and lv 1 gives 30. The float product is truncated.
            int next = lv + 2;
            return (int)(rate * 5 * next * (next - 1));
        }

        public Hero GetPlayer(int index)
        {
            // An out-of-range index gives null instead of throwing.
            return index >= 0 && index < Players.Count ? Players[index] : null;
        }

        // players first, then reserves
        public Hero GetMember(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index < Players.Count)
            {
                return Players[index];
            }
            // With 3 players and 2 reserves, index 4 becomes 1 and returns Reserves[1], while
            // index 5 gives null.
            index -= Players.Count;
            return index < Reserves.Count ? Reserves[index] : null;
        }

        public string getHeroName(Guid romGuid)
        {
            // Takes the first hero with that cast, players before reserves.
            var hero = Players.Concat(Reserves).FirstOrDefault(x => x.romGuid == romGuid);
            // A custom name wins, then the hero's cast name, then the catalog's cast for a cast
            // nobody in the party has. If nothing is found, the result is an empty string.
            if (hero != null && !string.IsNullOrEmpty(hero.name))
            {
                return hero.name;
            }
            if (hero != null && hero.rom != null)
            {
                return hero.rom.name;
            }
            var cast = Catalog.sInstance == null ? null : Catalog.sInstance.getItemFromGuid<Cast>(romGuid);
            return cast == null ? "" : cast.name;
        }

        private static Guid faceOf(Hero hero)
        {
            // A missing hero or an unresolved cast gives Guid.Empty.
            return hero == null || hero.rom == null ? Guid.Empty : hero.rom.face;
        }

        private static Guid graphicOf(Hero hero)
        {
            return hero == null || hero.rom == null ? Guid.Empty : hero.rom.graphic;
        }

        public Guid getMemberFace(int index)
        {
            return faceOf(GetMember(index));
        }

        public Guid getMemberGraphic(int index)
        {
            return graphicOf(GetMember(index));
        }

        public Guid getPlayerFace(int index)
        {
            return faceOf(GetPlayer(index));
        }

        public Guid getPlayerGraphic(int index)
        {
            return graphicOf(GetPlayer(index));
        }

        public Guid getOtherFace(int index)
        {
            // Indexes the reserves alone, unlike getMemberFace, which counts players first.
            return faceOf(index >= 0 && index < Reserves.Count ? Reserves[index] : null);
        }

        public Guid getOtherGraphic(int index)
        {
            return graphicOf(index >= 0 && index < Reserves.Count ? Reserves[index] : null);
        }

        // a negative count removes; a stack that reaches 0 goes away
        public void AddItem(NItem item, int num)
        {
            // A null item or a zero count changes nothing.
            if (item == null || num == 0)
            {
                return;
            }
            // Matches by reference or by Guid, so a stack loaded from a save still merges with the
            // catalog item. The first match is used.
            var stack = Items.FirstOrDefault(x => x.item == item || (x.item != null && x.item.guId == item.guId));
            if (stack == null)
            {
                // Removing an item the party does not have is ignored.
                if (num < 0)
                {
                    return;
                }
                stack = new ItemStack(item, 0);
                Items.Add(stack);
            }
            // Capped at the item's maxNum: 95 plus 10 with a maximum of 99 gives 99, and the extra
            // is lost.
            stack.num = Math.Min(item.maxNum, stack.num + num);
            // A stack that falls to zero or below is removed; for example, 3 minus 5 gives -2 and
            // the stack goes away.
            if (stack.num <= 0)
            {
                Items.Remove(stack);
            }
        }

        public void AddItem(Guid item, int num)
        {
            var catalog = Catalog.sInstance;
            // Without a catalog, the Guid cannot be resolved and nothing changes.
            AddItem(catalog == null ? null : catalog.getItemFromGuid<NItem>(item), num);
        }

        public void RemoveItem(ItemStack stack)
        {
            Items.Remove(stack);
        }

        // with includeEquipped, the pieces the party wears count too
        public int GetItemNum(Guid item, bool includeEquipped)
        {
            // Sums every stack with that Guid; stacks whose item is unresolved add nothing.
            int num = Items.Where(x => x.item != null && x.item.guId == item).Sum(x => x.num);
            if (includeEquipped)
            {
                // Each equipped slot holding the item adds 1, across players and reserves.
                num += Players.Concat(Reserves).Sum(h => h.equipments.Count(e => e != null && e.guId == item));
            }
            return num;
        }

        // how many more kinds of item the inventory can hold
        public int checkInventoryEmptyNum()
        {
            // With 97 stacks this gives 2, and it stays at 0 even if there are more stacks than
            // the limit.
            return Math.Max(0, MAX_ITEM_KINDS - Items.Count);
        }
    }
}
