/*
 * Describes a map event: its grid cell, trigger, on/off switch, command list and older sheet-based
 * data. All of it is laid out for XML, with commands as compact elements made only of attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    // マップ上のイベント: 話しかけるか踏むと commands を順に実行する
    public class Event : RomItem
    {
        // 旧形式: 条件ごとのシート (見た目・向き・スクリプト)
        public class Sheet
        {
            public string name = "";
            public Guid graphic;
            public int direction;
            public Guid script;
        }

        public enum TriggerType
        {
            Talk,
            Touch,
        }

        /// <summary>
        /// Each field is an XML attribute on one element. Fields a command does not use keep their
        /// defaults, such as count 1 and time 0.5.
        /// </summary>
        public class Command
        {
            public enum CommandType
            {
                Message,
                Move,
                Jump,
                Camera,
                Variable,
                Battle,
            }

            [XmlAttribute]
            public CommandType type;
            [XmlAttribute]
            public string text = "";
            [XmlAttribute]
            public int dir;
            [XmlAttribute]
            public int count = 1;
            [XmlAttribute]
            public float height;
            [XmlAttribute]
            public float time = 0.5f;
            [XmlAttribute]
            public Guid guId;
            [XmlAttribute]
            public int value;
        }

        public bool use = true;
        public int x;
        public int z;
        public TriggerType trigger = TriggerType.Talk;
        public string script = "";
        [XmlIgnore]
        public Microsoft.Xna.Framework.Vector3 pos
        {
            get { return new Microsoft.Xna.Framework.Vector3(x + 0.5f, 0, z + 0.5f); }
        }
        [XmlArrayItem("cmd")]
        public List<Command> commands = new List<Command>();
        [XmlArrayItem("sheet")]
        public List<Sheet> sheetList = new List<Sheet>();
        public string templateInfo = "";
    }
}
