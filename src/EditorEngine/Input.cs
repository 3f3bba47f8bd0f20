/*
 * Turns keyboard state into per-frame action flags for two input states, WALK and MENU. Update
 * runs once per frame: it saves the last flags, ORs in the actions of every binding whose keys are
 * all down, and counts how long each action has been held. KeyTest answers held, newly pressed or
 * repeating queries from those tables. Initialize must run first to load the bindings and clear
 * all state.
 */
using System.Collections.Generic;
using System.IO;

namespace Mellero.Engine
{
    public static class Input
    {
        public enum GameState
        {
            NONE,
            WALK,
            MENU,
        }

        public enum StateType
        {
            DIRECT,
            TRIGGER,
            REPEAT,
        }

        public enum KeyStates
        {
            UP = (int)BindProperty.Actions.UP,
            DOWN = (int)BindProperty.Actions.DOWN,
            RIGHT = (int)BindProperty.Actions.RIGHT,
            LEFT = (int)BindProperty.Actions.LEFT,
            DECIDE = (int)BindProperty.Actions.DECIDE,
            CANCEL = (int)BindProperty.Actions.CANCEL,
            MENU = (int)BindProperty.Actions.MENU,
        }

        /// <summary>
        /// A held action repeats from its 24th held frame and every 6 frames after that.
        /// </summary>
        const int REPEAT_START = 24;
        const int REPEAT_INTERVAL = 6;

        static List<BindProperty> bindProperties = new List<BindProperty>();
        /// <summary>
        /// Only the WALK and MENU keys are ever filled, so KeyTest with GameState.NONE always sees
        /// nothing pressed.
        /// </summary>
        static Dictionary<GameState, int> nowActions = new Dictionary<GameState, int>();
        static Dictionary<GameState, int> prevActions = new Dictionary<GameState, int>();
        static Dictionary<int, int> holdFrames = new Dictionary<int, int>();

        public static void Initialize(IInputConfigStreamer streamer, string fileName, string padConfigPath)
        {
            bindProperties = streamer.Read(fileName).BindProperties;
            Config.Initialize(padConfigPath, Properties.Resources.defaultPadConfig);
            if (!File.Exists(padConfigPath))
                Config.Save();
            Config.KeyAssign();
            nowActions.Clear();
            prevActions.Clear();
            holdFrames.Clear();
        }

        public static void Update()
        {
            foreach (GameState state in new[] { GameState.WALK, GameState.MENU })
            {
                int prev;
                nowActions.TryGetValue(state, out prev);
                // Last frame's flags go to prevActions before the reset, and TRIGGER compares
                // against them.
                prevActions[state] = prev;
                nowActions[state] = 0;
            }
            foreach (var bind in bindProperties)
            {
                if (!IsPressed(bind))
                    continue;
                foreach (GameState state in new[] { GameState.WALK, GameState.MENU })
                {
                    // A binding with GameState NONE feeds both states.
                    if (bind.GameState == GameState.NONE || bind.GameState == state)
                        nowActions[state] |= (int)bind.Action;
                }
            }
            int all = nowActions[GameState.WALK] | nowActions[GameState.MENU];
            // Hold counts are kept per action bit, shared by both states, and reset to 0 on the
            // first frame the bit is up.
            for (int bit = 1; bit < (int)BindProperty.Actions.AMOUNT; bit <<= 1)
            {
                int frames;
                holdFrames.TryGetValue(bit, out frames);
                holdFrames[bit] = (all & bit) != 0 ? frames + 1 : 0;
            }
        }

        static bool IsPressed(BindProperty bind)
        {
            // Every input of the binding must be down at once.
            foreach (var input in bind.InputProperties)
            {
                // パッドとマウスの入力装置はこの環境にないので、キーボードのみ調べる
                if (input.Item1 < 0 || !SharpKmyIO.Keyboard.isDown(input.Item1))
                    return false;
            }
            // A binding with no inputs is never pressed.
            return bind.InputProperties.Count > 0;
        }

        public static bool KeyTest(StateType type, KeyStates key, GameState state)
        {
            int now, prev;
            nowActions.TryGetValue(state, out now);
            prevActions.TryGetValue(state, out prev);
            bool down = (now & (int)key) != 0;
            switch (type)
            {
                case StateType.TRIGGER:
                    return down && (prev & (int)key) == 0;
                case StateType.REPEAT:
                    int frames;
                    holdFrames.TryGetValue((int)key, out frames);
                    // REPEAT is true on the first pressed frame, then at hold counts 24, 30, 36
                    // and so on.
                    return down && ((prev & (int)key) == 0 || (frames >= REPEAT_START && (frames - REPEAT_START) % REPEAT_INTERVAL == 0));
                default:
                    return down;
            }
        }
    }
}
