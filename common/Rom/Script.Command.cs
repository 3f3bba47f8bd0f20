/*
 * Commands of an older script format. Each Command has a FuncType and an ordered list of Attr
 * values, each holding an int, a float, a Guid or a map spot. The base Attr getters return 0 or
 * Guid.Empty, so any attribute can be read as any type without throwing. pushAttr appends in call
 * order, so a reader must take values back in the same order they were pushed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    // 旧形式のイベントシートが参照するスクリプト (DataConverter が読み書きする)
    public partial class Script : RomItem
    {
        public class Attr
        {
            public virtual int GetInt() { return 0; }
            /// <summary>
            /// GetFloat falls back to GetInt, so an IntAttr reads as a float without its own
            /// override.
            /// </summary>
            public virtual float GetFloat() { return GetInt(); }
            public virtual Guid GetGuid() { return Guid.Empty; }
        }

        public class IntAttr : Attr
        {
            public int value;

            public IntAttr() { }
            public IntAttr(int value) { this.value = value; }

            public override int GetInt() { return value; }
        }

        public class FloatAttr : Attr
        {
            public float value;

            public FloatAttr() { }
            public FloatAttr(float value) { this.value = value; }

            /// <summary>
            /// The cast cuts toward zero: 2.7 reads as 2 and -2.7 as -2.
            /// </summary>
            public override int GetInt() { return (int)value; }
            public override float GetFloat() { return value; }
        }

        public class GuidAttr : Attr
        {
            public Guid value;

            public GuidAttr() { }
            public GuidAttr(Guid value) { this.value = value; }

            public override Guid GetGuid() { return value; }
        }

        // マップ上のスポット (Map.Place) を指す位置
        public class SpotAttr : Attr
        {
            public Guid mapGuid;
            public int id;
            public Vector3 pos;

            public SpotAttr() { }
            public SpotAttr(Vector3 pos) { this.pos = pos; }
            /// <summary>
            /// Copies the place's id and position and keeps the map GUID, which GetGuid returns.
            /// </summary>
            public SpotAttr(Guid mapGuid, Map.Place place)
            {
                this.mapGuid = mapGuid;
                id = place.id;
                pos = place.pos;
            }

            public override Guid GetGuid() { return mapGuid; }
        }

        [XmlType("ScriptCommand")]
        public partial class Command
        {
            public enum FuncType
            {
                Dialogue,
                MoveToLocation,
                MoveToMarker,
                ChangeCameraMode,
                ChangeCameraModeV2,
                SetTrackingCameraSheetV2,
                ChangeCameraByAction,
                EndForChoiceTable,
                ChangeFade,
                ChangeMainMapCharacterGraphicWithFadeIn,
                IsPlayerHIT,
                DeleteMainMapEffect,
                MoveMainMapEffect,
                CreateMainMapEffect,
                CheckMainMapEffect,
                ChangeFilter,
                ChangeCompass,
                SetMessageWindowStyle,
                ChangeMainMapCharacterGraphic,
                SetMainMapCharacterColor,
            }

            [XmlAttribute]
            public FuncType type;
            /// <summary>
            /// Listing each subclass lets XmlSerializer write and read the derived types in one
            /// list, each under its own element name.
            /// </summary>
            [XmlArrayItem(typeof(IntAttr)), XmlArrayItem(typeof(FloatAttr)), XmlArrayItem(typeof(GuidAttr)), XmlArrayItem(typeof(SpotAttr))]
            public List<Attr> attrList = new List<Attr>();

            public void pushAttr(int value) { attrList.Add(new IntAttr(value)); }
            public void pushAttr(float value) { attrList.Add(new FloatAttr(value)); }
            /// <summary>
            /// Booleans are stored as IntAttr 1 or 0, so they are read back with GetInt.
            /// </summary>
            public void pushAttr(bool value) { attrList.Add(new IntAttr(value ? 1 : 0)); }
            public void pushAttr(Guid value) { attrList.Add(new GuidAttr(value)); }
        }

        [XmlArrayItem("cmd")]
        public List<Command> commands = new List<Command>();
    }
}
