/*
 * Turns a BasicSelectTypeCreator.Actions value into the matching menu selection object, whose
 * label is the glossary term taken from the catalog's game settings.
 */
namespace Mellero.Engine
{
    public class BasicSelectTypeCreator : SelectTypeCreatorBase
    {
        public enum Actions
        {
            ITEM, //アイテム
            SKILL, //スキルウインドウ
            EQUIP, //装備ウインドウ
            STATUS, //ステータスウインドウ
            SAVE, //セーブ  
            EXIT, //タイトルに戻る
            CONFIG, //コンフィグウインドウ
            CLOSE, //メニュー解除
            MEMBER,    //パーティー編成
            DICTIONARY, //図鑑
            MAP, //マップ, 
            /// <summary>
            /// Not a menu action; if passed to Create it falls to the default branch and becomes an
            /// unknown entry.
            /// </summary>
            TYPE_AMOUNT
        };


        public override MenuItem.SelectTypeBase Create<T>(T action)
        {
            // Unboxes through object, so a T whose boxed value cannot unbox to Actions throws
            // InvalidCastException.
            var castAction = (Actions)(object)action;
            MenuItem.SelectTypeBase result = null;
            // Relies on Catalog.sInstance already being set.
            var engineGs = Common.Catalog.sInstance.getGameSettings();

            switch (castAction)
            {
                case Actions.ITEM:
                    result = new MenuItem.SelectTypeItem(engineGs.glossary.item);
                    break;
                case Actions.SKILL:
                    result = new MenuItem.SelectTypeSkill(engineGs.glossary.skill);
                    break;
                case Actions.EQUIP:
                    result = new MenuItem.SelectTypeEquipment(engineGs.glossary.equipment);
                    break;
                case Actions.STATUS:
                    result = new MenuItem.SelectTypeStatus(engineGs.glossary.status);
                    break;
                case Actions.SAVE:
                    result = new MenuItem.SelectTypeSave(engineGs.glossary.save);
                    break;
                case Actions.EXIT:
                    result = new MenuItem.SelectTypeExit(engineGs.glossary.exit);
                    break;
                case Actions.CONFIG:
                    result = new MenuItem.SelectTypeConfig(engineGs.glossary.config);
                    break;
                case Actions.CLOSE:
                    result = new MenuItem.SelectTypeClose(engineGs.glossary.close);
                    break;
                case Actions.MEMBER:
                    result = new MenuItem.SelectTypeMember(engineGs.glossary.member);
                    break;
                case Actions.DICTIONARY:
                    result = new MenuItem.SelectTypeDictionary(engineGs.glossary.dictionary);
                    break;
                case Actions.MAP:
                    result = new MenuItem.SelectTypeMap(engineGs.glossary.map);
                    break;
                // Also covers TYPE_AMOUNT and integer values outside the enum, giving an item
                // whose State is SelectTypeBase.Unknown (-1).
                default:
                    result = new MenuItem.SelectTypeUnknown("Unknown");
                    break;
            }

            return result;
        }
    }
}
