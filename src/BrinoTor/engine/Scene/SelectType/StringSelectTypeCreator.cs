/*
 * Turns a menu action keyword into the matching menu item selection object, labelled with the term
 * from the engine's game settings glossary. Each recognized keyword maps to exactly one selection
 * class; any other value gets a placeholder item labelled "Unknown".
 */
namespace Mellero.Engine
{
    /// <summary>
    /// メニュー項目生成クラスの実装 文字列バージョン
    /// </summary>
    internal class StringSelectTypeCreator : SelectTypeCreatorBase
    {
        public override MenuItem.SelectTypeBase Create<T>(T action)
        {
            // When T is not a string the cast yields null, and a null switch value matches no
            // case, so the result falls through to the Unknown item.
            var castAction = action as string;
            MenuItem.SelectTypeBase result = null;
            // The settings are fetched before the switch, so this lookup runs even when the
            // default branch ignores it.
            var engineGs = Common.Catalog.sInstance.getGameSettings();

            // Matching is exact and case-sensitive; for example "item" or " ITEM" both end up in
            // the default branch.
            switch (castAction)
            {
                case "ITEM":
                    result = new MenuItem.SelectTypeItem(engineGs.glossary.item);
                    break;
                case "SKILL":
                    result = new MenuItem.SelectTypeSkill(engineGs.glossary.skill);
                    break;
                case "EQUIP":
                    result = new MenuItem.SelectTypeEquipment(engineGs.glossary.equipment);
                    break;
                case "STATUS":
                    result = new MenuItem.SelectTypeStatus(engineGs.glossary.status);
                    break;
                case "SAVE":
                    result = new MenuItem.SelectTypeSave(engineGs.glossary.save);
                    break;
                case "EXIT":
                    result = new MenuItem.SelectTypeExit(engineGs.glossary.exit);
                    break;
                case "CONFIG":
                    result = new MenuItem.SelectTypeConfig(engineGs.glossary.config);
                    break;
                case "CLOSE":
                    result = new MenuItem.SelectTypeClose(engineGs.glossary.close);
                    break;
                case "MEMBER":
                    result = new MenuItem.SelectTypeMember(engineGs.glossary.member);
                    break;
                case "DICTIONARY":
                    result = new MenuItem.SelectTypeDictionary(engineGs.glossary.dictionary);
                    break;
                case "MAP":
                    result = new MenuItem.SelectTypeMap(engineGs.glossary.map);
                    break;
                default:
                    // The label here is a fixed literal rather than a glossary term.
                    result = new MenuItem.SelectTypeUnknown("Unknown");
                    break;
            }
            return result;
        }
    }
}
