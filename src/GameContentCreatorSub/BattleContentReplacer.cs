/*
 * Expands backslash tags in a string bound for a text render content with values from the running
 * battle: entries of the command and item choice windows, the trainer name, party and enemy names
 * and status numbers, the current battle message, and the experience, money and drop items of the
 * battle result. Replace handles one row picked by index and rewrites resultText through ref,
 * while an image tag instead stores an icon on the content. ReplaceForSlider takes the row number
 * from the tag itself and feeds HP or MP values into a SliderRenderer. Both read
 * gameMain.mapScene.battleSequenceManager and match tags without regard to case.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Rom;
using Mellero.Common.Resource;

namespace Mellero.Engine.GameContentCreatorSub
{
    /// <summary>
    /// テキスト描画コンテンツのバトル用文字置換機能
    /// </summary>
    internal class BattleContentReplacer
    {
        /// <summary>
        /// Applies every matching tag group in turn to resultText, so one string can carry several
        /// tags. The index selects the row of whichever list a tag reads: choice entry, party
        /// member, enemy or drop item. Returns true only after an image tag, which tells the caller
        /// the content is an icon rather than text; every text-only path ends in false.
        /// </summary>
        internal static bool Replace(ref GameContentCreator.RenderContent inContent, ref string resultText, Catalog catalog, GameMain gameMain, int index)
        {
            // Null when there is no map scene or no battle manager; in either case nothing is
            // replaced and resultText comes back unchanged.
            BattleSequenceManager battleSequenceManager = gameMain.mapScene?.battleSequenceManager;
            if (battleSequenceManager == null)
            {
                return false;
            }

            // The command window block runs before the isBattle check, so its tags are expanded
            // whenever a battle manager exists.
            ChoiceWindowDrawer c = battleSequenceManager.battleViewer.battleCommandChoiceWindowDrawer;
            if (c != null)
            {
                List<ChoiceWindowDrawer.ChoiceItemData> list = c.GetChoicesData();
                // コマンド名
                if (Regex.IsMatch(resultText, @"\\commandname", RegexOptions.IgnoreCase))
                {
                    // A row past the end of the choices turns the tag into an empty string rather
                    // than leaving it visible; the same rule repeats for every list-backed tag
                    // below.
                    if (list.Count > index)
                    {
                        resultText = Regex.Replace(resultText, @"\\commandname", list[index].text, RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        resultText = Regex.Replace(resultText, @"\\commandname", "", RegexOptions.IgnoreCase);
                    }
                }
                // コマンドアイコン
                if (Regex.IsMatch(resultText, @"\\commandimage", RegexOptions.IgnoreCase))
                {
                    // Needs both a row and an icon reference. The texture is looked up in the
                    // catalog by the icon's guid and loaded into Graphics only if the catalog
                    // returns a Texture.
                    if (list.Count > index && list[index].iconRef != null)
                    {
                        inContent.ReserveImageIcon = list[index].iconRef;
                        inContent.ReserveIconImageId = catalog.getItemFromGuid(list[index].iconRef.guId) as Texture;
                        if (inContent.ReserveIconImageId != null)
                        {
                            Graphics.LoadImage(inContent.ReserveIconImageId);
                        }
                    }
                    else
                    {
                        // With no icon to show, the content's draw text is cleared so the raw tag
                        // is not drawn.
                        inContent.DrawText = "";
                    }
                    // Returns before any later tag group is examined, so other tags in the same
                    // string are left as they are.
                    return true;
                }
            }

            // バトル用
            if (gameMain.mapScene.isBattle)
            {
                // トレーナー名
                if (Regex.IsMatch(resultText, @"\\trainername", RegexOptions.IgnoreCase))
                {
                    if (gameMain.data.party.Trainer != null)
                    {
                        // A missing rom gives an empty name instead of the tag.
                        resultText = Regex.Replace(resultText, @"\\trainername", gameMain.data.party.Trainer.rom?.name ?? "", RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        resultText = Regex.Replace(resultText, @"\\trainername", "", RegexOptions.IgnoreCase);
                    }
                }
                // バトルプレイヤー名
                if (battleSequenceManager.playerData != null)
                {
                    if (Regex.IsMatch(resultText, @"\\partyname", RegexOptions.IgnoreCase))
                    {
                        if (battleSequenceManager.playerData.Count > index)
                        {
                            string name = battleSequenceManager.playerData[index].Name;
                            resultText = Regex.Replace(resultText, @"\\partyname", name, RegexOptions.IgnoreCase);
                        }
                        else
                        {
                            resultText = Regex.Replace(resultText, @"\\partyname", "", RegexOptions.IgnoreCase);
                        }
                    }
                    // バトルプレイヤーステータス
                    if (Regex.IsMatch(resultText, @"\\partystatus\[[0-9]+\]", RegexOptions.IgnoreCase))
                    {
                        List<BattlePlayerData> _playerDatas = battleSequenceManager.playerData;
                        if (_playerDatas.Count > index)
                        {
                            BattlePlayerData playerData = _playerDatas[index];
                            // Position in this array is the number inside the tag: 0 level, 1 max
                            // HP, 2 HP, 3 max MP, 4 MP, 5 Power, 6 VitalityBase, 7 Magic, 8 Speed,
                            // 9 exp, 10 Party.GetExp for the growth rate at level minus one, less
                            // current exp, 11 Attack, 12 ElementAttack, 13 Defense, and 14 to 16
                            // Dexterity, Evasion and Critical capped at 100. Reordering entries
                            // changes what existing texts display.
                            int[] values = new int[] {
                                playerData.player.level,
                                playerData.MaxHitPoint, playerData.HitPoint,
                                playerData.MaxMagicPoint, playerData.MagicPoint,
                                playerData.Power, playerData.VitalityBase, playerData.Magic, playerData.Speed,
                                playerData.player.exp, Party.GetExp(playerData.player.rom.levelGrowthRate, playerData.player.level - 1) - playerData.player.exp,
                                playerData.Attack, playerData.ElementAttack, playerData.Defense,
                                System.Math.Min(100,playerData.Dexterity), System.Math.Min(100, playerData.Evasion), System.Math.Min(100, playerData.Critical)
                            };
                            // Builds one pattern per slot; for example with index 1 the tag
                            // \partystatus[2] becomes playerData[1].HitPoint. A bracket number
                            // above 16 matches the detection pattern but none of these, so it
                            // stays in the text.
                            for (int i = 0; i < values.Length; ++i)
                            {
                                string status = @"\partystatus\[" + i.ToString() + @"\]";
                                // The backslash added in front turns the single backslash of
                                // status into an escaped literal, and the brackets are already
                                // escaped, so the pattern matches the tag text exactly.
                                resultText = Regex.Replace(resultText, @"\" + status, values[i].ToString(), RegexOptions.IgnoreCase);
                            }
                        }
                        else
                        {
                            // With no party member at index, every numbered status tag, whatever
                            // its number, is removed.
                            resultText = Regex.Replace(resultText, @"\\partystatus\[[0-9]+\]", "", RegexOptions.IgnoreCase);
                        }
                    }
                }
                // バトルアイテム選択 アイテム
                ChoiceWindowDrawer d = battleSequenceManager.battleViewer.itemSelectWindowDrawer;
                // Without an item selection window the item tags are left in the text.
                if (d != null)
                {
                    List<ChoiceWindowDrawer.ChoiceItemData> list = d.GetChoicesData();
                    if (Regex.IsMatch(resultText, @"\\itemname", RegexOptions.IgnoreCase))
                    {
                        if (list.Count > index)
                        {
                            resultText = Regex.Replace(resultText, @"\\itemname", list[index].text, RegexOptions.IgnoreCase);
                        }
                        else
                        {
                            resultText = Regex.Replace(resultText, @"\\itemname", "", RegexOptions.IgnoreCase);
                        }
                    }
                    if (Regex.IsMatch(resultText, @"\\itemimage", RegexOptions.IgnoreCase))
                    {
                        // Same icon handling as the command image: catalog lookup by guid, load
                        // only a found Texture, otherwise clear the draw text, then return true.
                        if (list.Count > index && list[index].iconRef != null)
                        {
                            inContent.ReserveImageIcon = list[index].iconRef;
                            inContent.ReserveIconImageId = catalog.getItemFromGuid(list[index].iconRef.guId) as Texture;
                            if (inContent.ReserveIconImageId != null)
                            {
                                Graphics.LoadImage(inContent.ReserveIconImageId);
                            }
                        }
                        else
                        {
                            inContent.DrawText = "";
                        }
                        return true;
                    }
                    // Reached only when no item image tag was present, since that branch returns;
                    // the choice entry's number text is inserted as it is.
                    if (Regex.IsMatch(resultText, @"\\itemnum", RegexOptions.IgnoreCase))
                    {
                        if (list.Count > index)
                        {
                            resultText = Regex.Replace(resultText, @"\\itemnum", list[index].number, RegexOptions.IgnoreCase);
                        }
                        else
                        {
                            resultText = Regex.Replace(resultText, @"\\itemnum", "", RegexOptions.IgnoreCase);
                        }
                    }
                }
                // バトルエネミー名
                if (battleSequenceManager.playerData != null)
                {
                    if (Regex.IsMatch(resultText, @"\\enemyname", RegexOptions.IgnoreCase))
                    {
                        if (battleSequenceManager.enemyData.Count > index)
                        {
                            string name = battleSequenceManager.enemyData[index].Name;
                            resultText = Regex.Replace(resultText, @"\\enemyname", name, RegexOptions.IgnoreCase);
                        }
                        else
                        {
                            resultText = Regex.Replace(resultText, @"\\enemyname", "", RegexOptions.IgnoreCase);
                        }
                    }
                    // バトルエネミーステータス
                    if (Regex.IsMatch(resultText, @"\\enemystatus\[[0-9]+\]", RegexOptions.IgnoreCase))
                    {
                        // Same slot layout as the party status array, with level, exp and growth
                        // rate read from the monster and the rest from the enemy's battle values.
                        List<BattleEnemyData> _enemyDatas = battleSequenceManager.enemyData;
                        if (_enemyDatas.Count > index)
                        {
                            BattleEnemyData enemyData = _enemyDatas[index];
                            int[] values = new int[] {
                                enemyData.monster.level,
                                enemyData.MaxHitPoint, enemyData.HitPoint,
                                enemyData.MaxMagicPoint, enemyData.MagicPoint,
                                enemyData.Power, enemyData.VitalityBase, enemyData.Magic, enemyData.Speed,
                                enemyData.monster.exp, Party.GetExp(enemyData.monster.levelGrowthRate, enemyData.monster.level - 1) - enemyData.monster.exp,
                                enemyData.Attack, enemyData.ElementAttack, enemyData.Defense,
                                System.Math.Min(100,enemyData.Dexterity), System.Math.Min(100, enemyData.Evasion), System.Math.Min(100, enemyData.Critical)
                            };
                            for (int i = 0; i < values.Length; ++i)
                            {
                                string status = @"\enemystatus\[" + i.ToString() + @"\]";
                                resultText = Regex.Replace(resultText, @"\" + status, values[i].ToString(), RegexOptions.IgnoreCase);
                            }
                        }
                        else
                        {
                            resultText = Regex.Replace(resultText, @"\\enemystatus\[[0-9]+\]", "", RegexOptions.IgnoreCase);
                        }
                    }
                }
            }

            // バトルメッセージ
            if (battleSequenceManager.Viewer.displayMessageText != null)
            {
                // Inserted only while the viewer holds a message; with none, the tag stays in the
                // text.
                if (Regex.IsMatch(resultText, @"\\battlemessage", RegexOptions.IgnoreCase))
                {
                    resultText = Regex.Replace(resultText, @"\\battlemessage", battleSequenceManager.Viewer.displayMessageText, RegexOptions.IgnoreCase);
                }
            }

            // 獲得結果 経験値とお金
            if (battleSequenceManager.resultViewer.dropItemCountTable != null)
            {
                // The whole result block depends on dropItemCountTable being set; exp and money
                // come straight from the result viewer.
                if (Regex.IsMatch(resultText, @"\\resultexp", RegexOptions.IgnoreCase))
                {
                    resultText = Regex.Replace(resultText, @"\\resultexp", battleSequenceManager.resultViewer.exp.ToString(), RegexOptions.IgnoreCase);
                }
                if (Regex.IsMatch(resultText, @"\\resultmoney", RegexOptions.IgnoreCase))
                {
                    resultText = Regex.Replace(resultText, @"\\resultmoney", battleSequenceManager.resultViewer.money.ToString(), RegexOptions.IgnoreCase);
                }
                // 獲得結果アイテム
                if (Regex.IsMatch(resultText, @"\\resultitemimage", RegexOptions.IgnoreCase))
                {
                    // Drop items are taken in the key order of dropItemCountTable, and each of the
                    // three item tags rebuilds this array the same way, so index refers to the
                    // same item across them while the table is unchanged.
                    NItem[] items = System.Linq.Enumerable.ToArray(battleSequenceManager.resultViewer.dropItemCountTable.Keys);
                    // The texture comes from itemIconTable keyed by the same item, and the icon
                    // reference from the item itself; no catalog lookup is made here.
                    if (items.Length > index && battleSequenceManager.resultViewer.itemIconTable[items[index]] != null)
                    {
                        inContent.ReserveImageIcon = items[index].icon;
                        inContent.ReserveIconImageId = battleSequenceManager.resultViewer.itemIconTable[items[index]];
                        if (inContent.ReserveIconImageId != null)
                        {
                            Graphics.LoadImage(inContent.ReserveIconImageId);
                        }
                    }
                    else
                    {
                        inContent.DrawText = "";
                    }
                    return true;
                }
                if (Regex.IsMatch(resultText, @"\\resultitemname", RegexOptions.IgnoreCase))
                {
                    NItem[] items = System.Linq.Enumerable.ToArray(battleSequenceManager.resultViewer.dropItemCountTable.Keys);
                    if (items.Length > index)
                    {
                        resultText = Regex.Replace(resultText, @"\\resultitemname", items[index].name, RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        resultText = Regex.Replace(resultText, @"\\resultitemname", "", RegexOptions.IgnoreCase);
                    }
                }
                if (Regex.IsMatch(resultText, @"\\resultitemnum", RegexOptions.IgnoreCase))
                {
                    NItem[] items = System.Linq.Enumerable.ToArray(battleSequenceManager.resultViewer.dropItemCountTable.Keys);
                    if (items.Length > index)
                    {
                        // The count stored for this item in dropItemCountTable.
                        int num = battleSequenceManager.resultViewer.dropItemCountTable[items[index]];
                        resultText = Regex.Replace(resultText, @"\\resultitemnum", num.ToString() ?? "", RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        resultText = Regex.Replace(resultText, @"\\resultitemnum", "", RegexOptions.IgnoreCase);
                    }
                }
            }
            // Only text was changed, or nothing matched.
            return false;
        }

        /// <summary>
        /// バーの文字置換
        /// </summary>
        /// <param name="sliderRenderer"></param>
        /// <param name="variableText"></param>
        internal static bool ReplaceForSlider(SliderRenderer sliderRenderer, string variableText, Catalog catalog, GameMain gameMain, int menuIndex)
        {
            // Returns true when a battle is running and one of the four HP or MP tags is found,
            // whether or not its index exists. Tags are checked in the order partyhp, partymp,
            // enemyhp, enemymp, and only the first one found is used.
            BattleSequenceManager battleSequenceManager = gameMain.mapScene?.battleSequenceManager;
            if (battleSequenceManager == null)
            {
                // Without a battle manager the slider is not touched at all, unlike the non-battle
                // case below.
                return false;
            }

            if (gameMain.mapScene.isBattle)
            {
                if (Regex.IsMatch(variableText, @"\\partyhp\[[0-9]+\]", RegexOptions.IgnoreCase))
                {
                    List<BattlePlayerData> battlePlayerDatas = battleSequenceManager.playerData;
                    // The first tag match is taken and its first digit run parsed; for example
                    // \partyhp[2] gives 2 and selects the third party member.
                    int playerDataIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, @"\\partyhp\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
                    // An index beyond the list leaves the slider unchanged but still reports the
                    // tag as handled.
                    if (battlePlayerDatas.Count > playerDataIndex)
                    {
                        BattlePlayerData targetPlayerData = battlePlayerDatas[playerDataIndex];
                        // Passes current HP and max HP, then 0 and true; the MP and enemy branches
                        // differ only in the values passed.
                        sliderRenderer.SetVariable(variableText, targetPlayerData.HitPoint, targetPlayerData.MaxHitPoint, 0, true);
                    }
                    return true;
                }
                if (Regex.IsMatch(variableText, @"\\partymp\[[0-9]+\]", RegexOptions.IgnoreCase))
                {
                    List<BattlePlayerData> battlePlayerDatas = battleSequenceManager.playerData;
                    int playerDataIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, @"\\partymp\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
                    if (battlePlayerDatas.Count > playerDataIndex)
                    {
                        BattlePlayerData targetPlayerData = battlePlayerDatas[playerDataIndex];
                        sliderRenderer.SetVariable(variableText, targetPlayerData.MagicPoint, targetPlayerData.MaxMagicPoint, 0, true);
                    }
                    return true;
                }
                if (Regex.IsMatch(variableText, @"\\enemyhp\[[0-9]+\]", RegexOptions.IgnoreCase))
                {
                    List<BattleEnemyData> battleEnemyDatas = battleSequenceManager.enemyData;
                    int enemyDataIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, @"\\enemyhp\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
                    if (battleEnemyDatas.Count > enemyDataIndex)
                    {
                        BattleEnemyData targetEnemyData = battleEnemyDatas[enemyDataIndex];
                        sliderRenderer.SetVariable(variableText, targetEnemyData.HitPoint, targetEnemyData.MaxHitPoint, 0, true);
                    }
                    return true;
                }
                if (Regex.IsMatch(variableText, @"\\enemymp\[[0-9]+\]", RegexOptions.IgnoreCase))
                {
                    List<BattleEnemyData> battleEnemyDatas = battleSequenceManager.enemyData;
                    int enemyDataIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, @"\\enemymp\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
                    if (battleEnemyDatas.Count > enemyDataIndex)
                    {
                        BattleEnemyData targetEnemyData = battleEnemyDatas[enemyDataIndex];
                        sliderRenderer.SetVariable(variableText, targetEnemyData.MagicPoint, targetEnemyData.MaxMagicPoint, 0, true);
                    }
                    return true;
                }
            }
            // バトル情報がない場合は値を0にする
            else if (Regex.IsMatch(variableText, @"\\partyhp\[[0-9]+\]", RegexOptions.IgnoreCase) ||
                Regex.IsMatch(variableText, @"\\partymp\[[0-9]+\]", RegexOptions.IgnoreCase) ||
                Regex.IsMatch(variableText, @"\\enemyhp\[[0-9]+\]", RegexOptions.IgnoreCase) ||
                Regex.IsMatch(variableText, @"\\enemymp\[[0-9]+\]", RegexOptions.IgnoreCase))
            {
                // A manager exists but no battle is running: the slider gets 0 for both value and
                // maximum, and false is returned.
                sliderRenderer.SetVariable(variableText, 0, 0, 0, true);
            }
            // Also reached in battle when variableText holds none of the four tags.
            return false;
        }
    }
}
