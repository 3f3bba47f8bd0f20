/*
 * Defines the XML shape of the window parameter file: sixteen named elements, each bound to a
 * parameter object of one of three types. The parameterless constructor gives every property an
 * object. XmlSerializer relies on this when it creates the root and fills only the elements it
 * finds, so absent elements keep those defaults. AllZero builds an explicitly zeroed set, and
 * HasInvalidParameter walks all sixteen through their shared base to report whether any is
 * invalid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Mellero.Engine
{
    [XmlRoot("windowparameters")]
    public class WindowParameters
    {
        /// <summary>
        /// The element name strings are the file format. Properties can be renamed freely, but
        /// changing a string makes existing files lose that entry, which then falls back to the
        /// constructor default. Several names differ from their property; for example,
        /// item_description feeds ItemNumWindowParameter.
        /// </summary>
        [XmlElement("menu")]
        public WindowParameter MenuWindowParameter { get; set; }
        [XmlElement("first")]
        public WindowParameter FirstWindowParameter { get; set; }
        [XmlElement("second")]
        public WindowParameter SecondWindowParameter { get; set; }
        [XmlElement("third")]
        public WindowParameter ThirdWindowParameter { get; set; }
        [XmlElement("config")]
        public WindowParameter ConfigWindowParameter { get; set; }
        [XmlElement("save")]
        public WindowParameter SaveWindowParameter { get; set; }
        [XmlElement("ask")]
        public WindowParameter AskWindowParameter { get; set; }
        [XmlElement("item_description")]
        public WindowParameter ItemNumWindowParameter { get; set; }
        [XmlElement("skill_preview")]
        public WindowParameter SkillPreviewWindowParameter { get; set; }
        [XmlElement("skill_description")]
        public WindowParameter SkillDescriptionWindowParameter { get; set; }
        [XmlElement("equipment_preview")]
        public WindowParameter EquipmentPreviewWindowParameter { get; set; }
        [XmlElement("status_preview")]
        public WindowParameter StatusWindowParameter { get; set; }
        /// <summary>
        /// These two use the moving variant, whose constructor takes six values instead of four;
        /// the last pair below use the image variant with four.
        /// </summary>
        [XmlElement("info")]
        public MovingWindowParameter SimpleExplanationWindowParameter { get; set; }
        [XmlElement("chracter_bust_up")]
        public MovingWindowParameter CharacterBustUpDrawer { get; set; }
        [XmlElement("close")]
        public MovingImageParameter CloseImageParameter { get; set; }
        [XmlElement("side_input")]
        public MovingImageParameter SideInputParameter { get; set; }

        /// <summary>
        /// Keeps every property non-null so HasInvalidParameter can call into each one without a
        /// null check.
        /// </summary>
        public WindowParameters() {
            MenuWindowParameter = new WindowParameter();
            FirstWindowParameter = new WindowParameter();
            SecondWindowParameter = new WindowParameter();
            ThirdWindowParameter = new WindowParameter();
            ConfigWindowParameter = new WindowParameter();
            SaveWindowParameter = new WindowParameter();
            AskWindowParameter = new WindowParameter();
            ItemNumWindowParameter = new WindowParameter();
            SkillPreviewWindowParameter = new WindowParameter();
            SkillDescriptionWindowParameter = new WindowParameter();
            EquipmentPreviewWindowParameter = new WindowParameter();
            StatusWindowParameter = new WindowParameter();
            SimpleExplanationWindowParameter = new MovingWindowParameter();
            CharacterBustUpDrawer = new MovingWindowParameter();
            CloseImageParameter = new MovingImageParameter();
            SideInputParameter = new MovingImageParameter();
        }

        /// <summary>
        /// Object initializers run after the constructor, so the sixteen default objects are
        /// created first and then replaced by the zeroed ones.
        /// </summary>
        public static WindowParameters AllZero() {
            return new WindowParameters() {
                MenuWindowParameter = new WindowParameter(0, 0, 0, 0),
                FirstWindowParameter = new WindowParameter(0, 0, 0, 0),
                SecondWindowParameter = new WindowParameter(0, 0, 0, 0),
                ThirdWindowParameter = new WindowParameter(0, 0, 0, 0),
                ConfigWindowParameter = new WindowParameter(0, 0, 0, 0),
                SaveWindowParameter = new WindowParameter(0, 0, 0, 0),
                AskWindowParameter = new WindowParameter(0, 0, 0, 0),
                ItemNumWindowParameter = new WindowParameter(0, 0, 0, 0),
                SkillPreviewWindowParameter = new WindowParameter(0, 0, 0, 0),
                SkillDescriptionWindowParameter = new WindowParameter(0, 0, 0, 0),
                EquipmentPreviewWindowParameter = new WindowParameter(0, 0, 0, 0),
                StatusWindowParameter = new WindowParameter(0, 0, 0, 0),
                SimpleExplanationWindowParameter = new MovingWindowParameter(0, 0, 0, 0, 0, 0),
                CharacterBustUpDrawer = new MovingWindowParameter(0, 0, 0, 0, 0, 0),
                CloseImageParameter = new MovingImageParameter(0, 0, 0, 0),
                SideInputParameter = new MovingImageParameter(0, 0, 0, 0)
            };
        }

        public bool HasInvalidParameter() {
            // The list must name all sixteen properties, because a property added to the class but
            // not listed here is never validated. Each entry must be non-null, or the call below
            // throws.
            List<WindowParameterBase> parameters = new List<WindowParameterBase> {
                MenuWindowParameter,
                FirstWindowParameter,
                SecondWindowParameter,
                ThirdWindowParameter,
                ConfigWindowParameter,
                SaveWindowParameter,
                AskWindowParameter,
                ItemNumWindowParameter,
                SkillPreviewWindowParameter,
                SkillDescriptionWindowParameter,
                EquipmentPreviewWindowParameter,
                StatusWindowParameter,
                SimpleExplanationWindowParameter,
                CharacterBustUpDrawer,
                CloseImageParameter,
                SideInputParameter
            };
            // Any stops at the first entry that reports invalid, in list order, and returns false
            // only when all sixteen pass.
            return parameters.Any(x => x.IsAnyParametersInvalid());
        }
    }
}
