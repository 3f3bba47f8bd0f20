/*
 * A battle runs on Update through three phases. COMMAND waits for decide: choice 0 plays the first
 * party member's attack effect from its actor to the enemy's, and any other choice sets isEnd.
 * ATTACK waits until the effect stops, then sets the enemy's HP to 0 and hands out the rewards.
 * RESULT sets isEnd on the next decide. Only the first player and the first enemy take part. The
 * member list must have at least as many entries as there are party players. Player data, enemy
 * data and choices are never cleared, so a second BattleStart on the same instance adds to them.
 */
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Rom;

// STAND-IN for the battle system. The first commit holds only the parts that show a battle
// (BattleContentReplacer, SliderRenderer's bars, MapCharacterBattleStatus, EffectDrawer3D); the battle rules
// (turns, damage, enemy actions) are not in it. This plain stand-in builds the battle data from the party and
// the monster, offers the commands (Attack, Escape), and on Attack plays the attacker's effect and defeats the
// monster, whose experience, money and drops the party then gets. Compiled into brinotor.dll (src/brinotor.csproj).
namespace Mellero.Engine
{
    internal class BattleSequenceManager
    {
        enum Phase
        {
            COMMAND,
            ATTACK,
            RESULT,
        }

        internal BattleViewer battleViewer;
        internal BattleViewer Viewer { get { return battleViewer; } }
        internal ResultViewer resultViewer = new ResultViewer();
        internal List<BattlePlayerData> playerData = new List<BattlePlayerData>();
        internal List<BattleEnemyData> enemyData = new List<BattleEnemyData>();
        internal bool isEnd;

        GameMain gameMain;
        Catalog catalog;
        Party party;
        List<BattleActor> playerActors = new List<BattleActor>();
        BattleActor enemyActor;
        Phase phase;

        internal BattleSequenceManager(GameMain gameMain, Catalog catalog)
        {
            this.gameMain = gameMain;
            this.catalog = catalog;
            battleViewer = new BattleViewer3D(gameMain, catalog.getGameSettings().battle3dSettings);
        }

        internal void BattleStart(Party party, Cast monster, List<MapCharacter> members, MapCharacter enemyChr)
        {
            this.party = party;
            var glossary = catalog.getGameSettings().glossary;
            for (int i = 0; i < party.Players.Count; i++)
            {
                var hero = party.Players[i];
                playerData.Add(new BattlePlayerData
                {
                    player = hero,
                    Name = party.getHeroName(hero.rom.guId),
                    HitPoint = hero.hitpoint,
                    MagicPoint = hero.magicpoint,
                    MaxHitPointBase = hero.maxHitpoint,
                    MaxMagicPointBase = hero.maxMagicpoint,
                    PowerBase = hero.power,
                    VitalityBase = hero.vitality,
                    MagicBase = hero.magic,
                    SpeedBase = hero.speed,
                    AttackBase = hero.attackBase,
                    ElementAttack = hero.elementAttack,
                    DefenseBase = hero.defenseBase,
                    DexterityBase = hero.dexterityBase,
                    EvasionBase = hero.evasionBase,
                    CriticalBase = hero.critical,
                });
                playerActors.Add(new BattleActor(members[i]));
            }
            enemyData.Add(new BattleEnemyData
            {
                monster = monster,
                Name = monster.name,
                HitPoint = monster.HP,
                MagicPoint = monster.MP,
                MaxHitPointBase = monster.HP,
                MaxMagicPointBase = monster.MP,
                AttackBase = monster.Power,
                DefenseBase = monster.Vitality,
                MagicBase = monster.Magic,
                SpeedBase = monster.Speed,
                DexterityBase = monster.Dexterity,
                EvasionBase = monster.Recovery,
            });
            enemyActor = new BattleActor(enemyChr);

            // 出会ったモンスターは図鑑に載る
            if (!party.Casts.Contains(monster.guId))
            {
                party.Casts.Add(monster.guId);
            }

            battleViewer.battleCommandChoiceWindowDrawer.AddChoice(glossary.battle_attack);
            battleViewer.battleCommandChoiceWindowDrawer.AddChoice(glossary.battle_escape);
            battleViewer.displayMessageText = string.Format(glossary.battle_start, monster.name);
            battleViewer.Refresh();
            phase = Phase.COMMAND;
        }

        internal void Update()
        {
            battleViewer.Update();
            var glossary = catalog.getGameSettings().glossary;
            switch (phase)
            {
                case Phase.COMMAND:
                    if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
                    {
                        if (battleViewer.GetSelectIndex() != 0)
                        {
                            isEnd = true;
                            return;
                        }
                        var attacker = playerActors[0].mapChr.battleStatus;
                        battleViewer.displayMessageText = string.Format(glossary.battle_attack_message, playerData[0].Name);
                        ((BattleViewer3D)battleViewer).PlayEffect(attacker.AttackEffect, playerActors[0], enemyActor);
                        battleViewer.Refresh();
                        phase = Phase.ATTACK;
                    }
                    break;
                case Phase.ATTACK:
                    if (!((BattleViewer3D)battleViewer).IsEffectPlaying())
                    {
                        var enemy = enemyData[0];
                        enemy.HitPoint = 0;
                        GiveResult(enemy.monster);
                        battleViewer.displayMessageText = string.Format(glossary.battle_win, enemy.Name);
                        battleViewer.showResult = true;
                        battleViewer.Refresh();
                        phase = Phase.RESULT;
                    }
                    break;
                case Phase.RESULT:
                    if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
                    {
                        isEnd = true;
                    }
                    break;
            }
        }

        // 経験値は戦える (HP が残っている) メンバーに、お金とドロップはパーティに
        void GiveResult(Cast monster)
        {
            var drops = new List<NItem>();
            foreach (var drop in monster.dropItems)
            {
                var item = catalog.getItemFromGuid<NItem>(drop.item);
                if (item != null && gameMain.mapScene.GetRandom(100, 0) < drop.percent)
                {
                    drops.Add(item);
                }
            }
            resultViewer.SetResult(catalog, monster.exp, monster.money, drops);

            foreach (var hero in party.Players)
            {
                if (hero.hitpoint > 0)
                {
                    hero.exp += monster.exp;
                }
            }
            party.money += monster.money;
            foreach (var item in drops)
            {
                party.AddItem(item, 1);
            }
        }

        internal void Draw()
        {
            battleViewer.Draw();
        }

        internal void Release()
        {
            battleViewer.Release();
        }
    }
}
