/*
 * Extends GameSettings with nested setting groups, a DLC list, variable names, camera settings for
 * conversion, battle camera pairs, a screen width and a long set of graphic Guids. It also adds
 * condition and attribute wording to the glossary. Each battle scene has a start setting, an end
 * setting and a time, the same shape as the start, end and time arguments of
 * Camera.convertOldCameraToNewCamera.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    // 旧バージョンから変換するときに読み書きする設定
    public partial class GameSettings
    {
        /// <summary>
        /// names is written as name elements. loaded is a separate flag, so an empty list can be
        /// told apart by that flag.
        /// </summary>
        public class VariableDefs
        {
            public bool loaded;
            [XmlArrayItem("name")]
            public List<string> names = new List<string>();
        }

        public class ControlSettings
        {
            public float steeringSpeed = 1;
            public bool carSteeringMode;
        }

        /// <summary>
        /// Each scene has a start and an end setting and its own time. normal stands alone, with no
        /// end setting or time.
        /// </summary>
        public class BattleCameraSettings
        {
            public ThirdPersonCameraSettings start = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings normal = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings attackStart = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings attackEnd = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings skillStart = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings skillEnd = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings itemStart = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings itemEnd = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings resultStart = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings resultEnd = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings wipeStart = new ThirdPersonCameraSettings();
            public ThirdPersonCameraSettings wipeEnd = new ThirdPersonCameraSettings();
            /// <summary>
            /// Each time is the length given to one start-to-end pair, 1 by default.
            /// </summary>
            public float startTime = 1;
            public float attackTime = 1;
            public float skillTime = 1;
            public float itemTime = 1;
            public float resultTime = 1;
            public float wipeTime = 1;
        }

        public bool needToAddSgb1Dlc;
        /// <summary>
        /// Each Guid is written as a guid element.
        /// </summary>
        [XmlArrayItem("guid")]
        public List<Guid> dlcList = new List<Guid>();
        /// <summary>
        /// These groups are created up front, so a settings object read from XML without these
        /// elements still holds non-null groups.
        /// </summary>
        public VariableDefs varDefs = new VariableDefs();
        public ThirdPersonCameraSettings tpCamera = new ThirdPersonCameraSettings();
        /// <summary>
        /// Starts from getDefaultForFps rather than a plain new setting, unlike tpCamera.
        /// </summary>
        public ThirdPersonCameraSettings fpCameraForConvert = ThirdPersonCameraSettings.getDefaultForFps();
        public bool hideStart;
        public ControlSettings controlSettings = new ControlSettings();
        public BattleCameraSettings battleCamera = new BattleCameraSettings();
        /// <summary>
        /// 960 unless the data sets another width.
        /// </summary>
        public int screenWidth = 960;

        /// <summary>
        /// Each Graphic field holds the Guid of one interface graphic. None has an initializer
        /// here, so each stays unset until data or other code assigns it.
        /// </summary>
        public Guid GraphicBattleCommand2D;
        public Guid GraphicBattleCommand3D;
        public Guid GraphicBattleMessage;
        public Guid GraphicBattleMessageCursorSprite;
        public Guid GraphicBattleResult;
        public Guid GraphicBattleSkillItemList;
        public Guid GraphicBattleStatus3D;
        public Guid GraphicBattleStatusBG;
        public Guid GraphicBattleStatusBGEffect;
        public Guid GraphicChoiceWindow;
        public Guid GraphicDamageNumberSprite;
        public Guid GraphicEscapeSprite;
        public Guid GraphicExpBar;
        public Guid GraphicExpBarMax;
        public Guid GraphicExpPanel;
        public Guid GraphicGameSprite;
        public Guid GraphicInformationPanel;
        public Guid GraphicInputCancelSprite;
        public Guid GraphicInputDeleteSprite;
        public Guid GraphicInputEndSprite;
        public Guid GraphicInputType0Sprite;
        public Guid GraphicInputType1Sprite;
        public Guid GraphicInputType2Sprite;
        public Guid GraphicInputType3Sprite;
        public Guid GraphicLevelUpSprite;
        public Guid GraphicLvPanel;
        public Guid GraphicMenuCloseSprite;
        public Guid GraphicMenuPageLeftSprite;
        public Guid GraphicMenuPageRightSprite;
        public Guid GraphicMenuWindow;
        public Guid GraphicMessageWindow;
        public Guid GraphicNewSprite;
        public Guid GraphicPageIconsSprite;
        public Guid GraphicResultCharSprite;
        public Guid GraphicReturnSprite;
        public Guid GraphicSelectableFrame;
        public Guid GraphicSelectedFrame;
        public Guid GraphicShopLeftRightSprite;
        public Guid GraphicSkillPanel;
        public Guid GraphicStatusBar;
        public Guid GraphicStatusBarPanel;
        public Guid GraphicSubMenuWindow;
        public Guid GraphicTitleCursorSprite;
        public Guid GraphicVRCtrlPartsBSprite;
        public Guid GraphicVRCtrlPartsSprite;
        public Guid GraphicVrpadASprite;
        public Guid GraphicVrpadBSprite;
        public Guid GraphicVrpadBackSprite;
        public Guid GraphicVrpadDownSprite;
        public Guid GraphicVrpadHomeSprite;
        public Guid GraphicVrpadLButtonSprite;
        public Guid GraphicVrpadLStickBaseSprite;
        public Guid GraphicVrpadLStickSprite;
        public Guid GraphicVrpadLTSprite;
        public Guid GraphicVrpadLThumbSprite;
        public Guid GraphicVrpadLeftSprite;
        public Guid GraphicVrpadRButtonSprite;
        public Guid GraphicVrpadRStickBaseSprite;
        public Guid GraphicVrpadRStickSprite;
        public Guid GraphicVrpadRTSprite;
        public Guid GraphicVrpadRThumbSprite;
        public Guid GraphicVrpadRightSprite;
        public Guid GraphicVrpadStartSprite;
        public Guid GraphicVrpadUpSprite;
        public Guid GraphicVrpadXSprite;
        public Guid GraphicVrpadYSprite;

        public partial class Glossary
        {
            /// <summary>
            /// An array kept in this order, so code that reaches a name by index depends on the
            /// order. Each name is written as a name element.
            /// </summary>
            [XmlArrayItem("name")]
            public string[] attrNames =
            {
                "None", "Fire", "Ice", "Thunder", "Wind", "Light", "Dark",
                "Poison", "Sleep", "Paralysis", "Death", "Confusion", "Fascination",
                "Earth", "Water", "Holy", "Curse",
            };
            /// <summary>
            /// Each text has one {0} slot. A text without one still formats, but leaves out the
            /// argument.
            /// </summary>
            public string battle_poison = "{0} is hurt by poison.";
            public string battle_recover_poison = "{0} is no longer poisoned.";
            public string battle_sleep = "{0} is asleep.";
            public string battle_recover_sleep = "{0} woke up.";
            public string battle_paralysis = "{0} is paralysed.";
            public string battle_recover_paralysis = "{0} can move again.";
            public string battle_recover_dead = "{0} came back to life.";
            public string battle_confusion = "{0} is confused.";
            public string battle_recover_confusion = "{0} came to their senses.";
            public string battle_fascination = "{0} is charmed.";
            public string battle_recover_fascination = "{0} is no longer charmed.";
        }
    }
}
