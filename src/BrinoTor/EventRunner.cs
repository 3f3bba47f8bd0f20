/*
 * Runs one event's commands for a single map character, one at a time. Between commands it waits
 * for the message window, a movement tween, a camera play or a battle to finish. Talk and touch
 * starts use the first event character on the given cell whose trigger matches. Start copies the
 * command list into a queue and does nothing while another event is running. Update is meant to be
 * called each frame: it dequeues commands until one leaves something to wait for. A jump is split
 * into a rise, issued by Exec, and a fall, issued by Update on a later pass.
 */
using System.Collections.Generic;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // イベントの命令を順に実行する: 前の命令 (メッセージ、移動、ジャンプ、カメラ) が終わるまで次へ進まない
    internal class EventRunner
    {
        MapScene owner;
        MapCharacter current;
        /// <summary>
        /// Pending commands. A multi-step Move rewrites this queue so that its remaining steps run
        /// first.
        /// </summary>
        Queue<Event.Command> commands = new Queue<Event.Command>();
        /// <summary>
        /// Tween the runner waits on. When it is null or completed, the next command can run.
        /// </summary>
        MapCharacterMoveMacro waitingMacro;
        /// <summary>
        /// Jump whose fall is still due. Exec sets it when the rise starts, and Update clears it
        /// once the fall is issued.
        /// </summary>
        Event.Command landing;

        internal EventRunner(MapScene owner)
        {
            this.owner = owner;
        }

        internal bool isRunning()
        {
            return current != null;
        }

        internal void StartTalkEvent(int x, int z)
        {
            // Only the first matching character starts. Later ones on the same cell are ignored.
            foreach (var chr in owner.eventCharacters)
            {
                if (chr.rom.trigger == Event.TriggerType.Talk && chr.cellX == x && chr.cellZ == z)
                {
                    Start(chr);
                    return;
                }
            }
        }

        internal void StartTouchEvent(int x, int z)
        {
            foreach (var chr in owner.eventCharacters)
            {
                if (chr.rom.trigger == Event.TriggerType.Touch && chr.cellX == x && chr.cellZ == z)
                {
                    Start(chr);
                    return;
                }
            }
        }

        internal void Start(MapCharacter chr)
        {
            Start(chr, chr.rom);
        }

        // コモンイベントは主人公を主語にして実行する
        internal void Start(MapCharacter chr, Event ev)
        {
            // A second start while an event is running is dropped, not queued.
            if (current != null)
                return;
            current = chr;
            // Copies the list, so splitting Move commands never edits the event's own command
            // data.
            commands = new Queue<Event.Command>(ev.commands);
        }

        internal void Update()
        {
            while (current != null)
            {
                // Any of these stops the loop for this frame, and the next Update call checks
                // again from here.
                if (owner.messageWindow.isVisible() || (waitingMacro != null && !waitingMacro.isCompleted) || owner.isCameraPlaying() || owner.isBattle)
                    return;
                waitingMacro = null;
                if (landing != null)
                {
                    // ジャンプの下り
                    var ground = owner.map.getTerrainHeight(current.cellX, current.cellZ);
                    // The fall takes the other half of the jump time, easing in from the current
                    // height down to the terrain height of the cell now under the character. A
                    // time of 30 gives 15 for the rise and 15 for the fall.
                    waitingMacro = MapCharacterMoveMacro.addYTweener(current, landing.time / 2, current.pos.Y, ground, MapCharacterMoveMacro.UsingEasingFunction.EaseIn, true);
                    landing = null;
                    // Loops back so the wait check holds the next command until the fall
                    // completes.
                    continue;
                }
                if (commands.Count == 0)
                {
                    // Clearing current ends the event, and isRunning then reports false.
                    current = null;
                    return;
                }
                Exec(commands.Dequeue());
            }
        }

        void Exec(Event.Command cmd)
        {
            switch (cmd.type)
            {
                case Event.Command.CommandType.Message:
                    owner.messageWindow.PushMessage(cmd.text, 0, MessageWindow.WindowType.MESSAGE);
                    break;
                case Event.Command.CommandType.Move:
                    {
                        // count 歩を一歩ずつの命令に分け、ふさがったマスへは進まない
                        if (cmd.count > 1)
                        {
                            // The remaining count-1 steps go to the front of the queue as one new
                            // Move. A count of 3 runs one step now and leaves a Move of 2, which
                            // splits again into one step and a Move of 1.
                            var rest = new List<Event.Command>();
                            rest.Add(new Event.Command { type = cmd.type, dir = cmd.dir, count = cmd.count - 1 });
                            rest.AddRange(commands);
                            commands = new Queue<Event.Command>(rest);
                        }
                        // The character turns even when the step is blocked. DIR_UP gives π, so
                        // getFrontOffset yields dx 0, dz -1.
                        current.setDirectionFromRadian(MapCharacter.convertDirectionToRadian(cmd.dir));
                        int dx, dz;
                        current.getFrontOffset(out dx, out dz);
                        // If the front cell is refused, no tween starts and waitingMacro stays
                        // null, so that step is skipped and the next command runs at once.
                        if (owner.mapEngine.canMove(current.cellX, current.cellZ, current.cellX + dx, current.cellZ + dz, current))
                            waitingMacro = MapCharacterMoveMacro.addXZTweener(current, cmd.dir, false, false, owner.mapDrawer);
                    }
                    break;
                case Event.Command.CommandType.Jump:
                    // The rise eases out to the peak over half the jump time. Storing landing
                    // makes Update issue the fall once this tween completes.
                    waitingMacro = MapCharacterMoveMacro.addYTweener(current, cmd.time / 2, current.pos.Y, current.pos.Y + cmd.height, MapCharacterMoveMacro.UsingEasingFunction.EaseOut, false);
                    landing = cmd;
                    break;
                case Event.Command.CommandType.Camera:
                    // Update waits on this through owner.isCameraPlaying.
                    owner.PlayCamera(cmd.guId);
                    break;
                case Event.Command.CommandType.Variable:
                    owner.owner.data.system.SetVariable(cmd.guId, cmd.value);
                    break;
                case Event.Command.CommandType.Battle:
                    // The current character becomes the enemy, and Update waits while
                    // owner.isBattle is set.
                    owner.StartBattle(cmd.guId, current);
                    break;
            }
        }
    }
}
