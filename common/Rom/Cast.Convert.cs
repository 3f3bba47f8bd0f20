/*
 * Converts old records into new types: a Cast from a Hero or Monster, an NItem from an Item and an
 * NSkill from a Skill. Each keeps the source guId both in srcGuid and as its own guId. Monsters go
 * through the same shared copy as heroes, then add enemy, reward and drop data. getSourceEvent
 * resolves a cast's event from a Catalog and falls back to a new Event.
 */
using System;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    public partial class Cast
    {
        // 変換元 (旧 Hero / Monster) の guId
        public Guid srcGuid;
        public Guid graphic3d;
        public Guid sourceEvent;

        public Cast()
        {
        }

        public Cast(Hero hero, Catalog catalog)
        {
            copyFrom(hero);
        }

        public Cast(Monster monster, Catalog catalog)
        {
            // The shared copy runs first and the monster-only fields are set after it.
            copyFrom(monster);
            enemy = true;
            EXP = monster.exp;
            Money = monster.money;
            // Appends the monster's drops after any entries the list already holds;
            // availableSkills is filled the same way in copyFrom.
            dropItems.AddRange(monster.dropItems);
        }

        private void copyFrom(HeroMonsterBase hero)
        {
            srcGuid = hero.guId;
            // The converted cast keeps the old id, so the same Guid names both the source and the
            // result.
            guId = hero.guId;
            name = hero.name;
            description = hero.description;
            graphic = hero.graphic;
            face = hero.face;
            icon = hero.icon;
            Level = hero.level;
            HP = hero.hp;
            MP = hero.mp;
            Power = hero.power;
            Vitality = hero.vitality;
            Magic = hero.magic;
            Speed = hero.speed;
            EquipWeapon = hero.weapon;
            // The old shield maps to the arm slot and the old armor to the body slot.
            EquipArm = hero.shield;
            EquipBody = hero.armor;
            equipHead = hero.head;
            availableSkills.AddRange(hero.skills);
            sourceEvent = hero.sourceEvent;
        }

        public Event getSourceEvent(Catalog catalog)
        {
            return getSourceEvent(catalog, sourceEvent, guId);
        }

        internal static Event getSourceEvent(Catalog catalog, Guid sourceEvent, Guid owner)
        {
            // If the Guid does not resolve to an Event, a new Event carrying the owner's id is
            // returned in its place and is not added to the catalog, so the result is never null.
            var ev = catalog.getItemFromGuid(sourceEvent) as Event;
            if (ev == null)
            {
                ev = new Event();
                ev.guId = owner;
            }
            return ev;
        }
    }

    public partial class NItem
    {
        public Guid srcGuid;

        public NItem()
        {
        }

        public NItem(Item item)
        {
            srcGuid = item.guId;
            guId = item.guId;
            name = item.name;
            description = item.description;
            icon = item.icon;
            price = item.price;
            // Only expendables, weapons and armor are mapped; any other kind leaves kind,
            // expendable and equipEffect at their defaults.
            switch (item.kind)
            {
                case Item.Kind.Expendable:
                    kind = ItemKind.Expendable;
                    expendable = new Expendable();
                    expendable.hitpoint = item.recoverHp;
                    expendable.magicpoint = item.recoverMp;
                    break;
                case Item.Kind.Weapon:
                case Item.Kind.Armor:
                    // Weapon and Armor share one branch, so both copy equipType, attack and
                    // defense and differ only in the kind they set.
                    kind = item.kind == Item.Kind.Weapon ? ItemKind.Weapon : ItemKind.Armor;
                    equipType = item.equipType;
                    equipEffect = new EquipEffect();
                    equipEffect.attack = item.attack;
                    equipEffect.defense = item.defense;
                    break;
            }
        }
    }

    public partial class NSkill
    {
        public Guid srcGuid;

        public NSkill()
        {
        }

        public NSkill(Skill skill)
        {
            srcGuid = skill.guId;
            guId = skill.guId;
            name = skill.name;
            description = skill.description;
            icon = skill.icon;
            option.target = skill.target;
            option.consumptionMagicpoint = skill.consumptionMp;
            option.availableInField = skill.availableInField;
            option.availableInBattle = skill.availableInBattle;
            // A friendEffect is made only when the skill restores HP, so a recoverHp of 0 leaves
            // friendEffect at its default.
            if (skill.recoverHp != 0)
            {
                friendEffect = new FriendEffect();
                friendEffect.hitpoint = skill.recoverHp;
            }
        }
    }
}
