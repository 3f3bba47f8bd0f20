using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    public class GameSettings : RomItem
    {
        public class Meta
        {
            public string subTitle = "";
            public string author = "";
        }

        public class SystemGraphics
        {
            public Guid menuWindow;
            public Guid choiceWindow;
            public Guid menuSelected;
            public Guid menuSelectable;
            public Guid subMenuWindow;
        }

        public class ActionSettings
        {
            public class Player
            {
                public bool disableDive;
            }

            public Player player = new Player();
        }

        public Meta meta = new Meta();
        public ActionSettings actionSettings = new ActionSettings();
        public bool isTpsMode;
        public Guid startMap;
        public int startX;
        public int startZ;
        public int startMoney;
        [XmlArrayItem("guid")]
        public List<Guid> party = new List<Guid>();
        [XmlArrayItem("guid")]
        public List<Guid> reserve = new List<Guid>();
        [XmlArrayItem("stack")]
        public List<StartItem> startItems = new List<StartItem>();
        public int saveSlotNum = 4;
        public Glossary glossary = new Glossary();
        public SystemGraphics systemGraphics = new SystemGraphics();

        public Guid pageIcon;
        public Guid scrollIcon;
        public Guid equipEffectIcon;
        public Guid GraphicEquipIconsSprite;
        public Guid GraphicMapPlayerIconSprite;
        public Guid GraphicMenuCusorSprite;

        public MenuSettings menuSettings = new MenuSettings();
        public MenuSettings loadingScreen = new MenuSettings();
        public MenuSettings mapNameSettings = new MenuSettings();
        public MenuSettings gameoverSettings = new MenuSettings();
        public MenuSettings gamestartSettings = new MenuSettings();
        public MenuSettings gameclearSettings = new MenuSettings();
        public MenuSettings messageWindowSettings = new MenuSettings();
        public MenuSettings openingDemoSettings = new MenuSettings();
        public MenuSettings endingDemoSettings = new MenuSettings();
        public MenuSettings staffRollSettings = new MenuSettings();
        public MenuSettings virtualControllerSettings = new MenuSettings();
        public MenuSettings choicesWindowSettings = new MenuSettings();
        public MenuSettings shopWindowSettings = new MenuSettings();
        public MenuSettings battle2dSettings = new MenuSettings();
        public MenuSettings battle3dSettings = new MenuSettings();
        public MenuSettings mapWindowSettings = new MenuSettings();
        public MenuSettings memberWindowSettings = new MenuSettings();
        public MenuSettings dictionaryWindowSettings = new MenuSettings();
        public MenuSettings scoreBoardSettings = new MenuSettings();
        public MenuSettings titleSplashSettings = new MenuSettings();
        public MenuSettings titleSettings = new MenuSettings();
        public MenuSettings newControlMenuSettiings = new MenuSettings();

        public class Glossary
        {
            public string newGame = "New Game";
            public string item = "Items";
            public string skill = "Skills";
            public string equipment = "Equipment";
            public string status = "Status";
            public string save = "Save";
            public string config = "Settings";
            public string exit = "Quit";
            public string close = "Close";
            public string member = "Party";
            public string dictionary = "Bestiary";
            public string map = "Map";
            public string yes = "Yes";
            public string no = "No";
            public string askOverwrite = "Overwrite this save?";
            public string askExitGame = "Return to the title?";
            public string saved = "Saved.";
            public string saveData = "Save ";
            public string whoUseItOn = "Use it on whom?";
            public string inventoryFullRemoveEquip = "The inventory is full.";
            public string noItem = "No items";
            public string noSkill = "No skills";
            public string removeItem = "(Remove)";
            public string nothing = "---";
            public string normal = "Normal";
            public string ailments = "Ailments";
            public string skillTotal = "{0} skills";
            public string level = "Lv";
            public string hp = "HP";
            public string mp = "MP";
            public string exp = "EXP";
            public string attackPower = "Attack";
            public string defense = "Defense";
            public string magic = "Magic";
            public string speed = "Speed";
            public string elementAttackPower = "Element attack";
            public string dexterity = "Dexterity";
            public string evasion = "Evasion";
            public string nextLevel = "Next level";
            public string bgm = "BGM";
            public string se = "SE";
            public string message_speed = "Message speed";
            public string message_slow = "Slow";
            public string message_normal = "Normal";
            public string message_fast = "Fast";
            public string message_moment = "Instant";
            public string cursor_position = "Cursor";
            public string config_memory = "Remember";
            public string config_not_memory = "Reset";
            public string restore_defaults = "Restore defaults";
            public string member_party = "Party";
            public string member_other = "Reserve";
        }
    }

    public class StartItem
    {
        public Guid item;
        public int num = 1;
    }
}
