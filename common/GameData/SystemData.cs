/*
 * Holds the player's settings, total play time and a list of integer variables keyed by Guid, all
 * written by XmlSerializer as public fields. restoreDefaults resets only the settings, SetVariable
 * updates or appends a variable, and GetPlayTime formats the seconds counter as hours, minutes and
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Mellero.Common.GameData
{
    public class SystemData
    {
        /// <summary>
        /// In declared order these run from MOMENT at 0 to SLOW at 3.
        /// </summary>
        public enum MessageSpeed
        {
            MOMENT,
            FAST,
            NORMAL,
            SLOW,
        }

        // index 0 keeps the cursor where it was, 1 puts it back on the first row;
        // the windows name the second value six ways
        public enum CursorPosition
        {
            KEEP,
            MEMORY = KEEP,
            NOT_KEEP,
            DEFAULT_SELECT = NOT_KEEP,
            LAST = NOT_KEEP,
            SAVE_WINDOW = NOT_KEEP,
            Cast = NOT_KEEP,
            LEFT = NOT_KEEP,
            Save = NOT_KEEP,
        }

        /// <summary>
        /// There is one entry per Guid as long as variables are written only through SetVariable.
        /// </summary>
        public class Variable
        {
            [XmlAttribute]
            public Guid guId;
            [XmlAttribute]
            public int value;
        }

        public const int DEFAULT_VOLUME = 100;

        public int bgmVolume = DEFAULT_VOLUME;
        public int seVolume = DEFAULT_VOLUME;
        public MessageSpeed messageSpeed = MessageSpeed.NORMAL;
        public CursorPosition cursorPosition = CursorPosition.KEEP;
        public bool saveAvailable = true;
        /// <summary>
        /// Counted in seconds; GetPlayTime treats a negative value as 0.
        /// </summary>
        public double playTime;
        public List<Variable> variables = new List<Variable>();

        public void restoreDefaults()
        {
            bgmVolume = DEFAULT_VOLUME;
            seVolume = DEFAULT_VOLUME;
            messageSpeed = MessageSpeed.NORMAL;
            cursorPosition = CursorPosition.KEEP;
        }

        public void SetVariable(Guid guId, int value)
        {
            // Linear search: an unknown Guid gets a new entry, and a known one is overwritten.
            var v = variables.FirstOrDefault(x => x.guId == guId);
            if (v == null)
            {
                v = new Variable { guId = guId };
                variables.Add(v);
            }
            v.value = value;
        }

        public string GetPlayTime()
        {
            var t = TimeSpan.FromSeconds(Math.Max(0, playTime));
            // Shows total hours, not wrapped at a day: 90061 seconds gives 25:01:01, and 100 hours
            // or more print with three digits.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
        }
    }
}
