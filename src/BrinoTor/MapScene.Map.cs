/*
 * Builds and runs the walking part of the map scene. initializeMap creates the map data, movement
 * engine, event runner, camera manager, hero and one character per map event, then binds and
 * starts character scripts. It must run before any update or draw, since those use every object it
 * creates. Each UpdateMap frame reads hero input only when nothing else holds control, advances
 * the map, characters, events and camera, and writes the hero's cell back to the game data.
 * DrawMap draws text lines of names and cells, then the map, characters, message window and
 * battle, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // マップの半分: 地形と歩ける場所、ヒーローとイベントのキャラクター、メッセージ、スクリプト
    public partial class MapScene
    {
        internal MapCharacter hero;
        internal MapData mapDrawer;
        internal MapEngine mapEngine;
        public MessageWindow messageWindow = new MessageWindow();
        internal List<MapCharacter> eventCharacters = new List<MapCharacter>();
        internal EventRunner eventRunner;
        /// <summary>
        /// Shared by both GetRandom overloads.
        /// </summary>
        Random random = new Random();

        void initializeMap()
        {
            // Set before the script loop below, which creates its bindings through
            // SharpScriptProvider.
            SharpScriptProvider.owner = this;
            mapDrawer = new MapData(map);
            // The movement engine is built over mapDrawer, so mapDrawer must exist first.
            mapEngine = new MapEngine(this, mapDrawer);
            eventRunner = new EventRunner(this);
            cameraManager = new CameraManager(this);

            // The hero must exist before RefreshHeroMapChr, because that method calls
            // hero.ChangeGraphic.
            hero = new MapCharacter(this, true);
            // With an empty party the hero's name is the empty string.
            hero.name = owner.data.party.Players.Count > 0 ? owner.data.party.Players[0].rom.name : "";
            RefreshHeroMapChr(true);
            // Places the hero on the cell saved in the game data, at that cell's terrain height.
            hero.setup(mapDrawer.physics, owner.data.x, owner.data.z, map.getTerrainHeight(owner.data.x, owner.data.z));

            foreach (var ev in map.getEvents())
            {
                var chr = new MapCharacter(this, false);
                chr.name = ev.name;
                chr.rom = ev;
                chr.setup(mapDrawer.physics, ev.x, ev.z, map.getTerrainHeight(ev.x, ev.z));
                eventCharacters.Add(chr);
            }

            // スクリプトを持つキャラクターはここでコンパイルして Start を呼ぶ
            foreach (var chr in getCharacters())
            {
                if (chr.rom != null && !string.IsNullOrEmpty(chr.rom.script))
                {
                    // Script paths are relative to the game folder. The null-conditional call
                    // skips Start when no binding comes back.
                    chr.script = SharpScriptProvider.createBind(Path.Combine(owner.gamePath, chr.rom.script), chr);
                    chr.script?.Start();
                }
            }
        }

        /// <summary>
        /// Lazily yields the hero first, then event characters in map event order, so updates and
        /// draws handle the hero before any event.
        /// </summary>
        internal IEnumerable<MapCharacter> getCharacters()
        {
            yield return hero;
            foreach (var chr in eventCharacters)
                yield return chr;
        }

        public MapCharacter GetHero()
        {
            return hero;
        }

        internal Catalog getCatalog()
        {
            return owner.catalog;
        }

        /// <summary>
        /// The argument order is max, then min. The result is min plus a share of the span: with
        /// min 2, max 4 and NextDouble 0.25 it returns 2.5.
        /// </summary>
        internal float GetRandom(float max, float min)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Orders the bounds itself and excludes the upper one, so GetRandom(1, 5) and GetRandom(5,
        /// 1) both give 1 to 4. Equal bounds return that value.
        /// </summary>
        internal int GetRandom(int max, int min)
        {
            return random.Next(Math.Min(min, max), Math.Max(min, max));
        }

        void UpdateMap()
        {
            // Captured before messageWindow.Update. Otherwise the DECIDE press that closes the
            // last message would also reach UpdateHeroInput in the same frame and start a talk
            // event.
            bool messageShown = messageWindow.isVisible();
            messageWindow.Update();
            UpdateBattle();
            // Hero input is read only when there is no message, no battle, no running event and no
            // step in progress.
            if (!messageShown && !isBattle && !eventRunner.isRunning() && !hero.isMoving())
                UpdateHeroInput();

            mapDrawer.Update();
            foreach (var chr in getCharacters())
                chr.Update();
            eventRunner.Update();
            UpdateCamera();

            // 立っている場所はいつでもセーブできるようにゲームデータへ写す
            owner.data.currentMap = map.guId;
            owner.data.x = hero.cellX;
            owner.data.z = hero.cellZ;
        }

        void UpdateHeroInput()
        {
            // Held directions are checked in the order UP, DOWN, LEFT, RIGHT, so the first held
            // one wins when several are down.
            int dir = -1;
            if (Input.KeyTest(Input.StateType.DIRECT, Input.KeyStates.UP, Input.GameState.WALK))
                dir = MapCharacter.DIR_UP;
            else if (Input.KeyTest(Input.StateType.DIRECT, Input.KeyStates.DOWN, Input.GameState.WALK))
                dir = MapCharacter.DIR_DOWN;
            else if (Input.KeyTest(Input.StateType.DIRECT, Input.KeyStates.LEFT, Input.GameState.WALK))
                dir = MapCharacter.DIR_LEFT;
            else if (Input.KeyTest(Input.StateType.DIRECT, Input.KeyStates.RIGHT, Input.GameState.WALK))
                dir = MapCharacter.DIR_RIGHT;

            if (dir >= 0)
            {
                // The hero turns even when the step below is blocked.
                hero.setDirectionFromRadian(MapCharacter.convertDirectionToRadian(dir));
                int dx, dz;
                hero.getFrontOffset(out dx, out dz);
                // Checks the move from the hero's cell to the cell in front.
                if (mapEngine.canMove(hero.cellX, hero.cellZ, hero.cellX + dx, hero.cellZ + dz, hero))
                {
                    var macro = MapCharacterMoveMacro.addXZTweener(hero, dir, false, false, mapDrawer);
                    // 一歩進みきったら踏んだイベントを始める
                    ((MapCharacterMoveMacro.XZTweener)macro).finishAction = () => eventRunner.StartTouchEvent(hero.cellX, hero.cellZ);
                }
            }
            else if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.WALK))
            {
                int dx, dz;
                hero.getFrontOffset(out dx, out dz);
                // DECIDE talks to the cell in front, and only on frames with no direction held.
                eventRunner.StartTalkEvent(hero.cellX + dx, hero.cellZ + dz);
            }
        }

        void DrawMap()
        {
            // Text lines sit at y 16 and 48, then at 80 plus 32 for each event, so the third
            // event's line is at y 144.
            textDrawer.DrawStringSoloColor(map.name, new Vector2(16, 16), 0, TextDrawer.HorizontalAlignment.Left, Color.White);
            textDrawer.DrawStringSoloColor(hero.name + " " + hero.cellX + "," + hero.cellZ, new Vector2(16, 48), 0, TextDrawer.HorizontalAlignment.Left, Color.White);
            int y = 80;
            foreach (var chr in eventCharacters)
            {
                var text = chr.name + " " + chr.cellX + "," + chr.cellZ;
                // An event standing more than 0.01 above its cell's terrain height is marked as in
                // the air.
                if (chr.pos.Y > map.getTerrainHeight(chr.cellX, chr.cellZ) + 0.01f)
                    text += " (in the air)";
                textDrawer.DrawStringSoloColor(text, new Vector2(16, y), 0, TextDrawer.HorizontalAlignment.Left, Color.White);
                y += 32;
            }
            // The map is drawn around the hero's position and the characters over it. The message
            // window and battle come last so they cover both.
            mapDrawer.Draw(SharpKmyGfx.Render.getRenderL(), Common.Util.ToKmyVector(hero.pos));
            foreach (var chr in getCharacters())
                chr.Draw(SharpKmyGfx.Render.getRenderL());
            messageWindow.Draw();
            DrawBattle();
        }
    }
}
