/*
 * Starts, updates and draws a battle fought in place on the map between the party and the event
 * character that called it. StartBattle gives each party member a battle status and places members
 * after the first around the hero with BattleCharacterPosition. It then aims the battle camera
 * between hero and enemy and hands everything to a new BattleSequenceManager. UpdateBattle is
 * expected to run each frame. When the manager reports its end, the manager is released and the
 * members and camera animation are cleared.
 */
using System;
using System.Collections.Generic;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // 戦闘: イベントが始め、その場で戦う。終わるまでマップは歩く入力もメニューも受けない
    public partial class MapScene
    {
        internal BattleSequenceManager battleSequenceManager;
        internal bool isBattle;
        // 戦うメンバーのマップのキャラクター (先頭は主人公、ほかはその両脇に立つ)
        internal List<MapCharacter> battleMembers = new List<MapCharacter>();

        // enemyChr: 敵として戦うマップのキャラクター (戦闘を始めたイベント)
        internal void StartBattle(Guid monsterGuid, MapCharacter enemyChr)
        {
            var monster = owner.catalog.getItemFromGuid<Cast>(monsterGuid);
            // An unknown monster, or a battle already running, makes this return without changes.
            if (monster == null || isBattle)
                return;
            var party = owner.data.party;

            battleMembers.Clear();
            for (int i = 0; i < party.Players.Count; i++)
            {
                // Member 0 is the hero itself. Every later member is a new character placed from
                // the hero's position and facing.
                var chr = hero;
                if (i > 0)
                {
                    chr = new MapCharacter(this, false);
                    chr.name = party.getHeroName(party.Players[i].rom.guId);
                    chr.pos = BattleCharacterPosition.GetMemberPosition(hero.pos, hero.getDirectionRadian(), i);
                    chr.setDirectionFromRadian(hero.getDirectionRadian());
                }
                chr.battleStatus = new MapCharacterBattleStatus();
                chr.battleStatus.Initialize(party.Players[i], party);
                battleMembers.Add(chr);
            }
            enemyChr.battleStatus = new MapCharacterBattleStatus();
            enemyChr.battleStatus.Initialize(monster);
            // Hero facing plus π turns the enemy toward the hero.
            enemyChr.setDirectionFromRadian(hero.getDirectionRadian() + (float)Math.PI);

            // 戦闘のカメラは主人公と敵の間を見る
            BattleViewer3D.center = (hero.pos + enemyChr.pos) * 0.5f;
            cameraManager.setCameraFromPathName(owner.catalog, "BATTLE", Camera.NAME_BATTLE_WAIT);
            cameraManager.playAnimation();

            battleSequenceManager = new BattleSequenceManager(owner, owner.catalog);
            isBattle = true;
            battleSequenceManager.BattleStart(party, monster, battleMembers, enemyChr);
        }

        void UpdateBattle()
        {
            if (!isBattle)
                return;
            battleSequenceManager.Update();
            if (battleSequenceManager.isEnd)
            {
                // Released before the reference is dropped. isBattle going false lets a waiting
                // EventRunner continue with its next command.
                battleSequenceManager.Release();
                battleSequenceManager = null;
                isBattle = false;
                battleMembers.Clear();
                cameraManager.stopAnimation();
                cameraManager.ntpCamera = null;
            }
        }

        void DrawBattle()
        {
            if (isBattle)
                battleSequenceManager.Draw();
        }
    }
}
