/*
 * Describes one input binding: a list of (int, InputIds, float) entries tied to one game action
 * and the game state it applies to. Both constructors copy the entry list, and the one without a
 * state uses Input.GameState.NONE. Actions gives each action its own bit, and InputIds numbers the
 * input sources from 0 for use as indexes.
 */
using System;
using System.Collections.Generic;

namespace Mellero.Engine
{
    public struct BindProperty
    {
        // 入力信号と値の無い割り振り
        public List<Tuple<int, InputIds, float>> InputProperties { get; private set; }
        // ゲーム上の役割
        public Actions Action { get; private set; }
        // 入力情報を割り振るゲームステート（メニューかダンジョンか）
        public Input.GameState GameState { get; private set; }

        /// <summary>
        /// Leaves the binding at state NONE; the config reader instead uses the three-argument form
        /// with the state read from the file.
        /// </summary>
        public BindProperty(List<Tuple<int, InputIds, float>> inputProperties, Actions action)
        {
            // The copy keeps the struct's entries apart from the caller's list.
            this.InputProperties = new List<Tuple<int, InputIds, float>>(inputProperties);
            this.Action = action;
            this.GameState = Input.GameState.NONE;
        }

        public BindProperty(List<Tuple<int, InputIds, float>> inputProperties, Actions action, Input.GameState gameState)
        {
            this.InputProperties = new List<Tuple<int, InputIds, float>>(inputProperties);
            this.Action = action;
            this.GameState = gameState;
        }

        /// <summary>
        /// Each action is a distinct bit, so a set of actions fits in one int mask. Bits 25 and 26
        /// are unused, BRAKE is bit 27, and AMOUNT follows it as (1 &lt;&lt; 27) + 1.
        /// </summary>
        public enum Actions
        {
            NONE = 0,
            UP = (1 << 0),  // 上
            DOWN = (1 << 1),  // 下
            RIGHT = (1 << 2),  // 右
            LEFT = (1 << 3),  // 左
            DECIDE = (1 << 4),  // Decide
            CANCEL = (1 << 5),  // Cancel
            MENU = (1 << 6),  // Menu
            L = (1 << 7),  // L
            R = (1 << 8),  // R
            CAMERA_VERTICAL_ROT_UP = (1 << 9),  // カメラアップ
            CAMERA_VERTICAL_ROT_DOWN = (1 << 10),  // カメラダウン
            CAMERA_HORIZONTAL_ROT_CLOCKWISE = (1 << 11),  // カメラ左周り
            CAMERA_HORIZONTAL_ROT_COUNTER_CLOCKWISE = (1 << 12), // カメラ右周り
            CAMERA_ZOOM_IN = (1 << 13), // カメラズームイン
            CAMERA_ZOOM_OUT = (1 << 14), // カメラズームアウト
            CAMERA_POSITION_RESET = (1 << 15), // カメラ位置リセット
            CAMERA_CONTROL_MODE_CHANGE = (1 << 16), // カメラコントロールモード変更
            DASH = (1 << 17), // ダッシュ
            VR_CALIBRATION = (1 << 18), // VRのポーズキャリブレーション
            VR_SYNC_CAMERA = (1 << 19), // いい感じのカメラにしてくれ
            JUMP = (1 << 20), // ジャンプ
            ACTION1 = (1 << 21),
            ACTION2 = (1 << 22),
            ACTION3 = (1 << 23),
            TOUCH = (1 << 24), // タッチ
            BRAKE = (1 << 27),
            AMOUNT,
        }

        /// <summary>
        /// InputProperty のインデックスのエイリアス
        /// </summary>
        public enum InputIds
        {
            /// <summary>
            /// Values run in sequence from 0, so AMOUNT is 44, the count of real ids. The names do
            /// not follow the values: PAD_BUTTON7 is 4 and PAD_BUTTON0 is 10.
            /// </summary>
            NONE = -1,
            DPAD_UP = 0,
            DPAD_DOWN,
            DPAD_LEFT,
            DPAD_RIGHT,
            PAD_BUTTON7,
            PAD_BUTTON6,
            PAD_BUTTON8,
            PAD_BUTTON9,
            PAD_BUTTON4,
            PAD_BUTTON5,
            PAD_BUTTON0,
            PAD_BUTTON1,
            PAD_BUTTON2,
            PAD_BUTTON3,
            PAD_BUTTON10,
            PAD_BUTTON11,
            PAD_LEFT_THUMB_X,
            PAD_LEFT_THUMB_Y,
            PAD_RIGHT_THUMB_X,
            PAD_RIGHT_THUMB_Y,
            MOUSE_POS_X,
            MOUSE_POS_Y,
            MOUSE_BUTTON_L,
            MOUSE_BUTTON_R,
            MOUSE_BUTTON_M,
            MOUSE_WHEEL,
            /// <summary>
            /// From here on, axes are split into one id per direction: MOUSE_WHEEL_PLUS (26) is
            /// wheel up and MOUSE_WHEEL_MINUS (27) is wheel down.
            /// </summary>
            MOUSE_WHEEL_PLUS, // 上方向
            MOUSE_WHEEL_MINUS, // 下方向
            PAD_LEFT_THUMB_X_PLUS, // 左アナログスティック右
            PAD_LEFT_THUMB_X_MINUS, // 左アナログスティック左
            PAD_LEFT_THUMB_Y_PLUS, // 左アナログスティック上
            PAD_LEFT_THUMB_Y_MINUS, // 左アナログスティック下
            PAD_RIGHT_THUMB_X_PLUS, // 右アナログスティック右
            PAD_RIGHT_THUMB_X_MINUS, // 右アナログスティック左
            PAD_RIGHT_THUMB_Y_PLUS, // 右アナログスティック上
            PAD_RIGHT_THUMB_Y_MINUS, // 右アナログスティック下
            PAD_LEFT_PRESSED_THUMB_X_PLUS, // 左アナログスティック押下右
            PAD_LEFT_PRESSED_THUMB_X_MINUS, // 左アナログスティック押下左
            PAD_LEFT_PRESSED_THUMB_Y_PLUS, // 左アナログスティック押下上
            PAD_LEFT_PRESSED_THUMB_Y_MINUS, // 左アナログスティック押下下
            PAD_RIGHT_PRESSED_THUMB_X_PLUS, // 右アナログスティック押下右
            PAD_RIGHT_PRESSED_THUMB_X_MINUS, // 右アナログスティック押下左
            PAD_RIGHT_PRESSED_THUMB_Y_PLUS, // 右アナログスティック押下上
            PAD_RIGHT_PRESSED_THUMB_Y_MINUS, // 右アナログスティック押下下
            AMOUNT
        }
    }
}
