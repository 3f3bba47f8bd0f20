/*
 * Holds a battle character's raw stats as public fields and derives its battle values from them.
 * Eight of the ten derived properties return their base field unchanged, while Attack and Defense
 * each add two fields. Subclasses say whether the character is a hero and supply Update.
 */
using System;
using System.Collections.Generic;

namespace Mellero.Engine
{
    // 戦闘に出るキャラクターの能力: 元になる値 (...Base) と、そこから決まる値
    internal abstract class BattleCharacterBase
    {
        public string Name = "";

        /// <summary>
        /// Current values; nothing here keeps them within MaxHitPoint or MaxMagicPoint.
        /// </summary>
        public int HitPoint;
        public int MagicPoint;
        public int MaxHitPointBase;
        public int MaxMagicPointBase;
        public int AttackBase;
        public int ElementAttack;
        public int DefenseBase;
        public int PowerBase;
        public int MagicBase;
        public int VitalityBase;
        public int SpeedBase;
        public int EvasionBase;
        public int DexterityBase;
        public int CriticalBase;
        public Guid AttackAttribute;
        public Guid AttackEffect;
        public int PoisonDamagePercent;

        public Dictionary<Guid, int> ResistanceAttackAttributeBase = new Dictionary<Guid, int>();
        public Dictionary<Guid, int> ResistanceAilmentStatus = new Dictionary<Guid, int>();

        public int MaxHitPoint { get { return MaxHitPointBase; } }
        public int MaxMagicPoint { get { return MaxMagicPointBase; } }
        public int Power { get { return PowerBase; } }
        public int Magic { get { return MagicBase; } }
        public int Speed { get { return SpeedBase; } }
        // 攻撃力は力と装備の攻撃、防御力は体力と装備の防御 (\partystatus の 11 と 13 と同じ)
        public int Attack { get { return PowerBase + AttackBase; } }
        public int Defense { get { return VitalityBase + DefenseBase; } }
        public int Dexterity { get { return DexterityBase; } }
        public int Evasion { get { return EvasionBase; } }
        public int Critical { get { return CriticalBase; } }

        public abstract bool IsHero { get; }

        public abstract void Update();
    }
}
