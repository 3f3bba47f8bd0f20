/*
 * Reads a text input configuration into an InputProperty of key bindings and deadzone values. Read
 * walks the file line by line. Version and DirectInput lines set public fields, :WALK and :MENU
 * switch the game state stamped on later bindings, Deadzone lines set one of six stored deadzones,
 * and blank and // lines are skipped. Any other line goes to BindPropertyGenerator. Failing lines
 * are collected by number and reported together in one warning box. Deadzones, ver, useDInput and
 * the current state live on the instance, so they carry over between Read calls on the same
 * object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Windows.Forms;
using Mellero.Common; using static Mellero.Common.Util;

namespace Mellero.Engine
{
    /// <summary>
    /// The constructor copies the binding list, so later changes to the caller's list do not reach
    /// this value.
    /// </summary>
    public struct InputProperty
    {
        public List<BindProperty> BindProperties { get; private set; } // 入力情報

        // デッドゾーン情報
        public float DeadZoneLeftThumb { get; private set; }   // 左アナログスティック
        public float DeadZoneRightThumb { get; private set; }   // 右アナログスティック
        public float DeadZoneLeftTrigger { get; private set; }   // 左トリガー
        public float DeadZoneRightTrigger { get; private set; }   // 右トリガー
        public float DeadZoneMouse { get; private set; }   // マウス
        public float DeadZoneMouseWheel { get; private set; }   // マウスホイール

        public InputProperty(List<BindProperty> bindProperties, float deadZoneLeftThumb, float deadZoneRightThumb, float deadZoneLeftTrigger, float deadZoneRightTrigger, float deadZoneMouse, float deadZoneMouseWheel)
        {
            this.BindProperties = new List<BindProperty>(bindProperties);

            // デッドゾーン情報
            this.DeadZoneLeftThumb = deadZoneLeftThumb;
            this.DeadZoneRightThumb = deadZoneRightThumb;
            this.DeadZoneLeftTrigger = deadZoneLeftTrigger;
            this.DeadZoneRightTrigger = deadZoneRightTrigger;
            this.DeadZoneMouse = deadZoneMouse;
            this.DeadZoneMouseWheel = deadZoneMouseWheel;
        }
    }

    public class TextInputConfigStreamer : IInputConfigStreamer
    {
        /// <summary>
        /// Names are matched literally against the second word of a Deadzone line; NONE means no
        /// name matched.
        /// </summary>
        enum DeadzoneButtons
        {
            NONE = -1,
            PAD_LEFT_THUMB,
            PAD_RIGHT_THUMB,
            PAD_LEFT_TRIGGER,
            PAD_RIGHT_TRIGGER,
            MOUSE,
            MOUSE_WHEEL,
            AMOUNT,
        }

        /// <summary>
        /// A Deadzone line needs the keyword, a button name and a value, e.g. "Deadzone
        /// PAD_LEFT_THUMB 0.2".
        /// </summary>
        const int MINIMUM_SETTING_AMOUNT = 3;
        const float DEFAULT_DEADZONE = 0.3f;

        /// <summary>
        /// These start at 0.3 and change only on valid Deadzone lines, so an unset one keeps the
        /// default or a previous Read's value.
        /// </summary>
        float deadZoneLeftThumb = DEFAULT_DEADZONE;
        float deadZoneRightThumb = DEFAULT_DEADZONE;
        float deadZoneLeftTrigger = DEFAULT_DEADZONE;
        float deadZoneRightTrigger = DEFAULT_DEADZONE;
        float deadZoneMouse = DEFAULT_DEADZONE;
        float deadZoneMouseWheel = DEFAULT_DEADZONE;

        public string ver;
        public bool useDInput;
        /// <summary>
        /// Game state stamped on bindings; it keeps its field default until a :WALK or :MENU line
        /// is read.
        /// </summary>
        Input.GameState currentRegisterGameState;

        public const string CONFIG_EXTENSION = ".cfg";

        public InputProperty Read(string fileName)
        {
            var properties = new List<BindProperty>();
            var errorLines = new List<int>();

            // A missing file shows a warning box and yields empty bindings with every deadzone at
            // 0.3, not an exception.
            if (!file.exists(fileName))
            {
                MessageBox.Show(string.Format(Properties.Resources.str_WarnimgCantFindFile2, fileName), Properties.Resources.str_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return new InputProperty(new List<BindProperty>(), DEFAULT_DEADZONE, DEFAULT_DEADZONE, DEFAULT_DEADZONE, DEFAULT_DEADZONE, DEFAULT_DEADZONE, DEFAULT_DEADZONE);
            }

            var bindPropertyGenerator = new BindPropertyGenerator();

            using (StreamReader reader = file.getStreamReader(fileName, System.Text.Encoding.UTF8))
            {
                string line = string.Empty;
                int lineCounter = 0;
                while (reader.Peek() >= 0)
                {
                    // Counted before reading, so the reported line numbers start at 1.
                    lineCounter += 1;

                    line = reader.ReadLine();

                    // The branches are tested in this order, so a line starting with "Ver " or
                    // "Use DirectInput" is never parsed as a binding; "Ver 1.2" stores "1.2".
                    if (line.StartsWith("Ver "))
                    {
                        this.ver = line.Substring(4, line.Length - 4);
                    }
                    else if (line.StartsWith("Use DirectInput"))
                    {
                        // Only ever set to true here; no line in the file turns it off.
                        this.useDInput = true;
                    }
                    else if (line == "")
                    {
                        // 空行の場合無視する
                    }
                    else if (line.Length >= 2 && line[0] == '/' && line[1] == '/')
                    {
                        // コメント行の場合無視する
                    }
                    else if (line.StartsWith(":WALK"))
                    {
                        this.currentRegisterGameState = Input.GameState.WALK;
                    }
                    else if (line.StartsWith(":MENU"))
                    {
                        this.currentRegisterGameState = Input.GameState.MENU;
                    }
                    else if (line.StartsWith("Deadzone"))
                    {
                        var fields = line.Split(' ');

                        int fieldCounter = 1;

                        if (fields.Length < MINIMUM_SETTING_AMOUNT)
                        {
                            errorLines.Add(lineCounter);
                            continue;
                        }

                        var buttonType = DeadzoneButtons.NONE;

                        // Every enum value is compared by its name. AMOUNT also matches its own
                        // name but has no case below, so such a line is accepted and changes
                        // nothing.
                        foreach (DeadzoneButtons button in Enum.GetValues(typeof(DeadzoneButtons)))
                        {
                            if (button.ToString() == fields[fieldCounter])
                                buttonType = button;
                        }

                        if (buttonType == DeadzoneButtons.NONE)
                        {
                            errorLines.Add(lineCounter);
                            continue;
                        }

                        float deadZone = 0.0f;
                        fieldCounter += 1;
                        try
                        {
                            // If Util.Parse throws, the line is marked as an error. A negative
                            // value is then clamped to 0, so -0.5 becomes 0.0.
                            deadZone = Util.Parse(fields[fieldCounter]);
                        }
                        catch (Exception)
                        {
                            errorLines.Add(lineCounter);
                            continue;
                        }

                        deadZone = deadZone < 0.0f ? 0.0f : deadZone;

                        switch (buttonType)
                        {
                            case DeadzoneButtons.PAD_LEFT_THUMB:
                                this.deadZoneLeftThumb = deadZone;
                                break;
                            case DeadzoneButtons.PAD_RIGHT_THUMB:
                                this.deadZoneRightThumb = deadZone;
                                break;
                            case DeadzoneButtons.PAD_LEFT_TRIGGER:
                                this.deadZoneLeftTrigger = deadZone;
                                break;
                            case DeadzoneButtons.PAD_RIGHT_TRIGGER:
                                this.deadZoneRightTrigger = deadZone;
                                break;
                            case DeadzoneButtons.MOUSE:
                                this.deadZoneMouse = deadZone;
                                break;
                            case DeadzoneButtons.MOUSE_WHEEL:
                                this.deadZoneMouseWheel = deadZone;
                                break;
                        }
                    }
                    else
                    {
                        // Any other line is a binding. A null result marks an error, and each
                        // generated binding is rebuilt with the current game state.
                        var tmpBindProperties = bindPropertyGenerator.Generate(line);

                        if (tmpBindProperties != null)
                        {
                            foreach (var bindProperty in tmpBindProperties)
                            {
                                var bp = new BindProperty(bindProperty.InputProperties, bindProperty.Action, this.currentRegisterGameState);
                                properties.Add(bp);
                            }
                        }
                        else
                        {
                            errorLines.Add(lineCounter);
                        }
                    }
                }

                if (errorLines.Count > 0)
                {
                    var errorLinesStr = "";
                    foreach (var el in errorLines)
                    {
                        errorLinesStr = errorLinesStr + el.ToString() + ",";
                    }
                    if (errorLinesStr.Length > 0)
                    {
                        errorLinesStr = errorLinesStr.Remove(errorLinesStr.Length - 1, 1);
                    }
                    MessageBox.Show(string.Format(Properties.Resources.str_WarnimgConfigFileLine, fileName, errorLinesStr), Properties.Resources.str_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            // Returns the deadzones the instance now holds, including ones set by earlier reads.
            return new InputProperty(properties, deadZoneLeftThumb, deadZoneRightThumb, deadZoneLeftTrigger, deadZoneRightTrigger, deadZoneMouse, deadZoneMouseWheel);
        }

        public void Write(string fileName, InputProperty inputProperty)
        {
            throw new NotSupportedException();
        }
    }
}
