/*
 * Turns one piece of menu text containing backslash tags into a RenderContent: either text with
 * the tags replaced by game values, or an image, icon, map preview or status thumbnail to draw.
 * Create works out a row position from ContentIndex, OnePageContenAmount and ContentPage, builds
 * the item list for the current window, lets BattleContentReplacer handle battle tags first, then
 * tests the tag families in a fixed order, testing longer tag names before their shorter prefixes.
 * Image-style tags fill the RenderContent through the Set...Thumbnail helpers or the SkillIcon and
 * EquipmentIcon fields and return at once. Text-style tags rewrite resultText and fall through, so
 * later tests keep working on the same string. When isPreview is set, values come from the first
 * or a clamped catalog entry or fixed labels rather than from party or save data, and a final
 * evaluator pass replaces the plain unindexed text tags before DrawText is set from any changed
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mellero.Common;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using static Mellero.Common.GameData.Party;
using Mellero.Common.Rom;
using System.Text.RegularExpressions;
using Mellero.Engine.GameContentCreatorSub;
using Mellero.Common.Resource;

namespace Mellero.Engine {

    partial class GameContentCreator {
        /// <summary>
        /// テキスト中の\partyname[0]などのタグをゲームの内容に変換するメソッド
        /// </summary>
        /// <param name="text">変換されるテキスト</param>
        /// <returns>変換された内容</returns>
        internal RenderContent Create(string text, AbstractRenderObject.GameContent gameContent) {
            // Returned unchanged whenever no branch fills it, so callers can receive a
            // RenderContent with neither text nor image. Each branch below either attaches an
            // image through a Set...Thumbnail helper or the SkillIcon or EquipmentIcon fields, or
            // stores the rewritten text in DrawText; IsContentIncluded is later asked whether an
            // image got attached before DrawText is decided.
            var result = new RenderContent();

            // A null text returns before any lookup, so no catalog entry, party list or save slot
            // is read for it, and the caller still gets a non-null RenderContent.
            if (text == null) {
                return result;
            }

            // The null-conditional leaves selectingItem null when gameContent is null, and the
            // \currentitem tags then keep their empty result. The ItemType read a few lines down
            // has no such guard, so any call that gets past the null-text check needs a non-null
            // gameContent.
            var selectingItem = gameContent?.ItemStack;

            // Absolute row across pages, read by every unindexed tag such as \partyimage,
            // \itemname or \partystatus[k]. Example: ContentIndex 2, OnePageContenAmount 6 and
            // ContentPage 3 give 2 + 6 * 3 = 20. Several preview branches clamp this variable in
            // place, and the ones that do not return pass the clamped value on to every later test
            // in the same call.
            int index = ContentIndex + (OnePageContenAmount * ContentPage);

            // Working copy that each tag family rewrites in turn; it is compared with the original
            // text at the very end to decide whether DrawText gets set from it.
            var resultText = text;

            // Label shown for an item row whose stack holds no item; the equipment and weapon
            // windows below switch it to the glossary's removeItem text.
            var emptyItemText = this.gameMain.catalog.getGameSettings().glossary.noItem;

            // itemsS keeps the party's full inventory so the armor and weapon filters below can
            // still read it after items has been pointed at a new list.
            List<ItemStack> itemsS = gameMain.data.party.Items;
            // items starts as the same list object as itemsS. Every later change replaces the
            // reference with a new list before adding to it, so the party's own inventory list is
            // never modified by this method.
            var items = itemsS;
            // An empty inventory is swapped for a one-entry list holding a default ItemStack, so
            // row 0 exists; \itemname on that row then shows emptyItemText when the stack's item
            // is null.
            if (items.Count == 0) {
                items = new List<ItemStack>();
                items.Add(new ItemStack());
            }

            // Equipment windows for the head, body and two accessory slots replace the item list
            // with the matching armor only; any other ItemType keeps the inventory list built
            // above.
            var itemType = gameContent.ItemType;
            if (itemType == ItemType.EqupHead ||
                itemType == ItemType.EqupBody ||
                itemType == ItemType.EqupAcce ||
                itemType == ItemType.EqupAcce2) {
                // Head is the starting value and each following check overrides it, so an EqupHead
                // window keeps Head and the other three types each select their own slot.
                var equipType = NItem.EquipPos.Head;
                if (itemType == ItemType.EqupBody) {
                    equipType = NItem.EquipPos.Body;
                }
                // The two accessory types map to separate EquipPos values, so an EqupAcce2 window
                // lists only armor whose equipType is Accessory2, not the first accessory slot's
                // armor.
                if (itemType == ItemType.EqupAcce) {
                    equipType = NItem.EquipPos.Accessory;
                }
                if (itemType == ItemType.EqupAcce2) {
                    equipType = NItem.EquipPos.Accessory2;
                }

                // Row 0 of an equipment window is a blank ItemStack, the entry that removes the
                // equipped item. Example: four party items of which two are body armor, with
                // EqupBody, give [blank, armorA, armorB]; row 1 is armorA and row 3 does not
                // exist.
                items = new List<ItemStack>();
                items.Add(new ItemStack());
                // Filters itemsS, the unpadded inventory, by IsArmor and the slot chosen above;
                // the order follows the party's item order, and ToList materialises the filter so
                // later reads see a fixed list.
                items.AddRange(itemsS.Where(i => i.item.IsArmor && i.item.equipType == equipType).ToList());

                // The blank row 0 now reads as the remove label rather than the no-item label, so
                // \itemname on row 0 of an equipment window shows removeItem.
                emptyItemText = this.gameMain.catalog.getGameSettings().glossary.removeItem;
            }
            // Weapon windows have the same shape as armor windows: a blank remove row followed by
            // every IsWeapon stack from the inventory in inventory order.
            if (itemType == ItemType.Weapon) {
                items = new List<ItemStack>();
                // A fresh ItemStack is made for each call, so the blank row is never one of the
                // party's own stacks.
                var itemStackTmp = new ItemStack();
                items.Add(itemStackTmp);
                items.AddRange(itemsS.Where(i => i.item.IsWeapon).ToList());

                // Same remove label as the armor windows, so row 0 of a weapon window reads as
                // removing the weapon.
                emptyItemText = this.gameMain.catalog.getGameSettings().glossary.removeItem;
            }

            // Guids of casts the party has recorded. The dictionary tags show a catalog Cast's
            // name, description, skills, drops, image or stats only when its guId is in this
            // collection, and otherwise show ???? or remove the text.
            var findedCasts = gameMain.data.party.Casts;

            // Battle tags are handed off first; when the replacer returns true its result is
            // returned and none of the tags below are examined. result and resultText are passed
            // by ref, so the replacer can also change them when it returns false and the tests
            // below then see its version of the text.
            if (BattleContentReplacer.Replace(ref result, ref resultText, this.catalog, this.gameMain, index)) {
                return result;
            }

            // The C# string unescapes to the regex \\mappreview, which matches a literal backslash
            // followed by mappreview in any letter case; every tag test in this method follows the
            // same escaping convention.
            if (Regex.IsMatch(resultText, "\\\\mappreview", RegexOptions.IgnoreCase)) {
                // A map preview takes the whole text: a MapRenderer is built from the special text
                // renderer's property and parent with a bottom-left origin, and no DrawText is
                // set, so any other text in the string is not drawn.
                var property = this.specialTextRenderer.CreateRenderProperty();
                result.MapRenderer = new MapRenderer(this.gameMain, this.catalog, this.specialTextRenderer.Parent, property, MenuSettings.MenuItem.Origin.BottomLeft, isPreview);
                return result;
            }

            // \savepartyimageicon is tested before \savepartyimage because the shorter pattern
            // also matches the start of the longer tag and would otherwise take it; the same
            // longer-first order is kept for every icon and image pair below.
            if (Regex.IsMatch(resultText, "\\\\savepartyimageicon", RegexOptions.IgnoreCase)) {
                // In preview the first catalog Cast supplies the icon, and the save slot lookup
                // further down is never reached because this branch always returns.
                if (isPreview) {
                    // getFilteredItemList(typeof(Cast), true) gives the catalog's Cast entries;
                    // the preview branches throughout use either its first entry or an index
                    // clamped into it.
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // When SetPartyIconThumbnail returns false, the tag inside the text is
                        // swapped for the fixed label SavePartyImageIcon so the preview still
                        // shows where the tag sits.
                        if (!this.SetPartyIconThumbnail(result, preview[0] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\savepartyimageicon", "SavePartyImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // With no Cast in the catalog at all, the label goes in place of the tag
                        // in the same way.
                        resultText = Regex.Replace(resultText, "\\\\savepartyimageicon", "SavePartyImageIcon", RegexOptions.IgnoreCase);
                    }
                    // The remaining text becomes DrawText only when no image was attached, so the
                    // label appears exactly in the cases where the icon did not.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                }

                // A non-empty save date is the test for an occupied slot, and the slot number is
                // the row index itself, so in a save list row 4 reads slot 4.
                if (!string.IsNullOrEmpty(Util.getSaveDate(index, false))) {
                    // GameDataManager.Load runs on every evaluation of this tag, with the catalog
                    // and the slot number, and returns the whole saved game.
                    var saveData = GameDataManager.Load(this.catalog, index);
                    var party = this.gameMain.data.party;

                    // Res is reached through null-conditionals, so it is null when there is no map
                    // scene or menu window.
                    var res = this.gameMain.mapScene?.menuWindow?.Res;
                    var textures = res?.partyChars;

                    // The menu window's party character textures are rebuilt from the saved party
                    // before the icon is set. With no map scene or menu window the
                    // null-conditional skips the whole call, arguments included, so res.partyChars
                    // is not read in that case.
                    this.gameMain.mapScene?.menuWindow?.RefreshPartyChr(saveData.party, res.partyChars);

                    // The icon always shows the saved party's first member, whatever the row or
                    // the saved party size.
                    var member = saveData.party.GetMember(0);
                    // The member's rom is what the icon is drawn from, the same kind of object the
                    // preview branch passes as a catalog Cast.
                    this.SetPartyIconThumbnail(result, member.rom);
                }

                // An empty slot attaches no image, and DrawText is set to empty so the raw tag is
                // not drawn.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                // Returns without running the later tests, so the rest of the string is dropped
                // whether or not an icon was attached.
                return result;
            }
            // Same flow as the icon tag for the full party picture of a save slot; reached only
            // when the text did not hold \savepartyimageicon, which returned above.
            if (Regex.IsMatch(resultText, "\\\\savepartyimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview uses the SetPartyThumbnail overload that takes a single catalog
                        // Cast.
                        this.SetPartyThumbnail(result, preview[0] as Cast);
                    } else {
                        // No Cast in the catalog: the fixed label SavePartyImage replaces the tag
                        // so the preview text shows where it sits.
                        resultText = Regex.Replace(resultText, "\\\\savepartyimage", "SavePartyImage", RegexOptions.IgnoreCase);
                    }
                    // The text is drawn only when no picture was attached.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                }

                // Occupied slots hand the whole loaded save to the SetPartyThumbnail overload that
                // takes save data; empty slots attach nothing.
                if (!string.IsNullOrEmpty(Util.getSaveDate(index, false))) {
                    this.SetPartyThumbnail(result, GameDataManager.Load(catalog, index));
                }

                // Empty slot: DrawText is cleared so nothing is drawn for this row.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Status tags are text: this block rewrites resultText and does not return, so other
            // tags in the same string are still processed below. Each stat is addressed by its
            // position, 0 to 16, in the status array built below.
            if (Regex.IsMatch(resultText, @"\\savepartystatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
                // Preview reads the first catalog Cast's base stats; live reads the first member
                // of the saved slot at the row index.
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Cast 0 of the catalog stands for the saved member in preview, with its
                        // values derived as listed in the array.
                        var previewMember = preview[0] as Cast;

                        // Preview values are derived from the Cast's base stats. Example: HP 50
                        // and EXP 120 give 49 for current HP and 60 for the next-level figure;
                        // attack, magic power and defense are the base value plus 10, and hit,
                        // evasion and critical are fixed at 100.
                        var status = new int[] {
                            previewMember.Level,            // Lv
                            previewMember.HP,               // HP
                            previewMember.HP-1,             // 現在HP
                            previewMember.MP,               // MP
                            previewMember.MP-1,             // 現在MP
                            previewMember.Power,            // ちから
                            previewMember.Vitality,         // たいりょく
                            previewMember.Magic,            // まりょく
                            previewMember.Speed,            // すばやさ
                            previewMember.EXP,              // EXP
                            previewMember.EXP / 2,          // 次のレベルまで
                            previewMember.Power+10,         // 攻撃力
                            previewMember.magic+10,         // 魔法力
                            previewMember.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // One replacement pass per array position. Each pattern ends in \[i\], so
                        // \savepartystatus[1] does not touch \savepartystatus[10]; every
                        // occurrence of a position is replaced, and a position above 16 is never
                        // matched by this loop.
                        for (var i=0; i<status.Length; i++) {
                            var replaceString = @"\\savepartystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, replaceString, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, @"\\partystatus\[[0-9]+\]", "PartyStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live: an occupied slot supplies member 0 of the saved party. An empty slot
                    // sets the entire text to empty, not only the tag, so a line such as HP
                    // \savepartystatus[1] draws nothing at all.
                    if (!string.IsNullOrEmpty(Util.getSaveDate(index, false))) {
                        // The save is loaded again here, separately from any earlier tag that
                        // loaded the same slot.
                        var saveData = GameDataManager.Load(this.catalog, index);
                        var member = saveData.party.GetMember(0);
                        // Live stats are taken from the saved member and cast to int. The
                        // next-level figure is Party.GetExp(growth rate, level - 1) minus current
                        // EXP: if GetExp returns 500 and exp is 320, the tag shows 180. Attack and
                        // defense add attackBase and defenseBase to power and vitality, and hit,
                        // evasion and critical are capped at 100 before the cast.
                        var status = new int[] {
                            member.level,                                       // Lv
                            (int)member.maxHitpoint,                            // HP
                            (int)member.hitpoint,                               // 現在HP
                            (int)member.maxMagicpoint,                          // MP
                            (int)member.magicpoint,                             // 現在MP
                            (int)member.power,                                  // ちから
                            (int)member.vitality,                               // たいりょく
                            (int)member.magic,                                  // まりょく
                            (int)member.speed,                                  // すばやさ
                            (int)member.exp,                                    // EXP
                            Party.GetExp(member.rom.levelGrowthRate, member.level-1) - (int)member.exp,     // 次のレベルまで
                            (int)(member.power) + member.attackBase,            // 攻撃力
                            (int)member.elementAttack,                          // 魔法攻撃力
                            (int)member.vitality + member.defenseBase,          // 防御力
                            (int)Math.Min(100, member.dexterityBase),           // 命中力
                            (int)Math.Min(100, member.evasionBase),             // 回避力
                            (int)Math.Min(100, member.critical)                 // 会心力
                        };
                        // Same per-position replacement as the preview loop, now with the saved
                        // member's values.
                        for (var i=0; i<status.Length; i++) {
                            var replaceString = @"\\savepartystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, replaceString, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No save in this slot: the whole line becomes empty.
                        resultText = "";
                    }
                }
            }

            // Condition icon of the saved first member. The block always returns, so the rest of
            // the string is not drawn.
            if (Regex.IsMatch(resultText, "\\\\savepartyconditionicon", RegexOptions.IgnoreCase)) {
                // Preview returns the result with only the icon set; the text rewrite below is
                // made on resultText but not copied into result.
                if (isPreview) {
                    // Preview draws the first catalog Condition's icon whatever the save holds, or
                    // nothing when the catalog has none.
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\savepartyconditionicon", "SavePartyConIcon", RegexOptions.IgnoreCase);
                    }
                    return result;
                }

                // Only an occupied slot is loaded; an empty one falls through with no icon and
                // DrawText set to empty.
                if (!string.IsNullOrEmpty(Util.getSaveDate(index, false))) {
                    var saveData = GameDataManager.Load(this.catalog, index);
                    var member = saveData.party.GetMember(0);
                    // A member with no active conditions gets no icon. Otherwise catalog
                    // Conditions are scanned in catalog order and the first one the member holds
                    // is drawn, so with two active conditions the one listed earlier in the
                    // catalog wins.
                    if (member.conditionInfoDic.Count > 0) {
                        // The scan reads the static Catalog.sInstance instead of this.catalog, and
                        // the cast to Condition is applied to each entry of the filtered list.
                        foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                            if (member.conditionInfoDic.ContainsKey(condition.guId)) {
                                // break keeps the first matching condition; any later conditions
                                // the member also holds are ignored.
                                this.SetConditionIconThumbnail(result, condition);
                                break;
                            }
                        }
                    }
                }

                // No icon attached, because the slot is empty or no held condition matched a
                // catalog Condition: DrawText becomes empty.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Name of a member of the save slot carried by gameContent.SaveData, not one loaded by
            // row index. A text tag, so the later tests still run on the rewritten string.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartyname\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The inner match finds the first such tag and the outer one pulls its digits:
                    // \currentsavepartyname[12] yields 12. A number beyond the int range makes
                    // Convert.ToInt32 throw OverflowException; the same parsing is used by every
                    // indexed tag below.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentsavepartyname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Clamps into the preview list: index 5 with three Casts becomes 2. With no
                    // Casts, Min gives -1 and Max lifts it to 0, so the Count check below fails
                    // and the fixed label is used.
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        // The preview name is the catalog Name of the clamped Cast.
                        var NPC_name = preview[memberIndex].Name;
                        // Regex.Replace swaps every \currentsavepartyname[n] in the text, whatever
                        // its n, for this one name, because only the first tag's number was read.
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyname\\[[0-9]+\\]", NPC_name, RegexOptions.IgnoreCase);
                    } else {
                        // Reached only when the catalog holds no Cast; the label
                        // CurrentSavePartyNameX marks the tag's place.
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyname\\[[0-9]+\\]", "CurrentSavePartyNameX", RegexOptions.IgnoreCase);
                    }
                } else if (gameContent.SaveData != null) {
                    // SaveData.SaveData unwraps the carried slot entry to the stored game data
                    // whose party is read below.
                    var saveData = gameContent.SaveData.SaveData;
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentsavepartyname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // The member is looked up by the unclamped tag number; GetMember returning
                    // null for a position the saved party lacks clears the whole text.
                    var member = saveData.party.GetMember(memberIndex);
                    if (member != null) {
                        // The display name is looked up in the saved party by the member's rom
                        // guId, not taken from the catalog Cast's Name.
                        var name = saveData.party.getHeroName(member.rom.guId);
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyname\\[[0-9]+\\]", name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = "";
                    }
                } else {
                    // No carried save slot: the whole text becomes empty, not only the tag.
                    resultText = "";
                }
            }

            // Indexed icon form, tested before the bare \currentsavepartyimageicon so the bare
            // pattern does not take its prefix.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartyimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    // Preview picks a Cast by the tag number clamped into the catalog list, in the
                    // same way as the name tag.
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentsavepartyimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Example: \currentsavepartyimageicon[9] with four Casts draws Cast 3; with
                    // none the label below is used.
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        // A false return from SetPartyIconThumbnail swaps the tag for the label
                        // CurrentSavePartyImageIconX.
                        if (!this.SetPartyIconThumbnail(result, preview[memberIndex] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\currentsavepartyimageicon\\[[0-9]+\\]", "CurrentSavePartyImageIconX", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyimageicon\\[[0-9]+\\]", "CurrentSavePartyImageIconX", RegexOptions.IgnoreCase);
                    }
                    // Only when no icon was attached does the text, label included, become
                    // DrawText.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                }
                else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentsavepartyimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // GetMember takes the unclamped tag number and may return null, in which case
                    // no icon is set.
                    var member = saveData.party.GetMember(memberIndex);
                    if (member != null) {
                        var textures = this.gameMain.data.party;

                        var res = this.gameMain.mapScene?.menuWindow?.Res;

                        // The menu window's party textures are rebuilt from this save's party
                        // before the icon is set, as for \savepartyimageicon; with no map scene or
                        // menu window the call is skipped.
                        this.gameMain.mapScene?.menuWindow?.RefreshPartyChr(saveData.party, res.partyChars);

                        // The icon comes from the saved member's rom.
                        this.SetPartyIconThumbnail(result, member.rom);
                    }
                }

                // A missing member or slot leaves DrawText empty, and the block returns either
                // way.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare form: always the first member of the carried save, in both preview and live.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartyimageicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview falls back to the label CurrentSavePartyImageIcon when the first
                        // Cast gives no icon or there is none.
                        if (!this.SetPartyIconThumbnail(result, preview[0] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\currentsavepartyimageicon", "CurrentSavePartyImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyimageicon", "CurrentSavePartyImageIcon", RegexOptions.IgnoreCase);
                    }
                    // The label text is drawn only when no icon got attached.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                }
                else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;

                    var party = this.gameMain.data.party;
                    var res = this.gameMain.mapScene?.menuWindow?.Res;

                    // Party textures are rebuilt from the saved party first, as in the indexed
                    // form.
                    this.gameMain.mapScene?.menuWindow?.RefreshPartyChr(saveData.party, res.partyChars);

                    // Member 0 of the carried save is used for the icon.
                    var member = saveData.party.GetMember(0);
                    this.SetPartyIconThumbnail(result, member.rom);
                }

                // Nothing attached: DrawText is cleared and the block returns.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Indexed save portrait. Preview draws the clamped Cast; live checks only that the
            // tag's member exists, then hands SetPartyThumbnail the whole save, so the number
            // decides whether a picture appears but not which member it shows.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartyimage\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Digits of the first matching tag give the member number, as for the name
                    // tag.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentsavepartyimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Clamped into the catalog list, so any number draws some Cast while the
                    // catalog is non-empty.
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        // Preview uses the Cast overload of SetPartyThumbnail with the clamped
                        // catalog entry.
                        this.SetPartyThumbnail(result, (Cast)preview[memberIndex]);
                    } else {
                        // No Cast in the catalog: the label CurrentSavePartyImageX is shown in its
                        // place.
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyimage\\[[0-9]+\\]", "CurrentSavePartyImageX", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentsavepartyimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // A null member, when the saved party has nobody at that position, attaches
                    // nothing.
                    var member = saveData.party.GetMember(memberIndex);
                    if (member != null) {
                        // The save data overload receives the whole saved game, not the member
                        // found above.
                        this.SetPartyThumbnail(result, saveData);
                    }
                }

                // Nothing attached: DrawText is cleared and the block returns.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare save portrait of the carried slot; reached only after the indexed form, which
            // returns.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartyimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview draws Cast 0 of the catalog through the Cast overload.
                        this.SetPartyThumbnail(result, preview[0] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyimage", "CurrentSavePartyImage", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else if (gameContent.SaveData != null) {
                    this.SetPartyThumbnail(result, gameContent.SaveData.SaveData);
                }

                // With nothing attached, DrawText is cleared so no raw tag is shown.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Two numbers: the first picks the member, the second the stat position. Tested before
            // the one-number form, whose pattern would otherwise match the first half of
            // \currentsavepartystatus[m][k].
            if (Regex.IsMatch(resultText, "\\\\currentsavepartystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The bracket pair is parsed by removing [ and splitting on ]: [2][5] becomes
                    // 2]5], then the parts 2, 5 and an empty string. The length check guards that
                    // shape; only the first number is kept, and the stat number is matched again
                    // by the loop pattern.
                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\currentsavepartystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    // Preview defaults to member 0 when the shape check fails.
                    var index2 = 0;
                    if (tmpStr.Length > 2) {
                        index2 = Convert.ToInt32(tmpStr[0]);
                    }
                    // Clamped into the catalog list: member 7 with three Casts becomes 2, and no
                    // Casts leaves 0 with the Count check failing.
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        // The chosen Cast's base stats give the preview values, derived as in the
                        // other preview arrays.
                        var previewMember = preview[index2] as Cast;

                        var status = new int[] {
                            previewMember.Level,            // Lv
                            previewMember.HP,               // HP
                            previewMember.HP-1,             // 現在HP
                            previewMember.MP,               // MP
                            previewMember.MP-1,             // 現在MP
                            previewMember.Power,            // ちから
                            previewMember.Vitality,         // たいりょく
                            previewMember.Magic,            // まりょく
                            previewMember.Speed,            // すばやさ
                            previewMember.EXP,              // EXP
                            previewMember.EXP / 2,          // 次のレベルまで
                            previewMember.Power+10,         // 攻撃力
                            previewMember.magic+10,         // 魔法力
                            previewMember.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // The loop pattern accepts any member number before [i], so every
                        // \currentsavepartystatus[m][i] in the text, whatever its m, receives the
                        // stats of the member parsed above.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentsavepartystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentpartystatus\\[[0-9]+\\]\\[[0-9]+\\]", "CurrentPartyStatus", RegexOptions.IgnoreCase);
                    }
                }
                else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;
                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\currentsavepartystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    // -1 marks an unparsed member number; GetMember is only called when a number
                    // was read.
                    var index2 = -1;
                    if (tmpStr.Length > 2) {
                        index2 = Convert.ToInt32(tmpStr[0]);
                    }
                    if (index2 > -1) {
                        // GetMember takes the unclamped number; a null member empties the whole
                        // text.
                        var member = saveData.party.GetMember(index2);
                        if (member != null) {
                            // Live values from the saved member, derived as in the slot status
                            // block: next level from Party.GetExp, attack and defense with their
                            // base bonuses, and the last three capped at 100.
                            var status = new int[] {
                                member.level,                                       // Lv
                                (int)member.maxHitpoint,                            // HP
                                (int)member.hitpoint,                               // 現在HP
                                (int)member.maxMagicpoint,                          // MP
                                (int)member.magicpoint,                             // 現在MP
                                (int)member.power,                                  // ちから
                                (int)member.vitality,                               // たいりょく
                                (int)member.magic,                                  // まりょく
                                (int)member.speed,                                  // すばやさ
                                (int)member.exp,                                    // EXP
                                Party.GetExp(member.rom.levelGrowthRate, member.level-1) - (int)member.exp,     // 次のレベルまで
                                (int)(member.power) + member.attackBase,            // 攻撃力
                                (int)member.elementAttack,                          // 魔法攻撃力
                                (int)member.vitality + member.defenseBase,          // 防御力
                                (int)Math.Min(100, member.dexterityBase),           // 命中力
                                (int)Math.Min(100, member.evasionBase),             // 回避力
                                (int)Math.Min(100, member.critical)                 // 会心力
                            };
                            // Replaces each stat position for any member number, as in the preview
                            // loop.
                            for (var i=0; i<status.Length; i++) {
                                var strToReplace = @"\\currentsavepartystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                                resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                           }
                        } else {
                            resultText = "";
                        }
                    }
                } else {
                    // No carried save: the whole text becomes empty.
                    resultText = "";
                }
            }
            // One-number form, always for member 0 of the carried save. Two-number tags were
            // replaced by the block above when it found a member, so what this pattern sees is
            // normally the one-number kind.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartystatus\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview uses Cast 0 of the catalog; with no Casts a fixed label is
                    // substituted instead.
                    if (preview.Count > 0) {
                        var previewMember = preview[0] as Cast;

                        // Derived preview values: a Cast with MP 30 and Power 12 shows 29 for
                        // current MP and 22 for attack.
                        var status = new int[] {
                            previewMember.Level,            // Lv
                            previewMember.HP,               // HP
                            previewMember.HP-1,             // 現在HP
                            previewMember.MP,               // MP
                            previewMember.MP-1,             // 現在MP
                            previewMember.Power,            // ちから
                            previewMember.Vitality,         // たいりょく
                            previewMember.Magic,            // まりょく
                            previewMember.Speed,            // すばやさ
                            previewMember.EXP,              // EXP
                            previewMember.EXP / 2,          // 次のレベルまで
                            previewMember.Power+10,         // 攻撃力
                            previewMember.magic+10,         // 魔法力
                            previewMember.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Pattern ends in \[i\], so position 1 does not touch position 16; every
                        // occurrence of a position is replaced.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentsavepartystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentpartystatus\\[[0-9]+\\]", "CurrentPartyStatus", RegexOptions.IgnoreCase);
                    }
                }
                else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;
                    var member = saveData.party.GetMember(0);
                    // Live values for member 0, computed in the same way as the indexed form.
                    var status = new int[] {
                            member.level,                                       // Lv
                            (int)member.maxHitpoint,                            // HP
                            (int)member.hitpoint,                               // 現在HP
                            (int)member.maxMagicpoint,                          // MP
                            (int)member.magicpoint,                             // 現在MP
                            (int)member.power,                                  // ちから
                            (int)member.vitality,                               // たいりょく
                            (int)member.magic,                                  // まりょく
                            (int)member.speed,                                  // すばやさ
                            (int)member.exp,                                    // EXP
                            Party.GetExp(member.rom.levelGrowthRate, member.level-1) - (int)member.exp,     // 次のレベルまで
                            (int)(member.power) + member.attackBase,            // 攻撃力
                            (int)member.elementAttack,                          // 魔法攻撃力
                            (int)member.vitality + member.defenseBase,          // 防御力
                            (int)Math.Min(100, member.dexterityBase),           // 命中力
                            (int)Math.Min(100, member.evasionBase),             // 回避力
                            (int)Math.Min(100, member.critical)                 // 会心力
                    };
                    // Each of the 17 positions is replaced in turn with the matching value.
                    for (var i=0; i<status.Length; i++) {
                        var strToReplace = @"\\currentsavepartystatus\[" + i.ToString() + @"\]";
                        resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                   }
                }
                else {
                    // No carried save: the whole text becomes empty.
                    resultText = "";
                }
            }

            // Condition icon for a numbered member of the carried save; tested before the bare
            // form.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartyconditionicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview draws the first catalog Condition's icon and returns with only
                        // that icon set.
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyconditionicon\\[[0-9]+\\]", "CurrentSavePartyConIcon", RegexOptions.IgnoreCase);
                    }
                    return result;
                }
                else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;
                    // The first tag's digits select the member of the saved party.
                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\currentsavepartyconditionicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value;
                    var memberIndex = Convert.ToInt32(tmpStr);
                    var member = saveData.party.GetMember(memberIndex);
                    // A missing member, or one with no active conditions, attaches no icon.
                    if (member != null && member.conditionInfoDic.Count > 0) {
                        // Catalog order decides: the first catalog Condition whose guId the member
                        // holds supplies the icon.
                        foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                            if (member.conditionInfoDic.ContainsKey(condition.guId)) {
                                this.SetConditionIconThumbnail(result, condition);
                                break;
                            }
                        }
                    }
                }

                // Nothing attached: DrawText is cleared so no raw tag is shown.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare condition icon, always for member 0 of the carried save.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartyconditionicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview draws the first catalog Condition, as in the indexed form.
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartyconditionicon", "CurrentSavePartyConIcon", RegexOptions.IgnoreCase);
                    }
                    return result;
                }
                else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;
                    var member = saveData.party.GetMember(0);
                    // No member or no active conditions: no icon and DrawText becomes empty.
                    if (member != null && member.conditionInfoDic.Count > 0) {
                        // First catalog Condition held by the member wins.
                        foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                            if (member.conditionInfoDic.ContainsKey(condition.guId)) {
                                this.SetConditionIconThumbnail(result, condition);
                                break;
                            }
                        }
                    }
                }

                // Empty DrawText for the no-icon case, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Condition name of a numbered member of the carried save; a text tag, so the later
            // tests still run.
            if (Regex.IsMatch(resultText, "\\\\currentsavepartycondition\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview always shows the first catalog Condition's name, whatever the
                        // number.
                        var condition = preview[0] as Condition;
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartycondition\\[[0-9]+\\]", condition.name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentsavepartycondition\\[[0-9]+\\]", "CurrentPartyCon", RegexOptions.IgnoreCase);
                    }
                }
                else if (gameContent.SaveData != null) {
                    var saveData = gameContent.SaveData.SaveData;
                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\currentsavepartycondition\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value;
                    // The member number comes from the first tag's digits without clamping.
                    var memberIndex = Convert.ToInt32(tmpStr);
                    var member = saveData.party.GetMember(memberIndex);
                    if (member != null) {
                        // No active conditions show glossary.normal.
                        if (member.conditionInfoDic.Count == 0) {
                            resultText = Regex.Replace(resultText, "\\\\currentsavepartycondition\\[[0-9]+\\]", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
                        } else {
                            // Otherwise the first catalog Condition the member holds names it. If
                            // none of the held guIds matches a catalog Condition, the tag is left
                            // in the text.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (member.conditionInfoDic.ContainsKey(condition.guId)) {
                                    // Every \currentsavepartycondition[n] tag in the text receives
                                    // this one name.
                                    resultText = Regex.Replace(resultText, "\\\\currentsavepartycondition\\[[0-9]+\\]", condition.name, RegexOptions.IgnoreCase);
                                    break;
                                }
                            }
                        }
                    } else {
                        // No member at that position: the whole text is cleared.
                        resultText = "";
                    }
                } else {
                    resultText = "";
                }
            }

            // Name of an active party member by number; Players holds the active members, and
            // reserves have their own tags.
            if (Regex.IsMatch(resultText, "\\\\partyname\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Digits of the first tag give the member number.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\partyname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Preview clamps it into the catalog Cast list: 4 with two Casts becomes 1.
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        var NPC_name = preview[memberIndex].Name;
                        // Every \partyname[n] in the text gets this one name, whatever its n.
                        resultText = Regex.Replace(resultText, "\\\\partyname\\[[0-9]+\\]", NPC_name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partyname\\[[0-9]+\\]", "PartyNameX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the active members list.
                    var players = gameMain.data.party.Players;

                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\partyname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // A number past the end of Players replaces the tag with nothing.
                    if (players.Count > memberIndex) {
                        // The display name comes from the party by the member's rom guId.
                        var NPC_name = gameMain.data.party.getHeroName(players[memberIndex].rom.guId);
                        resultText = Regex.Replace(resultText, "\\\\partyname\\[[0-9]+\\]", NPC_name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partyname\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Icon of an active member by number; tested before the bare \partyimageicon, whose
            // pattern would match its prefix.
            if (Regex.IsMatch(resultText, "\\\\partyimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Digits of the first tag, clamped below into the catalog Cast list for
                    // preview.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\partyimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        if (!this.SetPartyIconThumbnail(result, preview[memberIndex] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\\\\\partyimageicon\\[[0-9]+\\]", "PartyImageIconX", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\\\\\partyimageicon\\[[0-9]+\\]", "PartyImageIconX", RegexOptions.IgnoreCase);
                    }
                    // The text is drawn only when no icon was attached.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live reads the active party list.
                    var players = gameMain.data.party.Players;

                    var strTmp = Regex.Match(Regex.Match(resultText, "\\\\partyimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value;
                    // The member number is parsed from the first tag's digits.
                    var memberIndex = Convert.ToInt32(strTmp);
                    // A number past the end of Players attaches no icon, and DrawText becomes
                    // empty below.
                    if (players.Count > memberIndex) {
                        var member = players[memberIndex];
                        // The icon is drawn from the member's rom.
                        this.SetPartyIconThumbnail(result, member.rom);
                    }
                }

                // No icon: DrawText cleared, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare icon, using the page-adjusted row index, so each row of a party list shows the
            // member at that row.
            if (Regex.IsMatch(resultText, "\\\\partyimageicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Clamping writes back into index itself; this block always returns, so the
                    // change reaches no later test.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // A false return from SetPartyIconThumbnail swaps the tag for the label
                        // PartyImageIcon.
                        if (!this.SetPartyIconThumbnail(result, preview[index] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\partyimageicon", "PartyImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partyimageicon", "PartyImageIcon", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live: the row indexes the active party.
                    var players = gameMain.data.party.Players;

                    // A row past the last member attaches nothing.
                    if (players.Count > index) {
                        var member = players[index];
                        this.SetPartyIconThumbnail(result, member.rom);
                    }
                }

                // Nothing attached: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Portrait of an active member by number; tested before the bare \partyimage.
            if (Regex.IsMatch(resultText, "\\\\partyimage\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits, clamped for preview into the catalog list.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\partyimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        // Preview uses the Cast overload with the clamped catalog entry.
                        this.SetPartyThumbnail(result, (Cast)preview[memberIndex]);
                    } else {
                        // No Cast in the catalog: the label PartyImageX is shown.
                        resultText = Regex.Replace(resultText, "\\\\partyimage\\[[0-9]+\\]", "PartyImageX", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live reads the active party list.
                    var players = gameMain.data.party.Players;

                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\partyimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Only positions inside Players are drawn.
                    if (players.Count > memberIndex) {
                        // The int overload of SetPartyThumbnail receives the member's position
                        // rather than a member object.
                        this.SetPartyThumbnail(result, memberIndex);
                    }
                }

                // Nothing drawn: DrawText is cleared.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare portrait using the row index.
            if (Regex.IsMatch(resultText, "\\\\partyimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Clamps index in place; the block returns, so the clamped value is not seen
                    // by later tests.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // Preview draws the catalog Cast at the clamped row.
                        this.SetPartyThumbnail(result, (Cast)preview[index]);
                    } else {
                        // No Casts: the label PartyImage is shown.
                        resultText = Regex.Replace(resultText, "\\\\partyimage", "PartyImage", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live: the row indexes the active party.
                    var players = gameMain.data.party.Players;

                    if (players.Count > index) {
                        // The position goes to the int overload, as in the indexed form.
                        this.SetPartyThumbnail(result, index);
                    }
                }

                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Stats of an active member by number and position; tested before the one-number form,
            // whose pattern matches the first half of this tag.
            if (Regex.IsMatch(resultText, "\\\\partystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Parsing by bracket splitting: [1][3] becomes 1]3], then 1, 3 and an empty
                    // string; only the member number is kept here.
                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\partystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    // Preview starts at member 0 if the shape check fails.
                    var index2 = 0;
                    if (tmpStr.Length > 2) {
                        index2 = Convert.ToInt32(tmpStr[0]);
                    }
                    // Clamped into the catalog list before use.
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        var previewMember = preview[index2] as Cast;

                        // Preview values derived from the chosen Cast, as in the other preview
                        // arrays.
                        var status = new int[] {
                            previewMember.Level,            // Lv
                            previewMember.HP,               // HP
                            previewMember.HP-1,             // 現在HP
                            previewMember.MP,               // MP
                            previewMember.MP-1,             // 現在MP
                            previewMember.Power,            // ちから
                            previewMember.Vitality,         // たいりょく
                            previewMember.Magic,            // まりょく
                            previewMember.Speed,            // すばやさ
                            previewMember.EXP,              // EXP
                            previewMember.EXP / 2,          // 次のレベルまで
                            previewMember.Power+10,         // 攻撃力
                            previewMember.magic+10,         // 魔法力
                            previewMember.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Replaces stat position i for any member number, so all two-number tags
                        // in the text take the parsed member's stats.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\partystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partystatus\\[[0-9]+\\]", "PartyStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the active party list.
                    var players = gameMain.data.party.Players;
                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\partystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    // -1 marks no parsed number and blocks the lookup below.
                    var index2 = -1;
                    if (tmpStr.Length > 2) {
                        index2 = Convert.ToInt32(tmpStr[0]);
                    }
                    // Both a parsed number and a member at that position are needed; otherwise
                    // every two-number \partystatus tag is removed.
                    if (index2 > -1 && players.Count > index2) {
                        var member = players[index2];
                        // Live values for the active member, derived as in the other live arrays.
                        var status = new int[] {
                            member.level,                                       // Lv
                            (int)member.maxHitpoint,                            // HP
                            (int)member.hitpoint,                               // 現在HP
                            (int)member.maxMagicpoint,                          // MP
                            (int)member.magicpoint,                             // 現在MP
                            (int)member.power,                                  // ちから
                            (int)member.vitality,                               // たいりょく
                            (int)member.magic,                                  // まりょく
                            (int)member.speed,                                  // すばやさ
                            (int)member.exp,                                    // EXP
                            Party.GetExp(member.rom.levelGrowthRate, member.level-1) - (int)member.exp,     // 次のレベルまで
                            (int)(member.power) + member.attackBase,            // 攻撃力
                            (int)member.elementAttack,                          // 魔法攻撃力
                            (int)member.vitality + member.defenseBase,          // 防御力
                            (int)Math.Min(100, member.dexterityBase),           // 命中力
                            (int)Math.Min(100, member.evasionBase),             // 回避力
                            (int)Math.Min(100, member.critical)                 // 会心力
                        };
                        // Position-by-position replacement with the live values.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\partystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // Missing member: the tags are removed from the text, which is otherwise
                        // kept.
                        resultText = Regex.Replace(resultText, "\\\\partystatus\\[[0-9]+\\]\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }
            // One-number form for the member at the row index.
            if (Regex.IsMatch(resultText, "\\\\partystatus\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // index is clamped in place in preview, and since this block does not return,
                    // every later test in this call sees the clamped row.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    // With no Casts the clamp leaves 0 and this check fails.
                    if (preview.Count > index) {
                        var previewMember = preview[index] as Cast;

                        // Preview values for the clamped row's Cast.
                        var status = new int[] {
                            previewMember.Level,            // Lv
                            previewMember.HP,               // HP
                            previewMember.HP-1,             // 現在HP
                            previewMember.MP,               // MP
                            previewMember.MP-1,             // 現在MP
                            previewMember.Power,            // ちから
                            previewMember.Vitality,         // たいりょく
                            previewMember.Magic,            // まりょく
                            previewMember.Speed,            // すばやさ
                            previewMember.EXP,              // EXP
                            previewMember.EXP / 2,          // 次のレベルまで
                            previewMember.Power+10,         // 攻撃力
                            previewMember.magic+10,         // 魔法力
                            previewMember.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Pattern ends in \[i\], so each position is replaced independently of
                        // longer numbers.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\partystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partystatus\\[[0-9]+\\]", "PartyStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live: the row indexes the active party without clamping.
                    var players = gameMain.data.party.Players;
                    // Rows past the last member remove the tags below.
                    if (players.Count > index) {
                        var member = players[index];
                        // Live values for the row's member, derived as in the other live arrays.
                        var status = new int[] {
                            member.level,                                       // Lv
                            (int)member.maxHitpoint,                            // HP
                            (int)member.hitpoint,                               // 現在HP
                            (int)member.maxMagicpoint,                          // MP
                            (int)member.magicpoint,                             // 現在MP
                            (int)member.power,                                  // ちから
                            (int)member.vitality,                               // たいりょく
                            (int)member.magic,                                  // まりょく
                            (int)member.speed,                                  // すばやさ
                            (int)member.exp,                                    // EXP
                            Party.GetExp(member.rom.levelGrowthRate, member.level-1) - (int)member.exp,     // 次のレベルまで
                            (int)(member.power) + member.attackBase,            // 攻撃力
                            (int)member.elementAttack,                          // 魔法攻撃力
                            (int)member.vitality + member.defenseBase,          // 防御力
                            (int)Math.Min(100, member.dexterityBase),           // 命中力
                            (int)Math.Min(100, member.evasionBase),             // 回避力
                            (int)Math.Min(100, member.critical)                 // 会心力
                        };
                        // Each of the 17 positions is replaced in turn.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\partystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // Row outside the party: all one-number \partystatus tags are removed.
                        resultText = Regex.Replace(resultText, "\\\\partystatus\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Condition icon for an active member by number; tested before the bare form.
            if (Regex.IsMatch(resultText, "\\\\partyconditionicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview draws the first catalog Condition and returns with only that
                        // icon set.
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partyconditionicon\\[[0-9]+\\]", "PartyConIconX", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    // Live reads the active party list.
                    var players = gameMain.data.party.Players;
                    // The member number comes from the first tag's digits.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\partyconditionicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // A number past the party end attaches nothing.
                    if (players.Count > memberIndex) {
                        var player = players[memberIndex];
                        // No active conditions: no icon.
                        if (player.conditionInfoDic.Count > 0) {
                            // First catalog Condition held by the member supplies the icon.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (player.conditionInfoDic.ContainsKey(condition.guId)) {
                                    this.SetConditionIconThumbnail(result, condition);
                                    break;
                                }
                            }
                        }
                    }
                }
                // No icon: DrawText cleared.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare condition icon for the row's member.
            if (Regex.IsMatch(resultText, "\\\\partyconditionicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview uses the first catalog Condition.
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partyconditionicon", "PartyConIcon", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    var players = gameMain.data.party.Players;
                    // Unlike the other live row lookups, the row is clamped into the active party:
                    // row 7 with four members becomes 3, so every row past the end shows the last
                    // member's icon. An empty party gives -1, lifted to 0, and the Count check
                    // fails.
                    index = Math.Min(index, players.Count-1);
                    index = Math.Max(0, index);
                    if (players.Count > index) {
                        var player = players[index];
                        // Only members with active conditions get an icon.
                        if (player.conditionInfoDic.Count > 0) {
                            // Catalog order picks the first held condition.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (player.conditionInfoDic.ContainsKey(condition.guId)) {
                                    this.SetConditionIconThumbnail(result, condition);
                                    break;
                                }
                            }
                        }
                    }
                }
                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Condition name of an active member by number; a text tag that falls through.
            if (Regex.IsMatch(resultText, "\\\\partycondition\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview always uses the first catalog Condition's name.
                        var condition = preview[0] as Condition;
                        resultText = Regex.Replace(resultText, "\\\\partycondition\\[[0-9]+\\]", condition.name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\partycondition\\[[0-9]+\\]", "PartyConX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the active party list.
                    var players = gameMain.data.party.Players;
                    // The first tag's digits give the member number.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\partycondition\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    if (players.Count > memberIndex) {
                        var player = players[memberIndex];
                        // No active conditions show glossary.normal.
                        if (player.conditionInfoDic.Count == 0) {
                            resultText = Regex.Replace(resultText, "\\\\partycondition\\[[0-9]+\\]", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
                        } else {
                            // Otherwise the first catalog Condition the member holds names it; no
                            // matching catalog entry leaves the tag in place.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (player.conditionInfoDic.ContainsKey(condition.guId)) {
                                    resultText = Regex.Replace(resultText, "\\\\partycondition\\[[0-9]+\\]", condition.name, RegexOptions.IgnoreCase);
                                    break;
                                }
                            }
                        }
                    } else {
                        // A number past the party end removes the tags.
                        resultText = Regex.Replace(resultText, "\\\\partycondition\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Icon of the hero carried in gameContent, not of a row's member; tested before
            // \currentpartyimage, whose pattern matches its prefix.
            if (Regex.IsMatch(resultText, "\\\\currentpartyimageicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps the row index in place; the block returns, so the change
                    // stops here.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // A false return from SetPartyIconThumbnail swaps the tag for the label
                        // PartyImageIcon.
                        if (!this.SetPartyIconThumbnail(result, preview[index] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\currentpartyimageicon", "PartyImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentpartyimageicon", "PartyImageIcon", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live uses gameContent.Hero; no hero attaches nothing.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        this.SetPartyIconThumbnail(result, player.rom);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Portrait of the carried hero.
            if (Regex.IsMatch(resultText, "\\\\currentpartyimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview draws Cast 0 of the catalog.
                        this.SetPartyThumbnail(result, preview[0] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentpartyimage", "CurrentPartyImage", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // gameContent.Hero is located in Players to get the position the int overload
                    // needs.
                    var player = gameContent?.Hero;

                    // The search compares by reference; if the hero is not in Players the loop
                    // ends with playerIndex equal to Count.
                    var playerIndex = 0;
                    for(; playerIndex<gameMain.data.party.Players.Count; playerIndex++) {
                        if (player == gameMain.data.party.Players[playerIndex]) {
                            break;
                        }
                    }
                    // A hero absent from Players, or a null hero, draws nothing.
                    if (playerIndex < gameMain.data.party.Players.Count) {
                        this.SetPartyThumbnail(result, playerIndex);
                    }
                }

                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Stats of the carried hero by position; a text tag that falls through.
            if (Regex.IsMatch(resultText, "\\\\currentpartystatus\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview uses Cast 0 of the catalog, or a fixed label when there is none.
                    if (preview.Count > 0) {
                        var previewMember = preview[0] as Cast;

                        // Derived preview values: Vitality 8 shows 18 for defense, and EXP 40
                        // shows 20 for next level.
                        var status = new int[] {
                            previewMember.Level,            // Lv
                            previewMember.HP,               // HP
                            previewMember.HP-1,             // 現在HP
                            previewMember.MP,               // MP
                            previewMember.MP-1,             // 現在MP
                            previewMember.Power,            // ちから
                            previewMember.Vitality,         // たいりょく
                            previewMember.Magic,            // まりょく
                            previewMember.Speed,            // すばやさ
                            previewMember.EXP,              // EXP
                            previewMember.EXP / 2,          // 次のレベルまで
                            previewMember.Power+10,         // 攻撃力
                            previewMember.magic+10,         // 魔法力
                            previewMember.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Each position is replaced on its own; position 1 does not touch position
                        // 10.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentpartystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentpartystatus\\[[0-9]+\\]", "PartyStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads gameContent.Hero.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        // Live values for the hero, derived as in the other live arrays.
                        var status = new int[] {
                            player.level,                                           // Lv
                            (int)player.maxHitpoint,                                // HP
                            (int)player.hitpoint,                                   // 現在HP
                            (int)player.maxMagicpoint,                              // MP
                            (int)player.magicpoint,                                 // 現在MP
                            (int)player.power,                                      // ちから
                            (int)player.vitality,                                   // たいりょく
                            (int)player.magic,                                      // まりょく
                            (int)player.speed,                                      // すばやさ
                            (int)player.exp,                                        // EXP
                            Party.GetExp(player.rom.levelGrowthRate, player.level-1) - (int)player.exp,         // 次のレベルまで
                            (int)(player.power) + player.attackBase,                // 攻撃力
                            (int)player.elementAttack,                              // 魔法攻撃力
                            (int)player.vitality + player.defenseBase,              // 防御力
                            (int)Math.Min(100, player.dexterityBase),               // 命中力
                            (int)Math.Min(100, player.evasionBase),                 // 回避力
                            (int)Math.Min(100, player.critical)                     // 会心力
                        };
                        // Replaces each of the 17 positions with the hero's values.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentpartystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No hero: all \currentpartystatus tags are removed.
                        resultText = Regex.Replace(resultText, "\\\\currentpartystatus\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Condition icon of the carried hero.
            if (Regex.IsMatch(resultText, "\\\\currentpartyconditionicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview draws the first catalog Condition and returns.
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentpartyconditionicon", "CurrentPartyConIcon", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    // Live: the hero must exist and hold at least one condition.
                    var player = gameContent?.Hero;
                    if (player != null && player.conditionInfoDic.Count > 0) {
                        // First catalog Condition held by the hero supplies the icon.
                        foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                            if (player.conditionInfoDic.ContainsKey(condition.guId)) {
                                this.SetConditionIconThumbnail(result, condition);
                                break;
                            }
                        }
                    }
                }

                // No icon: DrawText cleared, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Item icon for the row, from items as built at the top, so in an equipment window row
            // 0 is the blank remove entry and row 1 the first matching armor.
            if (Regex.IsMatch(resultText, "\\\\itemimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NItem), true);
                    // Preview clamps the row in place into the catalog NItem list; the block
                    // returns.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // Preview draws the catalog NItem at the clamped row and returns with only
                        // the icon.
                        this.SetItemIconThumbnail(result, preview[index] as NItem);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\itemimage", "ItemImage", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    // Live: rows past the list end attach nothing.
                    if (items.Count > index) {
                        // The stack's item is passed as is; for the blank row of an equipment
                        // window that is the default stack's item.
                        this.SetItemIconThumbnail(result, items[index].item);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Icon of the item stack carried in gameContent.
            if (Regex.IsMatch(resultText, "\\\\currentitemimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NItem), true);
                    if (preview.Count > 0) {
                        // Preview draws the first catalog NItem.
                        this.SetItemIconThumbnail(result, preview[0] as NItem);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentitemimage", "CurItemImage", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    // Live: no selected stack attaches nothing.
                    if (selectingItem != null) {
                        this.SetItemIconThumbnail(result, selectingItem.item);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Name of the carried hero's skill by number; a text tag that falls through.
            if (Regex.IsMatch(resultText, "\\\\skillname\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                    // The first tag's digits give the skill number.
                    var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Preview clamps into the catalog NSkill list: 6 with four skills becomes 3.
                    skillIndex = Math.Min(skillIndex, preview.Count-1);
                    skillIndex = Math.Max(0, skillIndex);
                    if (preview.Count > skillIndex) {
                        var skill = preview[skillIndex] as NSkill;
                        resultText = Regex.Replace(resultText, "\\\\skillname\\[[0-9]+\\]", skill.Name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\skillname\\[[0-9]+\\]", "SkillNameX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the hero's skills list.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var skills = player.skills;
                        var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                        // A number past the hero's skills removes the tag.
                        if (skills.Count > skillIndex) {
                            var skill = skills[skillIndex];
                            resultText = Regex.Replace(resultText, "\\\\skillname\\[[0-9]+\\]", skill.Name, RegexOptions.IgnoreCase);
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\skillname\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No hero: the tag is removed.
                        resultText = Regex.Replace(resultText, "\\\\skillname\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Skill icon by number, set directly on result: SkillIcon keeps the skill's icon
            // reference and SkillIconImageId the catalog Texture its guId resolves to.
            if (Regex.IsMatch(resultText, "\\\\skillimage\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                    // The first tag's digits, clamped below into the catalog skill list for
                    // preview.
                    var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    skillIndex = Math.Min(skillIndex, preview.Count-1);
                    skillIndex = Math.Max(0, skillIndex);
                    if (preview.Count > skillIndex) {
                        var skill = preview[skillIndex] as NSkill;
                        result.SkillIcon = skill.Icon;
                        // The as-cast yields null when the guId names no item or a non-Texture
                        // item, and LoadImage is then skipped.
                        result.SkillIconImageId = this.catalog.getItemFromGuid(result.SkillIcon.guId) as Texture;
                        if (result.SkillIconImageId != null) {
                            Graphics.LoadImage(result.SkillIconImageId);
                        }
                        // Preview returns as soon as a skill's icon is set.
                        return result;
                    }
                    // Preview with no catalog skills rewrites the tag and, unlike the live path,
                    // does not return, so the tests below still run on the text.
                    resultText = Regex.Replace(resultText, "\\\\skillimage\\[[0-9]+\\]", "SkillImageX", RegexOptions.IgnoreCase);
                } else {
                    // Live uses the carried hero's skills; the block always returns.
                    var player = gameContent?.Hero;

                    if (player != null) {
                        var skills = player.skills;
                        var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                        // A number past the hero's skills attaches nothing.
                        if (skills.Count > skillIndex) {
                            var skill = skills[skillIndex];
                            result.SkillIcon = skill.Icon;
                            // The texture is looked up from the icon's guId and loaded only when
                            // found.
                            result.SkillIconImageId = this.catalog.getItemFromGuid(result.SkillIcon.guId) as Texture;
                            if (result.SkillIconImageId != null) {
                                Graphics.LoadImage(result.SkillIconImageId);
                            }
                        }
                    }

                    // No icon: empty DrawText, then return.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = "";
                    }
                    return result;
                }
            }
            // Bare skill icon for the row.
            if (Regex.IsMatch(resultText, "\\\\skillimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                    if (preview.Count > 0) {
                        // Preview clamps the row in place before picking the skill.
                        index = Math.Min(index, preview.Count-1);
                        index = Math.Max(0, index);
                        var skill = preview[index] as NSkill;
                        result.SkillIcon = skill.Icon;
                        result.SkillIconImageId = this.catalog.getItemFromGuid(result.SkillIcon.guId) as Texture;
                        if (result.SkillIconImageId != null) {
                            Graphics.LoadImage(result.SkillIconImageId);
                        }
                        // Preview returns once the icon is set.
                        return result;
                    } else {
                        // No catalog skills: the label SkillImage replaces the tag and processing
                        // continues.
                        resultText = Regex.Replace(resultText, "\\\\skillimage", "SkillImage", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live: the row indexes the hero's skills and the block always returns.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var skills = player.skills;
                        // A row past the hero's skills attaches nothing.
                        if (skills.Count > index) {
                            var skill = skills[index];
                            result.SkillIcon = skill.Icon;
                            result.SkillIconImageId = this.catalog.getItemFromGuid(result.SkillIcon.guId) as Texture;
                            if (result.SkillIconImageId != null) {
                                Graphics.LoadImage(result.SkillIconImageId);
                            }
                        }
                    }

                    // No icon: empty DrawText, then return.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = "";
                    }
                    return result;
                }
            }
            // Description of the hero's skill by number; a text tag that falls through.
            if (Regex.IsMatch(resultText, "\\\\skilldes\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                    // The first tag's digits give the skill number, clamped for preview.
                    var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skilldes\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    skillIndex = Math.Min(skillIndex, preview.Count-1);
                    skillIndex = Math.Max(0, skillIndex);
                    if (preview.Count > skillIndex) {
                        var skill = preview[skillIndex] as NSkill;
                        // Preview description of the clamped catalog skill.
                        resultText = Regex.Replace(resultText, "\\\\skilldes\\[[0-9]+\\]", skill.description, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\skilldes\\[[0-9]+\\]", "SkillDesX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the hero's skills.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var skills = player.skills;
                        var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skilldes\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                        // A number past the end removes the tag.
                        if (skills.Count > skillIndex) {
                            var skill = skills[skillIndex];
                            resultText = Regex.Replace(resultText, "\\\\skilldes\\[[0-9]+\\]", skill.description, RegexOptions.IgnoreCase);
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\skilldes\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No hero: the tag is removed.
                        resultText = Regex.Replace(resultText, "\\\\skilldes\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }
            // HP cost of the hero's skill by number; same lookup as the description tag.
            if (Regex.IsMatch(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                    // The first tag's digits, clamped for preview.
                    var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    skillIndex = Math.Min(skillIndex, preview.Count-1);
                    skillIndex = Math.Max(0, skillIndex);
                    if (preview.Count > skillIndex) {
                        var skill = preview[skillIndex] as NSkill;
                        // The cost is written in its ToString form.
                        resultText = Regex.Replace(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", skill.ConsumptionHitpoint.ToString(), RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", "SkillConsumptionHPX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the hero's skills.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var skills = player.skills;
                        var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                        // A number past the end removes the tag.
                        if (skills.Count > skillIndex) {
                            var skill = skills[skillIndex];
                            resultText = Regex.Replace(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", skill.ConsumptionHitpoint.ToString(), RegexOptions.IgnoreCase);
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No hero: the tag is removed.
                        resultText = Regex.Replace(resultText, "\\\\skillconsumptionhp\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // MP cost of the hero's skill by number; same lookup as the HP cost tag.
            if (Regex.IsMatch(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                    // The first tag's digits, clamped for preview.
                    var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    skillIndex = Math.Min(skillIndex, preview.Count-1);
                    skillIndex = Math.Max(0, skillIndex);
                    if (preview.Count > skillIndex) {
                        var skill = preview[skillIndex] as NSkill;
                        // The cost is written in its ToString form.
                        resultText = Regex.Replace(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", skill.ConsumptionMagicpoint.ToString(), RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", "SkillConsumptionMPX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the hero's skills.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var skills = player.skills;
                        var skillIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                        // A number past the end removes the tag.
                        if (skills.Count > skillIndex) {
                            var skill = skills[skillIndex];
                            resultText = Regex.Replace(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", skill.ConsumptionMagicpoint.ToString(), RegexOptions.IgnoreCase);
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No hero: the tag is removed.
                        resultText = Regex.Replace(resultText, "\\\\skillconsumptionmp\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Icon of the skill carried in gameContent.
            if (Regex.IsMatch(resultText, "\\\\currentskillimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                    if (preview.Count > 0) {
                        var skill = preview[0] as NSkill;
                        // Preview draws the first catalog NSkill's icon and does not return, so
                        // later tests still see the text.
                        result.SkillIcon = skill.Icon;
                        result.SkillIconImageId = this.catalog.getItemFromGuid(result.SkillIcon.guId) as Texture;
                        if (result.SkillIconImageId != null) {
                            Graphics.LoadImage(result.SkillIconImageId);
                        }
                    } else {
                        // No catalog skills: the label CurrentSkillImage replaces the tag.
                        resultText = Regex.Replace(resultText, "\\\\currentskillimage", "CurrentSkillImage", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live uses gameContent.Skill and always returns.
                    var skill = gameContent?.Skill;
                    if (skill != null) {
                        result.SkillIcon = skill.Icon;
                        // The texture is looked up from the icon guid and loaded only when found.
                        result.SkillIconImageId = this.catalog.getItemFromGuid(result.SkillIcon.guId) as Texture;
                        if (result.SkillIconImageId != null) {
                            Graphics.LoadImage(result.SkillIconImageId);
                        }
                    }

                    // No icon: empty DrawText, then return.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = "";
                    }
                    return result;
                }
            }

            // Equipment icon by column number, cut from the equipment icon sheet.
            if (Regex.IsMatch(resultText, "\\\\equipicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    // In preview the number comes from inside the tag's brackets.
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\equipicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // The icon is one cell of the sheet: x is the tag number and y stays 0. The
                    // (byte) cast keeps only the low eight bits in an unchecked context, so 300
                    // would become 44.
                    result.EquipmentIcon = new Icon.Ref();
                    result.EquipmentIcon.x = (byte)index2;
                    result.EquipmentIcon.y = 0;
                    // The sheet is the Texture named by the game settings' GraphicEquipIconsSprite
                    // guid. When that guid is the common Blank20x20x6 texture, its slice settings
                    // are written onto it as one row of EQUIP_ICON_AMOUNT horizontal cells.
                    result.EquipmentIconImageId = this.catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Texture;
                    if (result.EquipmentIconImageId != null && catalog.getGameSettings().GraphicEquipIconsSprite == Texture.GetCommonTextureGuid(Texture.CommonTexture.Blank20x20x6)) {
                        result.EquipmentIconImageId.slice = Texture.Slice.Horizontal;
                        result.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
                        result.EquipmentIconImageId.vsliceParam = 1;
                    }
                    // A sheet guid that names no Texture leaves EquipmentIconImageId null and
                    // nothing is loaded.
                    if (result.EquipmentIconImageId != null) {
                        Graphics.LoadImage(result.EquipmentIconImageId);
                    }
                    // Preview returns with only the icon set.
                    return result;
                } else {
                    // This branch takes the first run of digits anywhere in resultText rather than
                    // inside the tag, so a number written earlier in the text than the tag is the
                    // one used.
                    var index2 = Convert.ToInt32(Regex.Match(resultText, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    result.EquipmentIcon = new Icon.Ref();
                    result.EquipmentIcon.x = (byte)index2;
                    result.EquipmentIcon.y = 0;
                    // Same sheet lookup and slicing as the preview branch.
                    result.EquipmentIconImageId = this.catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Texture;
                    if (result.EquipmentIconImageId != null && catalog.getGameSettings().GraphicEquipIconsSprite == Texture.GetCommonTextureGuid(Texture.CommonTexture.Blank20x20x6)) {
                        result.EquipmentIconImageId.slice = Texture.Slice.Horizontal;
                        result.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
                        result.EquipmentIconImageId.vsliceParam = 1;
                    }
                    // The sheet is loaded only when the guid resolved to a Texture.
                    if (result.EquipmentIconImageId != null) {
                        Graphics.LoadImage(result.EquipmentIconImageId);
                    }
                }

                // DrawText cleared only when IsContentIncluded reports no content, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Bare equipment icon, its column taken from a fixed table by row.
            if (Regex.IsMatch(resultText, "\\\\equipicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    // The row index picks this table's entry as the column: row 0 gives 4, row 3
                    // gives 5, rows 4 and 5 give 0. Rows from 6 on fail the length check and draw
                    // nothing.
                    int[] equipIndex = {4, 3, 2, 5, 0, 0};
                    if (equipIndex.Length > index) {
                        result.EquipmentIcon = new Icon.Ref();
                        result.EquipmentIcon.x = (byte)equipIndex[index];
                        result.EquipmentIcon.y = 0;
                        // Same sheet lookup and slicing as the indexed tag.
                        result.EquipmentIconImageId = this.catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Texture;
                        if (result.EquipmentIconImageId != null && catalog.getGameSettings().GraphicEquipIconsSprite == Texture.GetCommonTextureGuid(Texture.CommonTexture.Blank20x20x6)) {
                            result.EquipmentIconImageId.slice = Texture.Slice.Horizontal;
                            result.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
                            result.EquipmentIconImageId.vsliceParam = 1;
                        }
                        if (result.EquipmentIconImageId != null) {
                            Graphics.LoadImage(result.EquipmentIconImageId);
                        }
                    } else {
                        // A row past the table replaces the tag with the label EquipIcon.
                        resultText = Regex.Replace(resultText, "\\\\equipicon", "EquipIcon", RegexOptions.IgnoreCase);
                    }

                    // Preview returns with only the icon set.
                    return result;
                } else {
                    // Live uses the same row-to-column table.
                    int[] equipIndex = {4, 3, 2, 5, 0, 0};
                    if (equipIndex.Length > index) {
                        result.EquipmentIcon = new Icon.Ref();
                        result.EquipmentIcon.x = (byte)equipIndex[index];
                        result.EquipmentIcon.y = 0;
                        result.EquipmentIconImageId = this.catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Texture;
                        // The slicing is applied only for the Blank20x20x6 sheet.
                        if (result.EquipmentIconImageId != null && catalog.getGameSettings().GraphicEquipIconsSprite == Texture.GetCommonTextureGuid(Texture.CommonTexture.Blank20x20x6)) {
                            result.EquipmentIconImageId.slice = Texture.Slice.Horizontal;
                            result.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
                            result.EquipmentIconImageId.vsliceParam = 1;
                        }
                        if (result.EquipmentIconImageId != null) {
                            Graphics.LoadImage(result.EquipmentIconImageId);
                        }
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Name of an equipped item by slot; only a single digit 0 to 5 matches, so
            // \equipname[6] or [10] is not handled here.
            if (Regex.IsMatch(resultText, "\\\\equipname\\[[0-5]\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // The slot digit is taken from inside the first tag.
                        var strTmp = Regex.Match(Regex.Match(resultText, "\\\\equipname\\[[0-5]\\]", RegexOptions.IgnoreCase).Value, "[0-5]", RegexOptions.IgnoreCase).Value;
                        var memberIndex = Convert.ToInt32(strTmp);
                        var player = preview[0] as Cast;
                        // Preview slot order from the first Cast: weapon, arm, head, body, then
                        // the two accessories at positions 0 to 5.
                        Guid[] equipments = { player.EquipWeapon, player.EquipArm, player.equipHead, player.EquipBody, player.EquipAccessory[0], player.EquipAccessory[1] };
                        memberIndex = Math.Min(memberIndex, equipments.Length);
                        memberIndex = Math.Max(0, memberIndex);
                        if (equipments.Length > memberIndex) {
                            var equip = equipments[memberIndex];
                            // A slot guid that resolves to no NItem shows glossary.nothing.
                            var equipment = this.catalog.getItemFromGuid(equip) as NItem;
                            if (equipment != null) {
                                resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", equipment.name, RegexOptions.IgnoreCase);
                            } else {
                                resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", catalog.getGameSettings().glossary.nothing, RegexOptions.IgnoreCase);
                            }
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", "EquipNameX", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No Cast in the catalog: the label EquipNameX is shown.
                        resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", "EquipNameX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the carried hero's equipments array.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var equipments = player.equipments;
                        var strTmp = Regex.Match(Regex.Match(resultText, "\\\\equipname\\[[0-5]\\]", RegexOptions.IgnoreCase).Value, "[0-5]", RegexOptions.IgnoreCase).Value;
                        // The slot digit from the first tag indexes that array.
                        var memberIndex = Convert.ToInt32(strTmp);
                        if (equipments.Length > memberIndex) {
                            var equipment = equipments[memberIndex];
                            // An empty slot shows glossary.nothing.
                            if (equipment != null) {
                                resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", equipment.name, RegexOptions.IgnoreCase);
                            } else {
                                resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", catalog.getGameSettings().glossary.nothing, RegexOptions.IgnoreCase);
                            }
                        } else {
                            // A slot past the array end shows the label EquipNameX.
                            resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", "EquipNameX", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No hero: the tag becomes the fixed text EquipName.
                        resultText = Regex.Replace(resultText, "\\\\equipname\\[[0-5]\\]", "EquipName", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Icon of an equipped item by slot 0 to 5; unlike the other image tags it also keeps
            // the surrounding text, removing the tag and storing what remains in DrawText, so an
            // icon and a label can be drawn together.
            if (Regex.IsMatch(resultText, "\\\\equipimage\\[[0-5]\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        var player = preview[0] as Cast;
                        // The slot digit comes from inside the first tag.
                        var strTmp = Regex.Match(Regex.Match(resultText, "\\\\equipimage\\[[0-5]\\]", RegexOptions.IgnoreCase).Value, "[0-5]", RegexOptions.IgnoreCase).Value;
                        var memberIndex = Convert.ToInt32(strTmp);
                        // Preview slot order from the first Cast: weapon, arm, head, body,
                        // accessory 1, accessory 2.
                        Guid[] equipments = { player.EquipWeapon, player.EquipArm, player.equipHead, player.EquipBody, player.EquipAccessory[0], player.EquipAccessory[1] };
                        memberIndex = Math.Min(memberIndex, equipments.Length);
                        memberIndex = Math.Max(0, memberIndex);
                        if (equipments.Length > memberIndex) {
                            var equip = equipments[memberIndex];
                            // The slot guid is resolved to an NItem, which may be null for an
                            // empty slot, before the icon helper is called.
                            this.SetEquipmentItemIconThumbnail(result, this.catalog.getItemFromGuid(equip) as NItem);
                            // The tag is removed and the remaining text is kept as DrawText beside
                            // the icon.
                            resultText = Regex.Replace(resultText, "\\\\equipimage\\[[0-5]\\]", "", RegexOptions.IgnoreCase);
                            result.DrawText = resultText;
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\equipimage\\[[0-5]\\]", "EquipImageX", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\equipimage\\[[0-5]\\]", "EquipImageX", RegexOptions.IgnoreCase);
                    }
                    // Preview returns here with the icon and text as set.
                    return result;
                } else {
                    // Live reads the carried hero's equipments.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var equipments = player.equipments;
                        var strTmp = Regex.Match(Regex.Match(resultText, "\\\\equipimage\\[[0-5]\\]", RegexOptions.IgnoreCase).Value, "[0-5]", RegexOptions.IgnoreCase).Value;
                        // The slot digit indexes the array directly.
                        var index2 = Convert.ToInt32(strTmp);
                        if (equipments.Length > index2) {
                            // The equipment entry is passed as is; the helper receives null for an
                            // empty slot.
                            this.SetEquipmentItemIconThumbnail(result, equipments[index2]);
                            resultText = Regex.Replace(resultText, "\\\\equipimage\\[[0-5]\\]", "", RegexOptions.IgnoreCase);
                            // Text around the tag is kept as DrawText.
                            result.DrawText = resultText;
                        } else {
                            // A slot past the array end gets the label EquipImage.
                            resultText = Regex.Replace(resultText, "\\\\equipimage\\[[0-5]\\]", "EquipImage", RegexOptions.IgnoreCase);
                        }
                    }
                }

                // DrawText is cleared only when the icon helper attached nothing, which also drops
                // the kept text.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Bare equipment icon for the row's slot.
            if (Regex.IsMatch(resultText, "\\\\equipimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        var player = preview[0] as Cast;
                        // Preview slot order from the first Cast, as in the indexed tag.
                        Guid[] equipments = { player.EquipWeapon, player.EquipArm, player.equipHead, player.EquipBody, player.EquipAccessory[0], player.EquipAccessory[1] };
                        index = Math.Min(index, equipments.Length);
                        index = Math.Max(0, index);
                        if (equipments.Length > index) {
                            var equip = equipments[index];
                            // The guid is resolved to an NItem before the icon helper.
                            this.SetEquipmentItemIconThumbnail(result, this.catalog.getItemFromGuid(equip) as NItem);
                            // Like the indexed form, preview removes the tag and keeps the
                            // remaining text.
                            resultText = Regex.Replace(resultText, "\\\\equipimage", "", RegexOptions.IgnoreCase);
                            result.DrawText = resultText;
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\equipimage", "EquipImage", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\equipimage", "EquipImage", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    // Live bare form sets only the icon; the surrounding text is not kept in
                    // DrawText, unlike the indexed form.
                    var player = gameContent?.Hero;
                    if (player != null) {
                        var equipments = player.equipments;
                        // A row past the equipments array attaches nothing.
                        if (equipments.Length > index) {
                            this.SetEquipmentItemIconThumbnail(result, equipments[index]);
                        }
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Dictionary entries index the full catalog Cast list, not the party.
            if (Regex.IsMatch(resultText, "\\\\dictionaryname\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits give the entry number, clamped for preview.
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        var name = preview[index2].Name;
                        resultText = Regex.Replace(resultText, "\\\\dictionaryname\\[[0-9]+\\]", name , RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryname\\[[0-9]+\\]", "DictionaryNameX" , RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live also indexes the catalog Cast list.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // An entry number past the list end removes the tag.
                    if (cast.Count > index2) {
                        // An entry shows its name only once its guId is recorded in findedCasts.
                        if (findedCasts.Contains(cast[index2].guId)) {
                            var name = cast[index2].Name;
                            resultText = Regex.Replace(resultText, "\\\\dictionaryname\\[[0-9]+\\]", name , RegexOptions.IgnoreCase);
                        } else {
                            // Unrecorded entries show ???? in place of the name.
                            resultText = Regex.Replace(resultText, "\\\\dictionaryname\\[[0-9]+\\]", "????", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryname\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }
            // Description of a dictionary entry by number.
            if (Regex.IsMatch(resultText, "\\\\dictionarydes\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits, clamped for preview.
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionarydes\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        var cast = preview[index2] as Cast;
                        // The preview Cast's description replaces the tag.
                        resultText = Regex.Replace(resultText, "\\\\dictionarydes\\[[0-9]+\\]", cast.description , RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionarydes\\[[0-9]+\\]", "DictionaryDesX" , RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live indexes the catalog Cast list.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionarydes\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Both a valid entry and a recorded guId are needed.
                    if ((cast.Count > index2) && findedCasts.Contains(cast[index2].guId)) {
                        var description = (cast[index2] as Cast).description;
                        resultText = Regex.Replace(resultText, "\\\\dictionarydes\\[[0-9]+\\]", description , RegexOptions.IgnoreCase);
                    } else {
                        // Unknown or unrecorded entries clear the entire text, not only the tag.
                        resultText = "";
                    }
                }
            }

            // Skill list of a dictionary entry. The first number picks the catalog Cast, the
            // second sets the cut: index3 is the second number plus 1, and the list is cut at
            // position index3 - 1.
            if (Regex.IsMatch(resultText, "\\\\dictionaryskillsname\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The bracket pair is parsed by removing [ and splitting on ]: [3][2] becomes
                    // the parts 3, 2 and an empty string.
                    var strTmp = Regex.Match(Regex.Match(resultText, "\\\\dictionaryskillsName\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    var index2 = 0;
                    var index3 = 0;
                    if (strTmp.Length > 2) {
                        index2 = Convert.ToInt32(strTmp[0]);
                        // Example: [3][2] gives index2 3 and index3 3.
                        index3 = Convert.ToInt32(strTmp[1]) + 1;
                    }

                    // The entry number is clamped into the catalog list for preview.
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        var player = preview[index2] as Cast;
                        List <SkillInfo>skills = new List<SkillInfo>();
                        // availableSkills are copied until one more than index3 are held, so
                        // [m][2] keeps at most four skills.
                        foreach (var skill in player.availableSkills) {
                            skills.Add(skill);
                            if (skills.Count > index3) {
                                break;
                            }
                        }
                        var tmpStr = "";
                        if (skills.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Names are joined with commas. At i == index3 - 1, if every earlier
                            // entry resolved (addCount == i), ... is appended and the loop stops.
                            // Example with index3 3 and skills A, B, C, D: A, then ,B, then ... at
                            // i = 2, giving A,B... with no comma before the dots.
                            for (var i = 0; i < skills.Count; ++i) {
                                var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                // A skill guid that does not resolve leaves addCount behind i, so
                                // the cut is not taken at that position and the loop runs on
                                // through the collected skills.
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                // checkBefore records whether the previous entry added a name, so
                                // a comma only goes between two resolved names.
                                if (checkBefore && skillBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (skillBase != null) {
                                    var itemName = skillBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // A Cast with no available skills shows glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        // Every two-number tag in the text receives this one list.
                        resultText = Regex.Replace(resultText, "\\\\dictionaryskillsname\\[[0-9]+\\]\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        // No Cast in the catalog: the label DictionarySkillsNameXY is shown.
                        resultText = Regex.Replace(resultText, "\\\\dictionaryskillsname\\[[0-9]+\\]\\[[0-9]+\\]", "DictionarySkillsNameXY", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live indexes the catalog Cast list.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var strTmp = Regex.Match(Regex.Match(resultText, "\\\\dictionaryskillsName\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    var index2 = 0;
                    var index3 = 0;
                    if (strTmp.Length > 2) {
                        index2 = Convert.ToInt32(strTmp[0]);
                        index3 = Convert.ToInt32(strTmp[1]) + 1;
                    }
                    // Entries past the list end or not recorded in findedCasts clear the whole
                    // text.
                    if ((cast.Count > index2) && findedCasts.Contains(cast[index2].guId)) {
                        var player = cast[index2] as Cast;
                        List <SkillInfo>skills = new List<SkillInfo>();
                        // Same collection limit as preview: index3 + 1 skills at most.
                        foreach (var skill in player.availableSkills) {
                            skills.Add(skill);
                            if (skills.Count > index3) {
                                break;
                            }
                        }
                        var tmpStr = "";
                        if (skills.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Same joining and cut as preview.
                            for (var i = 0; i < skills.Count; ++i) {
                                var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                if (checkBefore && skillBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (skillBase != null) {
                                    var itemName = skillBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // No available skills: glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        resultText = Regex.Replace(resultText, "\\\\dictionaryskillsname\\[[0-9]+\\]\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        // Unknown or unrecorded entry: the whole text is cleared.
                        resultText = "";
                    }
                }
            }
            // One-number skill list, live only: the Cast comes from the row index and the tag's
            // number sets the cut. In preview this block is skipped.
            if (Regex.IsMatch(resultText, "\\\\dictionaryskillsname\\[[0-9]+\\]", RegexOptions.IgnoreCase) && !isPreview) {
                var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                // index3 is the tag number plus 1, so [2] also cuts at position 2.
                var index3 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryskillsname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
                index3 = Math.Max(0, index3);
                // Row past the catalog list or an unrecorded Cast clears the whole text.
                if ((cast.Count > index) && findedCasts.Contains(cast[index].guId)) {
                    var player = cast[index] as Cast;
                    List <SkillInfo>skills = new List<SkillInfo>();
                    // Up to index3 + 1 skills are collected.
                    foreach (var skill in player.availableSkills) {
                        skills.Add(skill);
                        if (skills.Count > index3) {
                            break;
                        }
                    }
                    var tmpStr = "";
                    if (skills.Count > 0) {
                        var checkBefore = false;
                        var addCount = 0;
                        // Same comma joining and cut as the two-number tag.
                        for (var i = 0; i < skills.Count; ++i) {
                            var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                            var isLast = i == (index3-1) && addCount == i;
                            if (isLast) {
                                tmpStr += "...";
                                break;
                            }
                            if (checkBefore && skillBase != null) {
                                tmpStr += ",";
                            }
                            checkBefore = false;
                            if (skillBase != null) {
                                var itemName = skillBase.name;
                                tmpStr += itemName;
                                ++addCount;
                                checkBefore = true;
                            }
                        }
                    } else {
                        // No available skills: glossary.nothing.
                        tmpStr += catalog.getGameSettings().glossary.nothing;
                    }
                    // Every one-number tag in the text gets this list.
                    resultText = Regex.Replace(resultText, "\\\\dictionaryskillsname\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                } else {
                    resultText = "";
                }
            }

            // Drop item list of a dictionary entry; first number picks the Cast, second sets the
            // cut as for the skill list.
            if (Regex.IsMatch(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Bracket pair parsed by removing [ and splitting on ].
                    var strTmp = Regex.Match(Regex.Match(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    var index2 = 0;
                    var index3 = 0;
                    if (strTmp.Length > 2) {
                        index2 = Convert.ToInt32(strTmp[0]);
                        // index3 is the second number plus 1.
                        index3 = Convert.ToInt32(strTmp[1]) + 1;
                    }
                    // The entry number is clamped for preview.
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        var player = preview[index2] as Cast;
                        List<DropInfo> drops = new List<DropInfo>();
                        // Only drops whose item guid resolves in the catalog are collected, so
                        // every collected entry has a name and addCount keeps pace with i.
                        // Collection stops at index3 + 1 entries.
                        foreach (var dropItem in player.dropItems) {
                            if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                drops.Add(dropItem);
                                if (drops.Count > index3) {
                                    break;
                                }
                            }
                        }
                        var tmpStr = "";
                        if (drops.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Example with [m][1]: index3 2, drops X, Y, Z; i = 0 adds X and i = 1
                            // hits the cut, giving X....
                            for (var i = 0; i < drops.Count; ++i) {
                                var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                if (checkBefore && itemBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (itemBase != null) {
                                    var itemName = itemBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // No resolvable drops: glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        // Every two-number tag gets this list.
                        resultText = Regex.Replace(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        // No Cast in the catalog: the label DictionaryItemsNameXY is shown.
                        resultText = Regex.Replace(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]\\[[0-9]+\\]", "DictionaryItemsNameXY", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live indexes the catalog Cast list.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var strTmp = Regex.Match(Regex.Match(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    var index2 = 0;
                    var index3 = 0;
                    if (strTmp.Length > 2) {
                        index2 = Convert.ToInt32(strTmp[0]);
                        index3 = Convert.ToInt32(strTmp[1]) + 1;
                    }
                    // Entry must exist and be recorded in findedCasts.
                    if ((cast.Count > index2) && findedCasts.Contains(cast[index2].guId)) {
                        var player = cast[index2] as Cast;
                        List<DropInfo> drops = new List<DropInfo>();
                        // Only resolvable drops are collected, up to index3 + 1.
                        foreach (var dropItem in player.dropItems) {
                            if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                drops.Add(dropItem);
                                if (drops.Count > index3) {
                                    break;
                                }
                            }
                        }
                        var tmpStr = "";
                        if (drops.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Same joining and cut as preview.
                            for (var i = 0; i < drops.Count; ++i) {
                                var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                if (checkBefore && itemBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (itemBase != null) {
                                    var itemName = itemBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // No resolvable drops: glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        resultText = Regex.Replace(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        // Unknown or unrecorded entry: whole text cleared.
                        resultText = "";
                    }
                }
            }
            // One-number drop list for the Cast at the row index; unlike the skill list form it
            // runs in preview too.
            if (Regex.IsMatch(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // index3 is the tag number plus 1.
                    var index3 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
                    index3 = Math.Max(0, index3);
                    // Preview uses the unclamped row; a row past the list end shows the label
                    // DictionaryItemsNameX.
                    if (preview.Count > index) {
                        var player = preview[index] as Cast;
                        List<DropInfo> drops = new List<DropInfo>();
                        // Only resolvable drops are collected, up to index3 + 1.
                        foreach (var dropItem in player.dropItems) {
                            if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                drops.Add(dropItem);
                                if (drops.Count > index3) {
                                    break;
                                }
                            }
                        }
                        var tmpStr = "";
                        if (drops.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Same comma joining and cut as the two-number tag.
                            for (var i = 0; i < drops.Count; ++i) {
                                var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                if (checkBefore && itemBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (itemBase != null) {
                                    var itemName = itemBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // No resolvable drops: glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        resultText = Regex.Replace(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]", "DictionaryItemsNameX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live indexes the catalog Cast list by row.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var index3 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
                    index3 = Math.Max(0, index3);
                    // Row past the list end or an unrecorded Cast clears the whole text.
                    if ((cast.Count > index) && findedCasts.Contains(cast[index].guId)) {
                        var player = cast[index] as Cast;
                        List<DropInfo> drops = new List<DropInfo>();
                        // Same collection rule as preview.
                        foreach (var dropItem in player.dropItems) {
                            if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                drops.Add(dropItem);
                                if (drops.Count > index3) {
                                    break;
                                }
                            }
                        }
                        var tmpStr = "";
                        if (drops.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Same joining and cut.
                            for (var i = 0; i < drops.Count; ++i) {
                                var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                if (checkBefore && itemBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (itemBase != null) {
                                    var itemName = itemBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // No resolvable drops: glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        resultText = Regex.Replace(resultText, "\\\\dictionaryitemsname\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        resultText = "";
                    }
                }
            }

            // Icon of a dictionary entry by number; tested before the bare form.
            if (Regex.IsMatch(resultText, "\\\\dictionaryimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits, clamped for preview.
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        if (!this.SetPartyIconThumbnail(result, preview[index2] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\\\\\dictionaryimageicon\\[[0-9]+\\]", "DictionaryImageIconX", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\\\\\dictionaryimageicon\\[[0-9]+\\]", "DictionaryImageIconX", RegexOptions.IgnoreCase);
                    }
                    // The text is drawn only when no icon was attached.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live indexes the catalog Cast list.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Entry must exist and be recorded.
                    if ((cast.Count > index2) && findedCasts.Contains(cast[index2].guId)) {
                        var player = cast[index2] as Cast;
                        // The catalog Cast itself supplies the icon.
                        if (!this.SetPartyIconThumbnail(result, player)) {
                            resultText = Regex.Replace(resultText, "\\\\\\\\dictionaryimageicon\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\\\\\dictionaryimageicon\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare dictionary icon for the row's entry.
            if (Regex.IsMatch(resultText, "\\\\dictionaryimageicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps the row in place; the block returns.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // A false return swaps the tag for the label DictionaryImageIcon.
                        if (!this.SetPartyIconThumbnail(result, preview[index] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\dictionaryimageicon", "DictionaryImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryimageicon", "DictionaryImageIcon", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live indexes the catalog Cast list by row.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Row must be inside the list and the Cast recorded.
                    if ((cast.Count > index) && findedCasts.Contains(cast[index].guId)) {
                        var player = cast[index] as Cast;
                        // A false return removes the tag.
                        if (!this.SetPartyIconThumbnail(result, player)) {
                            resultText = Regex.Replace(resultText, "\\\\dictionaryimageicon", "", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryimageicon", "", RegexOptions.IgnoreCase);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Portrait of a dictionary entry by number; tested before the bare form.
            if (Regex.IsMatch(resultText, "\\\\dictionaryimage\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits, clamped for preview.
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        // Preview uses the Cast overload.
                        this.SetPartyThumbnail(result, preview[index2] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryimage\\[[0-9]+\\]", "DictionaryImageX", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live indexes the catalog Cast list.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    var index2 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\dictionaryimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Entry must exist and be recorded.
                    if ((cast.Count >index2) && findedCasts.Contains(cast[index2].guId)) {
                        // The catalog Cast is drawn through the Cast overload.
                        this.SetPartyThumbnail(result, cast[index2] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryimage\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare dictionary portrait for the row's entry.
            if (Regex.IsMatch(resultText, "\\\\dictionaryimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps the row in place; the block returns.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count >index) {
                        // Preview draws the clamped entry.
                        this.SetPartyThumbnail(result, preview[index] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryimage", "DictionaryImage", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live indexes the catalog Cast list by row.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Row must be inside the list and recorded.
                    if ((cast.Count >index) && findedCasts.Contains(cast[index].guId)) {
                        this.SetPartyThumbnail(result, cast[index] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\dictionaryimage", "", RegexOptions.IgnoreCase);
                    }
                }
                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Stats of a dictionary entry by number and position. Dictionary stats come from the
            // catalog Cast in both modes with the same derivations: current HP is HP - 1,
            // next-level is EXP / 2 (EXP 75 gives 37 by integer division), and the last three are
            // 100.
            if (Regex.IsMatch(resultText, "\\\\dictionarystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Bracket pair parsed by removing [ and splitting on ]; only the entry number
                    // is kept.
                    var strTmp = Regex.Match(Regex.Match(resultText, "\\\\dictionarystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    var index2 = 0;
                    if (strTmp.Length > 2) {
                        index2 = Convert.ToInt32(strTmp[0]);
                    }
                    // The entry number is clamped for preview.
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        var player = preview[index2] as Cast;

                        var status = new int[] {
                            player.Level,            // Lv
                            player.HP,               // HP
                            player.HP - 1,           // 現在HP
                            player.MP,               // MP
                            player.MP - 1,           // 現在MP
                            player.Power,            // ちから
                            player.Vitality,         // たいりょく
                            player.Magic,            // まりょく
                            player.Speed,            // すばやさ
                            player.EXP,              // EXP
                            player.EXP / 2,        // 次のレベルまで
                            player.Power + 10,         // 攻撃力
                            player.magic + 10,         // 魔法力
                            player.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Any entry number before [i] is replaced, so all two-number tags take the
                        // parsed entry's stats.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\dictionarystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, @"\\dictionarystatus\[[0-9]+\]", "DictionaryStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live indexes the catalog Cast list.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);

                    var strTmp = Regex.Match(Regex.Match(resultText, "\\\\dictionarystatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    var index2 = 0;
                    if (strTmp.Length > 2) {
                        index2 = Convert.ToInt32(strTmp[0]);
                    }
                    // Entry must exist and be recorded in findedCasts.
                    if ((cast.Count >index2) && findedCasts.Contains(cast[index2].guId)) {
                        var player = cast[index2] as Cast;

                        // Live dictionary stats use the catalog Cast's base values with the same
                        // derivations as preview.
                        var status = new int[] {
                            player.Level,            // Lv
                            player.HP,               // HP
                            player.HP - 1,           // 現在HP
                            player.MP,               // MP
                            player.MP - 1,           // 現在MP
                            player.Power,            // ちから
                            player.Vitality,         // たいりょく
                            player.Magic,            // まりょく
                            player.Speed,            // すばやさ
                            player.EXP,              // EXP
                            player.EXP / 2,        // 次のレベルまで
                            player.Power + 10,         // 攻撃力
                            player.magic + 10,         // 魔法力
                            player.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Replaces each of the 17 positions.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\dictionarystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // Unknown or unrecorded entry: whole text cleared.
                        resultText = "";
                    }
                }
            }

            // One-number dictionary stats for the row's entry.
            if (Regex.IsMatch(resultText, "\\\\dictionarystatus\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps index in place, and this block does not return, so later
                    // tests in this call see the clamped row.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // Preview values from the clamped entry.
                        var player = preview[index] as Cast;

                        var status = new int[] {
                            player.Level,            // Lv
                            player.HP,               // HP
                            player.HP - 1,           // 現在HP
                            player.MP,               // MP
                            player.MP - 1,           // 現在MP
                            player.Power,            // ちから
                            player.Vitality,         // たいりょく
                            player.Magic,            // まりょく
                            player.Speed,            // すばやさ
                            player.EXP,              // EXP
                            player.EXP / 2,        // 次のレベルまで
                            player.Power + 10,         // 攻撃力
                            player.magic + 10,         // 魔法力
                            player.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Each position is replaced on its own.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\dictionarystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, @"\\dictionarystatus\[[0-9]+\]", "DictionaryStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live indexes the catalog Cast list by row.
                    var cast = this.catalog.getFilteredItemList(typeof(Cast), true);

                    // Row must be inside the list and recorded.
                    if ((cast.Count > index) && findedCasts.Contains(cast[index].guId)) {
                        var player = cast[index] as Cast;

                        // Same derived values as preview, from the catalog Cast.
                        var status = new int[] {
                            player.Level,            // Lv
                            player.HP,               // HP
                            player.HP - 1,           // 現在HP
                            player.MP,               // MP
                            player.MP - 1,           // 現在MP
                            player.Power,            // ちから
                            player.Vitality,         // たいりょく
                            player.Magic,            // まりょく
                            player.Speed,            // すばやさ
                            player.EXP,              // EXP
                            player.EXP / 2,        // 次のレベルまで
                            player.Power + 10,         // 攻撃力
                            player.magic + 10,         // 魔法力
                            player.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Each of the 17 positions is replaced.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\dictionarystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // Unknown or unrecorded entry: whole text cleared.
                        resultText = "";
                    }
                }
            }

            // Skill list of the Cast carried in gameContent, cut at the tag's number plus 1.
            if (Regex.IsMatch(resultText, "\\\\currentdictionaryskillsname\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // index3 is the tag number plus 1, as for the dictionary skill list.
                    var index3 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentdictionaryskillsname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
                    index3 = Math.Max(0, index3);
                    if (preview.Count > 0) {
                        // Preview uses Cast 0 of the catalog.
                        var player = preview[0] as Cast;
                        List <SkillInfo>skills = new List<SkillInfo>();
                        // Up to index3 + 1 skills are collected.
                        foreach (var skill in player.availableSkills) {
                            skills.Add(skill);
                            if (skills.Count > index3) {
                                break;
                            }
                        }
                        var tmpStr = "";
                        if (skills.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Same comma joining and cut at index3 - 1.
                            for (var i = 0; i < skills.Count; ++i) {
                                var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                if (checkBefore && skillBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (skillBase != null) {
                                    var itemName = skillBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // No available skills: glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        resultText = Regex.Replace(resultText, "\\\\currentdictionaryskillsname\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        // No Cast in the catalog: the label CurDictionarySkillsNameX is shown.
                        resultText = Regex.Replace(resultText, "\\\\currentdictionaryskillsname\\[[0-9]+\\]", "CurDictionarySkillsNameX", RegexOptions.IgnoreCase);
                    }
                } else {
                    var index3 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentdictionaryskillsname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
                    index3 = Math.Max(0, index3);
                    // gameContent.Cast is read without a null-conditional.
                    var cast = gameContent.Cast;
                    if (cast != null) {
                        // An unrecorded Cast shows ???? instead of its skills.
                        if (findedCasts.Contains(cast.guId)) {
                            List <SkillInfo>skills = new List<SkillInfo>();
                            // Same collection limit as preview.
                            foreach (var skill in cast.availableSkills) {
                                skills.Add(skill);
                                if (skills.Count > index3) {
                                    break;
                                }
                            }
                            var tmpStr = "";
                            if (skills.Count > 0) {
                                var checkBefore = false;
                                var addCount = 0;
                                // Same joining and cut as preview.
                                for (var i = 0; i < skills.Count; ++i) {
                                    var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                    var isLast = i == (index3-1) && addCount == i;
                                    if (isLast) {
                                        tmpStr += "...";
                                        break;
                                    }
                                    if (checkBefore && skillBase != null) {
                                        tmpStr += ",";
                                    }
                                    checkBefore = false;
                                    if (skillBase != null) {
                                        var itemName = skillBase.name;
                                        tmpStr += itemName;
                                        ++addCount;
                                        checkBefore = true;
                                    }
                                }
                            } else {
                                // No available skills: glossary.nothing.
                                tmpStr += catalog.getGameSettings().glossary.nothing;
                            }
                            resultText = Regex.Replace(resultText, "\\\\currentdictionaryskillsname\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\currentdictionaryskillsname\\[[0-9]+\\]", "????", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No carried Cast: the whole text is cleared.
                        resultText = "";
                    }
                }
            }

            // Drop list of the carried Cast, cut at the tag's number plus 1.
            if (Regex.IsMatch(resultText, "\\\\currentdictionaryitemsname\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // index3 is the tag number plus 1.
                    var index3 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentdictionaryitemsname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
                    index3 = Math.Max(0, index3);
                    if (preview.Count > 0) {
                        var player = preview[0] as Cast;
                        List<DropInfo> drops = new List<DropInfo>();
                        // Only resolvable drops are collected, up to index3 + 1.
                        foreach (var dropItem in player.dropItems) {
                            if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                drops.Add(dropItem);
                                if (drops.Count > index3) {
                                    break;
                                }
                            }
                        }
                        var tmpStr = "";
                        if (drops.Count > 0) {
                            var checkBefore = false;
                            var addCount = 0;
                            // Same comma joining and cut.
                            for (var i = 0; i < drops.Count; ++i) {
                                var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                var isLast = i == (index3-1) && addCount == i;
                                if (isLast) {
                                    tmpStr += "...";
                                    break;
                                }
                                if (checkBefore && itemBase != null) {
                                    tmpStr += ",";
                                }
                                checkBefore = false;
                                if (itemBase != null) {
                                    var itemName = itemBase.name;
                                    tmpStr += itemName;
                                    ++addCount;
                                    checkBefore = true;
                                }
                            }
                        } else {
                            // No resolvable drops: glossary.nothing.
                            tmpStr += catalog.getGameSettings().glossary.nothing;
                        }
                        resultText = Regex.Replace(resultText, "\\\\currentdictionaryitemsname\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentdictionaryitemsname\\[[0-9]+\\]", "CurDictionaryItemsNameX", RegexOptions.IgnoreCase);
                    }
                } else {
                    var index3 = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\currentdictionaryitemsname\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
                    index3 = Math.Max(0, index3);
                    // Live reads gameContent.Cast.
                    var cast = gameContent.Cast;
                    if (cast != null) {
                        // An unrecorded Cast shows ????.
                        if (findedCasts.Contains(cast.guId)) {
                            List<DropInfo> drops = new List<DropInfo>();
                            // Only resolvable drops are collected.
                            foreach (var dropItem in cast.dropItems) {
                                if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                    drops.Add(dropItem);
                                    if (drops.Count > index3) {
                                        break;
                                    }
                                }
                            }
                            var tmpStr = "";
                            if (drops.Count > 0) {
                                var checkBefore = false;
                                var addCount = 0;
                                // Same joining and cut.
                                for (var i = 0; i < drops.Count; ++i) {
                                    var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                    var isLast = i == (index3-1) && addCount == i;
                                    if (isLast) {
                                        tmpStr += "...";
                                        break;
                                    }
                                    if (checkBefore && itemBase != null) {
                                        tmpStr += ",";
                                    }
                                    checkBefore = false;
                                    if (itemBase != null) {
                                        var itemName = itemBase.name;
                                        tmpStr += itemName;
                                        ++addCount;
                                        checkBefore = true;
                                    }
                                }
                            } else {
                                // No resolvable drops: glossary.nothing.
                                tmpStr += catalog.getGameSettings().glossary.nothing;
                            }
                            resultText = Regex.Replace(resultText, "\\\\currentdictionaryitemsname\\[[0-9]+\\]", tmpStr, RegexOptions.IgnoreCase);
                        } else {
                            resultText = Regex.Replace(resultText, "\\\\currentdictionaryitemsname\\[[0-9]+\\]", "????", RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No carried Cast: whole text cleared.
                        resultText = "";
                    }
                }
            }

            // Icon of the carried Cast; tested before \currentdictionaryimage, whose pattern
            // matches its prefix.
            if (Regex.IsMatch(resultText, "\\\\currentdictionaryimageicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // A false return swaps the tag for the label CurDictionaryImageIcon.
                        if (!this.SetPartyIconThumbnail(result, preview[0] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\currentdictionaryimageicon", "CurDictionaryImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentdictionaryimageicon", "CurDictionaryImageIcon", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live reads gameContent.Cast.
                    var cast = gameContent.Cast;
                    // Cast must exist and be recorded; otherwise the whole text is cleared.
                    if ((cast != null) && findedCasts.Contains(cast.guId)) {
                        // A false return removes the tag.
                        if (!this.SetPartyIconThumbnail(result, cast)) {
                            resultText = Regex.Replace(resultText, "\\\\currentdictionaryimageicon", "", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = "";
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Portrait of the carried Cast.
            if (Regex.IsMatch(resultText, "\\\\currentdictionaryimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview draws Cast 0 through the Cast overload.
                        this.SetPartyThumbnail(result, preview[0] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentdictionaryimage", "CurDictionaryImage", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live reads gameContent.Cast.
                    var cast = gameContent.Cast;
                    // Cast must exist and be recorded; otherwise the whole text is cleared.
                    if ((cast != null) && findedCasts.Contains(cast.guId)) {
                        this.SetPartyThumbnail(result, cast);
                    } else {
                        resultText = "";
                    }
                }
                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Stats of the carried Cast by position, derived from its catalog values in both
            // modes.
            if (Regex.IsMatch(resultText, "\\\\currentdictionarystatus\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview uses Cast 0 of the catalog.
                        var player = preview[0] as Cast;

                        var status = new int[] {
                            player.Level,            // Lv
                            player.HP,               // HP
                            player.HP - 1,          // 現在HP
                            player.MP,               // MP
                            player.MP - 1,           // 現在MP
                            player.Power,            // ちから
                            player.Vitality,         // たいりょく
                            player.Magic,            // まりょく
                            player.Speed,            // すばやさ
                            player.EXP,              // EXP
                            player.EXP / 2,        // 次のレベルまで
                            player.Power + 10,         // 攻撃力
                            player.magic + 10,         // 魔法力
                            player.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        // Each position is replaced on its own.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentdictionarystatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, @"\\currentdictionarystatus\[[0-9]+\]", "CurDictionaryStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads gameContent.Cast.
                    var cast = gameContent.Cast;
                    if (cast != null) {
                        // Live values derived as in preview: Level 5 and EXP 90 show 5 and 45 for
                        // next level.
                        var status = new int[] {
                            cast.Level,            // Lv
                            cast.HP,               // HP
                            cast.HP - 1,           // 現在HP
                            cast.MP,               // MP
                            cast.MP - 1,           // 現在MP
                            cast.Power,            // ちから
                            cast.Vitality,         // たいりょく
                            cast.Magic,            // まりょく
                            cast.Speed,            // すばやさ
                            cast.EXP,              // EXP
                            cast.EXP / 2,        // 次のレベルまで
                            cast.Power + 10,         // 攻撃力
                            cast.magic + 10,         // 魔法力
                            cast.Vitality+10,      // 防御力
                            100,                            // 命中力
                            100,                            // 回避力
                            100                             // 会心力
                        };
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentdictionarystatus\[" + i.ToString() + @"\]";
                            // findedCasts is checked on each pass and gives the same answer each
                            // time, so either all 17 positions show values or all show ????.
                            if (findedCasts.Contains(cast.guId)) {
                                resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                            } else {
                                resultText = Regex.Replace(resultText, strToReplace, "????", RegexOptions.IgnoreCase);
                            }
                        }
                    } else {
                        // No carried Cast: whole text cleared.
                        resultText = "";
                    }
                }
            }

            // Name of a reserve member by number; Reserves is the party's reserve list, separate
            // from Players.
            if (Regex.IsMatch(resultText, "\\\\reservename\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits, clamped for preview.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reservename\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        // Preview uses the clamped catalog Cast's Name.
                        var NPC_name = preview[memberIndex].Name;
                        resultText = Regex.Replace(resultText, "\\\\reservename\\[[0-9]+\\]", NPC_name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reservename\\[[0-9]+\\]", "ReserveNameX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the reserve list.
                    var reserves = gameMain.data.party.Reserves;

                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reservename\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // A number past the reserve list removes the tag.
                    if (reserves.Count > memberIndex) {
                        // The display name comes from the party by the reserve's rom guId.
                        var NPC_name = gameMain.data.party.getHeroName(reserves[memberIndex].rom.guId);
                        resultText = Regex.Replace(resultText, "\\\\reservename\\[[0-9]+\\]", NPC_name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reservename\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Icon of a reserve member by number; tested before the bare form.
            if (Regex.IsMatch(resultText, "\\\\reserveimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits, clamped for preview.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reserveimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        // A false return from SetReserveIconThumbnail swaps the tag for the label.
                        if (!this.SetReserveIconThumbnail(result, preview[memberIndex] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\\\\\reserveimageicon\\[[0-9]+\\]", "ReserveImageIconX", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\\\\\reserveimageicon\\[[0-9]+\\]", "ReserveImageIconX", RegexOptions.IgnoreCase);
                    }
                    // The text is drawn only when no icon was attached.
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live reads the reserve list.
                    var reserves = gameMain.data.party.Reserves;

                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reserveimageicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // A number past the list end attaches nothing.
                    if (reserves.Count > memberIndex) {
                        var member = reserves[memberIndex];
                        // The icon is drawn from the reserve's rom.
                        this.SetReserveIconThumbnail(result, member.rom);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare reserve icon for the row.
            if (Regex.IsMatch(resultText, "\\\\reserveimageicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps the row in place; the block returns.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // A false return swaps the tag for the label ReserveImageIcon.
                        if (!this.SetReserveIconThumbnail(result, preview[index] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\reserveimageicon", "ReserveImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reserveimageicon", "ReserveImageIcon", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live: the row indexes the reserve list.
                    var reserves = gameMain.data.party.Reserves;

                    // Rows past the end attach nothing.
                    if (reserves.Count > index) {
                        var member = reserves[index];
                        this.SetReserveIconThumbnail(result, member.rom);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Portrait of a reserve member by number; tested before the bare form.
            if (Regex.IsMatch(resultText, "\\\\reserveimage\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // The first tag's digits, clamped for preview.
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reserveimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    memberIndex = Math.Min(memberIndex, preview.Count-1);
                    memberIndex = Math.Max(0, memberIndex);
                    if (preview.Count > memberIndex) {
                        // Preview uses the Cast overload of SetReserveThumbnail.
                        this.SetReserveThumbnail(result, preview[memberIndex] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reserveimage\\[[0-9]+\\]", "ReserveImageX", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live reads the reserve list.
                    var reserves = gameMain.data.party.Reserves;

                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reserveimage\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // Only positions inside the list are drawn.
                    if (reserves.Count > memberIndex) {
                        // The int overload receives the reserve's position.
                        this.SetReserveThumbnail(result, memberIndex);
                    }
                }

                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare reserve portrait for the row.
            if (Regex.IsMatch(resultText, "\\\\reserveimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps the row in place; the block returns.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        this.SetReserveThumbnail(result, preview[index] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reserveimage", "ReserveImage", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live: the row indexes the reserve list.
                    var reserves = gameMain.data.party.Reserves;

                    if (reserves.Count > index) {
                        // The row position goes to the int overload.
                        this.SetReserveThumbnail(result, index);
                    }
                }

                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Stats of a reserve member by number and position; tested before the one-number form.
            if (Regex.IsMatch(resultText, "\\\\reservestatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Bracket pair parsed by removing [ and splitting on ]; only the member number
                    // is kept.
                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\reservestatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    var index2 = 0;
                    if (tmpStr.Length > 2) {
                        index2 = Convert.ToInt32(tmpStr[0]);
                    }
                    // Clamped into the catalog list for preview.
                    index2 = Math.Min(index2, preview.Count-1);
                    index2 = Math.Max(0, index2);
                    if (preview.Count > index2) {
                        var player = preview[index2] as Cast;

                        // Preview values derived from the chosen Cast.
                        var status = new int[] {
                            player.Level,           // Lv
                            player.HP,              // HP
                            player.HP-1,            // 現在HP
                            player.MP,              // MP
                            player.MP-1,            // 現在MP
                            player.Power,           // ちから
                            player.Vitality,        // たいりょく
                            player.Magic,           // まりょく
                            player.Speed,           // すばやさ
                            player.EXP,             // EXP
                            player.EXP / 2,        // 次のレベルまで
                            player.Power + 10,      // 攻撃力
                            player.magic + 10,      // 魔法力
                            player.Vitality + 10,   // 防御力
                            100,                    // 命中力
                            100,                    // 回避力
                            100                     // 会心力
                        };
                        // Any member number before [i] is replaced, so all two-number tags take
                        // these stats.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\reservestatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, @"\\reservestatus\[[0-9]+\]", "ReserveStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the reserve list.
                    var reserves = gameMain.data.party.Reserves;

                    var tmpStr = Regex.Match(Regex.Match(resultText, "\\\\reservestatus\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "\\[[0-9]+\\]\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                    // -1 marks no parsed number.
                    var index2 = -1;
                    if (tmpStr.Length > 2) {
                        index2 = Convert.ToInt32(tmpStr[0]);
                    }
                    // Both a parsed number and a reserve at that position are needed; otherwise
                    // the two-number tags are removed.
                    if (index2 > -1 && reserves.Count > index2) {
                        var reserve = reserves[index2];

                        // Live values for the reserve, derived as for active members.
                        var status = new int[] {
                            reserve.level,                                                              // Lv
                            (int)reserve.maxHitpoint,                                                   // HP
                            (int)reserve.hitpoint,                                                      // 現在HP
                            (int)reserve.maxMagicpoint,                                                 // MP
                            (int)reserve.magicpoint,                                                    // 現在MP
                            (int)reserve.power,                                                         // ちから
                            (int)reserve.vitality,                                                      // たいりょく
                            (int)reserve.magic,                                                         // まりょく
                            (int)reserve.speed,                                                         // すばやさ
                            (int)reserve.exp,                                                           // EXP
                            Party.GetExp(reserve.rom.levelGrowthRate, reserve.level - 1) - (int)reserve.exp,      // 次のレベルまで
                            (int)(reserve.power) + reserve.attackBase,                                  // 攻撃力
                            (int)reserve.elementAttack,                                                 // 魔法攻撃力
                            (int)(reserve.vitality) + reserve.defenseBase,                              // 防御力
                            (int)Math.Min(100, reserve.dexterityBase),                                  // 命中力
                            (int)Math.Min(100, reserve.evasionBase),                                    // 回避力
                            (int)Math.Min(100, reserve.critical)                                        // 会心力
                        };
                        // Each position is replaced in turn.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\reservestatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // Missing reserve: the tags are removed and the rest of the text is kept.
                        resultText = Regex.Replace(resultText, @"\\reservestatus\[[0-9]+\]\[[0-9]+\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // One-number reserve stats for the row.
            if (Regex.IsMatch(resultText, "\\\\reservestatus\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps index in place, and this block does not return, so later
                    // tests see the clamped row.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        var player = preview[index] as Cast;

                        // Preview values from the clamped Cast.
                        var status = new int[] {
                            player.Level,           // Lv
                            player.HP,              // HP
                            player.HP - 1,          // 現在HP
                            player.MP,              // MP
                            player.MP - 1,          // 現在MP
                            player.Power,           // ちから
                            player.Vitality,        // たいりょく
                            player.Magic,           // まりょく
                            player.Speed,           // すばやさ
                            player.EXP,             // EXP
                            player.EXP / 2,        // 次のレベルまで
                            player.Power + 10,      // 攻撃力
                            player.magic + 10,      // 魔法力
                            player.Vitality + 10,   // 防御力
                            100,                    // 命中力
                            100,                    // 回避力
                            100                     // 会心力
                        };
                        // Each position is replaced on its own.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\reservestatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, @"\\reservestatus\[[0-9]+\]", "ReserveStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live: the row indexes the reserve list without clamping.
                    var reserves = gameMain.data.party.Reserves;

                    // Rows past the end remove the tags.
                    if (reserves.Count > index) {
                        var reserve = reserves[index];

                        // Live values for the row's reserve.
                        var status = new int[] {
                            reserve.level,                                                              // Lv
                            (int)reserve.maxHitpoint,                                                   // HP
                            (int)reserve.hitpoint,                                                      // 現在HP
                            (int)reserve.maxMagicpoint,                                                 // MP
                            (int)reserve.magicpoint,                                                    // 現在MP
                            (int)reserve.power,                                                         // ちから
                            (int)reserve.vitality,                                                      // たいりょく
                            (int)reserve.magic,                                                         // まりょく
                            (int)reserve.speed,                                                         // すばやさ
                            (int)reserve.exp,                                                           // EXP
                            Party.GetExp(reserve.rom.levelGrowthRate, reserve.level - 1) - (int)reserve.exp,      // 次のレベルまで
                            (int)(reserve.power) + reserve.attackBase,                                  // 攻撃力
                            (int)reserve.elementAttack,                                                 // 魔法攻撃力
                            (int)(reserve.vitality) + reserve.defenseBase,                              // 防御力
                            (int)Math.Min(100, reserve.dexterityBase),                                  // 命中力
                            (int)Math.Min(100, reserve.evasionBase),                                    // 回避力
                            (int)Math.Min(100, reserve.critical)                                        // 会心力
                        };
                        // Each of the 17 positions is replaced.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\reservestatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // Row outside the list: the one-number tags are removed.
                        resultText = Regex.Replace(resultText, @"\\reservestatus\[[0-9]+\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }


            // Condition icon of a reserve by number; tested before the bare form.
            if (Regex.IsMatch(resultText, "\\\\reserveconditionicon\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview draws the first catalog Condition and returns.
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reserveconditionicon\\[[0-9]+\\]", "ReserveConIconX", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    // Live reads the reserve list.
                    var reserves = gameMain.data.party.Reserves;
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reserveconditionicon\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    // A number past the list end attaches nothing.
                    if (reserves.Count > memberIndex) {
                        var reserve = reserves[memberIndex];
                        // Only reserves with active conditions get an icon.
                        if (reserve.conditionInfoDic.Count > 0) {
                            // First catalog Condition the reserve holds supplies the icon.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (reserve.conditionInfoDic.ContainsKey(condition.guId)) {
                                    this.SetConditionIconThumbnail(result, condition);
                                    break;
                                }
                            }
                        }
                    }
                }
                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Bare reserve condition icon for the row.
            if (Regex.IsMatch(resultText, "\\\\reserveconditionicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reserveconditionicon", "ReserveConIcon", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    var reserves = gameMain.data.party.Reserves;
                    // The row is clamped into the reserve list in place: row 5 with two reserves
                    // becomes 1, so rows past the end show the last reserve's icon.
                    index = Math.Min(index, reserves.Count-1);
                    index = Math.Max(0, index);
                    if (reserves.Count > index) {
                        var reserve = reserves[index];
                        // Only reserves with active conditions get an icon.
                        if (reserve.conditionInfoDic.Count > 0) {
                            // Catalog order picks the first held condition.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (reserve.conditionInfoDic.ContainsKey(condition.guId)) {
                                    this.SetConditionIconThumbnail(result, condition);
                                    break;
                                }
                            }
                        }
                    }
                }
                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Condition name of a reserve by number; a text tag that falls through.
            if (Regex.IsMatch(resultText, "\\\\reservecondition\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview always uses the first catalog Condition's name.
                        var condition = preview[0] as Condition;
                        resultText = Regex.Replace(resultText, "\\\\reservecondition\\[[0-9]+\\]", condition.name, RegexOptions.IgnoreCase);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\reservecondition\\[[0-9]+\\]", "ReserveConX", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads the reserve list.
                    var reserves = gameMain.data.party.Reserves;
                    var memberIndex = Convert.ToInt32(Regex.Match(Regex.Match(resultText, "\\\\reservecondition\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                    if (reserves.Count > memberIndex) {
                        var reserve = reserves[memberIndex];
                        // No active conditions show glossary.normal.
                        if (reserve.conditionInfoDic.Count == 0) {
                            resultText = Regex.Replace(resultText, "\\\\reservecondition\\[[0-9]+\\]", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
                        } else {
                            // Otherwise the first catalog Condition held names it; no match leaves
                            // the tag in place.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (reserve.conditionInfoDic.ContainsKey(condition.guId)) {
                                    resultText = Regex.Replace(resultText, "\\\\reservecondition\\[[0-9]+\\]", condition.name, RegexOptions.IgnoreCase);
                                    break;
                                }
                            }
                        }
                    } else {
                        // A number past the list end removes the tags.
                        resultText = Regex.Replace(resultText, "\\\\reservecondition\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Icon of the reserve carried in gameContent; tested before \currentreserveimage.
            if (Regex.IsMatch(resultText, "\\\\currentreserveimageicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    // Preview clamps the row in place; the block returns.
                    index = Math.Min(index, preview.Count-1);
                    index = Math.Max(0, index);
                    if (preview.Count > index) {
                        // A false return swaps the tag for the label ReserveImageIcon.
                        if (!this.SetReserveIconThumbnail(result, preview[index] as Cast)) {
                            resultText = Regex.Replace(resultText, "\\\\currentreserveimageicon", "ReserveImageIcon", RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentreserveimageicon", "ReserveImageIcon", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live uses gameContent.Reserve; no reserve attaches nothing.
                    var reserve = gameContent?.Reserve;
                    if (reserve != null) {
                        this.SetReserveIconThumbnail(result, reserve.rom);
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Portrait of the carried reserve.
            if (Regex.IsMatch(resultText, "\\\\currentreserveimage", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview draws Cast 0 through the Cast overload.
                        this.SetReserveThumbnail(result, preview[0] as Cast);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentreserveimage", "CurrentReserveImage", RegexOptions.IgnoreCase);
                    }
                    if (!result.IsContentIncluded()) {
                        result.DrawText = resultText;
                    }
                    return result;
                } else {
                    // Live locates gameContent.Reserve in the reserve list by reference.
                    var reserve = gameContent?.Reserve;

                    // -1 stays when the reserve is not found, and that -1 is what
                    // SetReserveThumbnail receives whenever the reserve itself is non-null.
                    var reserveIndex = -1;
                    for(var i=0; i<gameMain.data.party.Reserves.Count; i++) {
                        if (reserve == gameMain.data.party.Reserves[i]) {
                            reserveIndex = i;
                            break;
                        }
                    }
                    // Only a non-null reserve is drawn.
                    if (reserve != null) {
                        this.SetReserveThumbnail(result, reserveIndex);
                    }
                }

                // No portrait: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }
            // Stats of the carried reserve by position; a text tag that falls through.
            if (Regex.IsMatch(resultText, "\\\\currentreservestatus\\[[0-9]+\\]", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                    if (preview.Count > 0) {
                        // Preview uses Cast 0 of the catalog.
                        var player = preview[0] as Cast;

                        var status = new int[] {
                            player.Level,                                                                       // Lv
                            player.HP,                                                                          // HP
                            player.HP - 1,                                                                      // 現在HP
                            player.MP,                                                                          // MP
                            player.MP - 1,                                                                      // 現在MP
                            player.Power,                                                                       // ちから
                            player.Vitality,                                                                    // たいりょく
                            player.Magic,                                                                       // まりょく
                            player.Speed,                                                                       // すばやさ
                            player.EXP,                                                                         // EXP
                            player.EXP / 2,         // 次のレベルまで
                            player.Power + 10,         // 攻撃力
                            player.magic + 10,         // 魔法力
                            player.Vitality + 10,      // 防御力
                            100,                                                                                // 命中力
                            100,                                                                                // 回避力
                            100                                                                                 // 会心力
                        };
                        // Each position is replaced on its own.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentreservestatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentreservestatus\\[[0-9]+\\]", "ReserveStatus", RegexOptions.IgnoreCase);
                    }
                } else {
                    // Live reads gameContent.Reserve.
                    var reserve = gameContent?.Reserve;
                    if (reserve != null) {
                        // Live values for the reserve, derived as for active members.
                        var status = new int[] {
                            reserve.level,                                                                  // Lv
                            (int)reserve.maxHitpoint,                                                       // HP
                            (int)reserve.hitpoint,                                                          // 現在HP
                            (int)reserve.maxMagicpoint,                                                     // MP
                            (int)reserve.magicpoint,                                                        // 現在MP
                            (int)reserve.power,                                                             // ちから
                            (int)reserve.vitality,                                                          // たいりょく
                            (int)reserve.magic,                                                             // まりょく
                            (int)reserve.speed,                                                             // すばやさ
                            (int)reserve.exp,                                                               // EXP
                            Party.GetExp(reserve.rom.levelGrowthRate, reserve.level - 1) - (int)reserve.exp,          // 次のレベルまで
                            (int)(reserve.power) + reserve.attackBase,                                      // 攻撃力
                            (int)reserve.elementAttack,                                                     // 魔法攻撃力
                            (int)reserve.vitality + reserve.defenseBase,                                    // 防御力
                            (int)Math.Min(100, reserve.dexterityBase),                                      // 命中力
                            (int)Math.Min(100, reserve.evasionBase),                                        // 回避力
                            (int)Math.Min(100, reserve.critical)                                            // 会心力
                        };
                        // Each of the 17 positions is replaced.
                        for (var i=0; i<status.Length; i++) {
                            var strToReplace = @"\\currentreservestatus\[" + i.ToString() + @"\]";
                            resultText = Regex.Replace(resultText, strToReplace, status[i].ToString(), RegexOptions.IgnoreCase);
                        }
                    } else {
                        // No reserve: all \currentreservestatus tags are removed.
                        resultText = Regex.Replace(resultText, "\\\\currentreservestatus\\[[0-9]+\\]", "", RegexOptions.IgnoreCase);
                    }
                }
            }

            // Condition icon of the carried reserve.
            if (Regex.IsMatch(resultText, "\\\\currentreserveconditionicon", RegexOptions.IgnoreCase)) {
                if (isPreview) {
                    var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                    if (preview.Count > 0) {
                        // Preview draws the first catalog Condition and returns.
                        this.SetConditionIconThumbnail(result, preview[0] as Condition);
                    } else {
                        resultText = Regex.Replace(resultText, "\\\\currentreserveconditionicon", "CurrentReserveConIcon", RegexOptions.IgnoreCase);
                    }
                    return result;
                } else {
                    // Live: the reserve must exist and hold a condition.
                    var reserve = gameContent?.Reserve;
                    if (reserve != null) {
                        if (reserve.conditionInfoDic.Count > 0) {
                            // First catalog Condition held supplies the icon.
                            foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                if (reserve.conditionInfoDic.ContainsKey(condition.guId)) {
                                    this.SetConditionIconThumbnail(result, condition);
                                    break;
                                }
                            }
                        }
                    }
                }

                // No icon: empty DrawText, then return.
                if (!result.IsContentIncluded()) {
                    result.DrawText = "";
                }
                return result;
            }

            // Replaces every remaining plain tag in one pass with a MatchEvaluator. The
            // alternation takes the first listed name that matches after a backslash; an indexed
            // text tag still left in the text has its name part matched here and its [n] kept.
            resultText = Regex.Replace(resultText, @"\\(title|subtitle|map|time|money|savemap|savedate|savetime|savepartyname|savepartycondition|currentsavemap|currentsavedate|currentsavetime|currentsavepartyname|currentsavepartycondition|partyname|partycondition|currentpartyname|currentpartycondition|itemname|itemdes|itemnum|currentitemname|currentitemdes|currentitemnum|skillname|skilldes|skillconsumptionhp|skillconsumptionmp|currentskillname|currentskilldes|currentskillconsumptionhp|currentskillconsumptionmp|equipname|dictionaryname|dictionarydes|dictionaryskillsname|dictionaryitemsname|currentdictionaryname|currentdictionarydes|currentdictionaryskillsname|currentdictionaryitemsname|reservename|reservecondition|currentreservename|currentreservecondition)", delegate (Match match) {
                // null means leave the match as written.
                string ret = null;

                if (match.Groups.Count > 1) {
                    // Starting at empty means a known tag with no value to show is removed rather
                    // than left in the text.
                    ret = "";
                    string tmpStr = match.Groups[1].Value;
                    // The switch compares the captured text exactly while the pattern ignores
                    // case, so \Title matches but reaches default and is kept as typed.
                    switch (tmpStr) {
                    case "title":
                        ret = catalog.getGameSettings().name;
                        break;
                    case "subtitle":
                        ret = catalog.getGameSettings().meta.subTitle;
                        break;
                    case "map":
                        // Preview always shows Map Name; live falls back to it when the scene, map
                        // or name is null.
                        ret = (this.isPreview ? "Map Name" : gameMain?.mapScene?.map?.name) ?? "Map Name";
                        break;
                    case "time":
                        // With gameMain null the result is null and the tag stays in the text.
                        ret = gameMain?.data.system.GetPlayTime();
                        break;
                    case "money":
                        // Money is written with its default ToString form.
                        ret = gameMain?.data.party.GetMoney().ToString();
                        break;

                    case "savemap":
                        if (isPreview) {
                            ret = "Save Map Name";
                        } else {
                            // An empty slot shows the glossary save label with a one-based number:
                            // row 0 gives the label followed by 1. An occupied slot shows the
                            // saved start map's name instead, or Map Name when that map is not in
                            // the catalog.
                            ret = catalog.getGameSettings().glossary.saveData + (index + 1);
                            if (!string.IsNullOrEmpty(Util.getSaveDate(index, false))) {
                                var saveData = GameDataManager.Load(catalog, index);
                                var mapData2 = catalog.getItemFromGuid(saveData.start.map) as Map;
                                ret = (mapData2 != null ? mapData2.name : "Map Name");
                            }
                        }
                        break;
                    case "savedate":
                        ret = this.isPreview ? "XX/YY/ZZ" : "";
                        if (!isPreview) {
                            // The save date string is split at spaces; its first part is the date
                            // and its second, in the next case, the time. A string with no space
                            // gives itself as the date and leaves the time empty.
                            var dateAll = Util.getSaveDate(index, false);
                            if (!string.IsNullOrEmpty(dateAll)) {
                                var splitSaveDate = dateAll.Split(new char[] {' '});
                                if (splitSaveDate.Length > 0) {
                                    ret = splitSaveDate[0];
                                }
                            }
                        }
                        break;
                    case "savetime":
                        ret = this.isPreview ? "HH:MM:SS" : "";
                        if (!isPreview) {
                            var dateAll2 = Util.getSaveDate(index, false);
                            if (!string.IsNullOrEmpty(dateAll2)) {
                                var splitSaveDate = dateAll2.Split(new char[] {' '});
                                if (splitSaveDate.Length > 1) {
                                    ret = splitSaveDate[1];
                                }
                            }
                        }
                        break;
                    case "savepartyname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            ret = (preview.Count > 0) ? preview[0].Name : "SavePartyName";
                        } else {
                            // An empty slot gives an empty name; an occupied one is loaded again
                            // for this tag.
                            if (string.IsNullOrEmpty(Util.getSaveDate(index, false))) {
                                ret = "";
                            } else {
                                var saveData = GameDataManager.Load(this.catalog, index);

                                var member_S = saveData.party.GetMember(0);
                                // Member 0's display name from the saved party by rom guId.
                                ret = saveData.party.getHeroName(member_S.rom.guId);
                            }
                        }
                        break;
                    case "savepartycondition":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                            ret = (preview.Count > 0) ? preview[0].name : "PartyCon";
                        } else {
                            if (string.IsNullOrEmpty(Util.getSaveDate(index, false))) {
                                ret = "";
                            } else {
                                var saveData = GameDataManager.Load(this.catalog, index);
                                var member = saveData.party.GetMember(0);
                                // No active conditions show glossary.normal; otherwise the first
                                // catalog Condition held.
                                if (member.conditionInfoDic.Count == 0) {
                                    ret = catalog.getGameSettings().glossary.normal;
                                } else {
                                    foreach (Condition condition in this.catalog.getFilteredItemList(typeof(Condition), true)) {
                                        if (member.conditionInfoDic.ContainsKey(condition.guId)) {
                                            ret = condition.name;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case "currentsavemap":
                        ret = isPreview ? "Save Map Name" : "";
                        if (!isPreview) {
                            // Without a carried save this shows the numbered save label, like
                            // \savemap on an empty slot.
                            if (gameContent.SaveData == null) {
                                ret = catalog.getGameSettings().glossary.saveData + (index + 1);
                            } else {
                                var mapData2 = catalog.getItemFromGuid(gameContent.SaveData.SaveData.start.map) as Map;
                                // A start map not found in the catalog shows Map Name.
                                ret = (mapData2 != null) ? mapData2.name : "Map Name";
                            }
                        }
                        break;
                    case "currentsavedate":
                        ret = isPreview ? "XX/YY/ZZ" : "";
                        if (!isPreview && gameContent.SaveData != null) {
                            // The carried slot's Date is split at spaces like the slot date above.
                            var splitSaveDate = gameContent.SaveData.Date.Split(new char[] {' '});
                            if (splitSaveDate.Length > 0) {
                                ret = splitSaveDate[0];
                            }
                        }
                        break;
                    case "currentsavetime":
                        ret = isPreview ? "HH:MM:SS" : "";
                        if (!isPreview && gameContent.SaveData != null) {
                            // The second part after the space is the time; no space leaves it
                            // empty.
                            var splitSaveDate = gameContent.SaveData.Date.Split(new char[] {' '});
                            if (splitSaveDate.Length > 1) {
                                ret = splitSaveDate[1];
                            }
                        }
                        break;
                    case "currentsavepartyname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            ret = (preview.Count > 0) ? preview[0].Name : "CurrentSavePartyName";
                        } else {
                            if (gameContent.SaveData != null) {
                                var saveData = gameContent.SaveData.SaveData;

                                var member = saveData.party.GetMember(0);
                                // Member 0 of the carried save, named through the saved party.
                                ret = saveData.party.getHeroName(member.rom.guId);
                            }
                        }
                        break;
                    case "currentsavepartycondition":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                            ret = (preview.Count > 0) ? preview[0].name : "CurrentPartyCon";
                        } else {
                            if (gameContent.SaveData != null) {
                                var saveData = gameContent.SaveData.SaveData;

                                var member = saveData.party.GetMember(0);
                                // A null member leaves the result empty.
                                if (member != null) {
                                    if (member.conditionInfoDic.Count == 0) {
                                        ret = catalog.getGameSettings().glossary.normal;
                                    } else {
                                        foreach (Condition condition in this.catalog.getFilteredItemList(typeof(Condition), true)) {
                                            if (member.conditionInfoDic.ContainsKey(condition.guId)) {
                                                ret = condition.name;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case "partyname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Preview clamps the row into the catalog list before indexing it.
                            var memberIndex = Math.Min(index, preview.Count-1);
                            memberIndex = Math.Max(0, memberIndex);
                            ret = (preview.Count > 0) ? preview[memberIndex].name : "PartyName";
                        } else {
                            var players = gameMain.data.party.Players;
                            // Live: a row past the active party leaves the result empty, removing
                            // the tag.
                            if (players.Count > index) {
                                ret = gameMain.data.party.getHeroName(players[index].rom.guId);
                            }
                        }
                        break;
                    case "partycondition":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                            ret = (preview.Count > 0) ? preview[0].name : "PartyCon";
                        } else {
                            var players = gameMain.data.party.Players;
                            if (players.Count > index) {
                                var player = players[index];
                                // No active conditions show glossary.normal; otherwise the first
                                // catalog Condition the member holds.
                                if (player.conditionInfoDic.Count == 0) {
                                    ret = catalog.getGameSettings().glossary.normal;
                                } else {
                                    foreach (Condition condition in this.catalog.getFilteredItemList(typeof(Condition), true)) {
                                        if (player.conditionInfoDic.ContainsKey(condition.guId)) {
                                            ret = condition.name;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case "currentpartyname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            ret = (preview.Count > 0) ? preview[0].name : "CurrentPartyName";
                        } else {
                            // Live uses gameContent.Hero's display name; no hero removes the tag.
                            var player = gameContent?.Hero;
                            if (player != null) {
                                ret = gameMain.data.party.getHeroName(player.rom.guId);
                            }
                        }
                        break;
                    case "currentpartycondition":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                            ret = (preview.Count > 0) ? preview[0].name : "CurrentPartyCon";
                        } else {
                            var player = gameContent?.Hero;
                            if (player != null) {
                                // No active conditions show glossary.normal.
                                if (player.conditionInfoDic.Count == 0) {
                                    ret = catalog.getGameSettings().glossary.normal;
                                } else {
                                    foreach (Condition condition in this.catalog.getFilteredItemList(typeof(Condition), true)) {
                                        if (player.conditionInfoDic.ContainsKey(condition.guId)) {
                                            ret = condition.name;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case "itemname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(NItem), true);
                            // Preview clamps the row into the catalog NItem list.
                            var previewIndex = Math.Min(index, preview.Count-1);
                            previewIndex = Math.Max(0, previewIndex);
                            ret = (preview.Count > previewIndex) ? preview[previewIndex].name : "ItemName";
                        } else {
                            // items was built at the top, so in an equipment window row 0 is the
                            // blank stack and shows removeItem.
                            if (items.Count > index) {
                                // A null item on the row shows emptyItemText.
                                ret = (items[index].item != null) ? items[index].item.name : emptyItemText;
                            } else {
                                result.DrawText = resultText;
                            }
                        }
                        break;
                    case "itemdes":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(NItem), true);
                            var previewIndex = Math.Min(index, preview.Count-1);
                            previewIndex = Math.Max(0, previewIndex);
                            ret = (preview.Count > previewIndex) ? (preview[previewIndex] as NItem).description : "ItemDes";
                        } else {
                            if (items.Count > index) {
                                if (items[index].item != null) {
                                    ret = items[index].item.description;
                                }
                            } else {
                                result.DrawText = resultText;
                            }
                        }
                        break;
                    case "itemnum":
                        if (isPreview) {
                            // Preview shows the row position itself as the count.
                            ret = (ContentIndex).ToString();
                        } else {
                            if (items.Count > index) {
                                if (items[index].item != null) {
                                    // The stack's count is shown only when the stack holds an
                                    // item.
                                    ret = items[index].num.ToString();
                                }
                            } else {
                                result.DrawText = resultText;
                            }
                        }
                        break;

                    case "currentitemname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(NItem), true);
                            ret = (preview.Count > 0) ? preview[0].name : "CurItemName";
                        } else {
                            // Live uses the carried stack; no stack or no item removes the tag.
                            if (selectingItem != null && selectingItem.item != null) {
                                ret = selectingItem.item.name;
                            }
                        }
                        break;
                    case "currentitemdes":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(NItem), true);
                            ret = (preview.Count > 0) ? (preview[0] as NItem).description : "CurItemDes";
                        } else {
                            if (selectingItem != null && selectingItem.item != null) {
                                ret = selectingItem.item.description;
                            }
                        }
                        break;
                    case "currentitemnum":
                        if (isPreview) {
                            ret = (ContentIndex).ToString();
                        } else {
                            if (selectingItem != null && selectingItem.item != null) {
                                ret = selectingItem.num.ToString();
                            }
                        }
                        break;

                    case "skillname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                // Preview clamps the row into the catalog skill list.
                                var previewIndex = Math.Min(index, preview.Count-1);
                                previewIndex = Math.Max(0, previewIndex);
                                ret = preview[previewIndex].name;
                            } else {
                                ret = "SkillName";
                            }
                        } else {
                            var player = gameContent?.Hero;
                            if (player != null) {
                                var skills = player.skills;
                                // A hero with no skills shows glossary.noSkill on row 0 only;
                                // other rows stay empty.
                                if (skills.Count == 0 && index == 0) {
                                    ret = gameMain.catalog.getGameSettings().glossary.noSkill;
                                }
                                // A row inside the skills list overrides the no-skill text.
                                if (skills.Count > index) {
                                    ret = skills[index].name;
                                }
                            }
                        }
                        break;
                    case "skilldes":
                        if (isPreview) {
                            ret = "SkillDes";
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                // Preview clamps the row before reading the description.
                                var previewIndex = Math.Min(index, preview.Count-1);
                                previewIndex = Math.Max(0, previewIndex);
                                ret = ((NSkill)preview[previewIndex]).description;
                            }
                        } else {
                            var player = gameContent?.Hero;
                            if (player != null) {
                                var skills = player.skills;
                                // Rows past the hero's skills remove the tag.
                                if (skills.Count > index) {
                                    ret = skills[index].description;
                                }
                            }
                        }
                        break;
                    case "skillconsumptionhp":
                        if (isPreview) {
                            ret = "SkillConSumptionHP";
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                var previewIndex = Math.Min(index, preview.Count-1);
                                previewIndex = Math.Max(0, previewIndex);
                                (ret) = ((NSkill)preview[previewIndex]).ConsumptionHitpoint.ToString();
                            }
                        } else {
                            var player = gameContent?.Hero;
                            if (player != null) {
                                var skills = player.skills;
                                // HP cost shown for rows inside the hero's skills list only.
                                if (skills.Count > index) {
                                    (ret) = skills[index].ConsumptionHitpoint.ToString();
                                }
                            }
                        }
                        break;
                    case "skillconsumptionmp":
                        if (isPreview) {
                            ret = "SkillConSumptionMP";
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                var previewIndex = Math.Min(index, preview.Count-1);
                                previewIndex = Math.Max(0, previewIndex);
                                ret = ((NSkill)preview[previewIndex]).ConsumptionMagicpoint.ToString();
                            }
                        } else {
                            var player = gameContent?.Hero;
                            if (player != null) {
                                var skills = player.skills;
                                // MP cost shown for rows inside the hero's skills list only.
                                if (skills.Count > index) {
                                    ret = skills[index].ConsumptionMagicpoint.ToString();
                                }
                            }
                        }
                        break;
                    case "currentskillname":
                        if (isPreview) {
                            ret = "CurrentSkillName";
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                ret = ((NSkill)preview[0]).name;
                            }
                        } else {
                            var skill = gameContent?.Skill;
                            // Live uses gameContent.Skill; no skill removes the tag.
                            if (skill != null) {
                                ret = skill.name;
                            }
                        }
                        break;
                    case "currentskilldes":
                        if (isPreview) {
                            ret = "CurrentSkillDes";
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                ret = ((NSkill)preview[0]).description;
                            }
                        } else {
                            var skill = gameContent?.Skill;
                            // Description of the carried skill.
                            if (skill != null) {
                                ret = skill.description;
                            }
                        }
                        break;
                    case "currentskillconsumptionhp":
                        if (isPreview) {
                            ret = "CurrentSkillConSumptionHP";
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                (ret) = ((NSkill)preview[0]).ConsumptionHitpoint.ToString();
                            }
                        } else {
                            var skill = gameContent?.Skill;
                            // HP cost of the carried skill in ToString form.
                            if (skill != null) {
                                (ret) = skill.ConsumptionHitpoint.ToString();
                            }
                        }
                        break;
                    case "currentskillconsumptionmp":
                        if (isPreview) {
                            ret = "CurrentSkillConSumptionMP";
                            var preview = this.catalog.getFilteredItemList(typeof(NSkill), true);
                            if (preview.Count > 0) {
                                ret = ((NSkill)preview[0]).ConsumptionMagicpoint.ToString();
                            }
                        } else {
                            var skill = gameContent?.Skill;
                            // MP cost of the carried skill in ToString form.
                            if (skill != null) {
                                ret = skill.ConsumptionMagicpoint.ToString();
                            }
                        }
                        break;

                    case "equipname":
                        if (isPreview) {
                            ret = "EquipName";
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            if (preview.Count > 0) {
                                var player = preview[0] as Cast;
                                // Preview slot order from the first Cast: weapon, arm, head, body,
                                // accessory 1, accessory 2.
                                Guid[] equipments= { player.EquipWeapon, player.EquipArm, player.equipHead, player.EquipBody, player.EquipAccessory[0], player.EquipAccessory[1] };
                                var equipIndex = Math.Min(index, equipments.Length);
                                equipIndex = Math.Max(0, equipIndex);
                                if (equipments.Length > equipIndex) {
                                    var equip = equipments[equipIndex];
                                    var equipment = this.catalog.getItemFromGuid(equip) as NItem;
                                    // A slot guid that resolves to no NItem shows
                                    // glossary.nothing.
                                    if (equipment != null) {
                                        ret = equipment.name;
                                    } else {
                                        ret = catalog.getGameSettings().glossary.nothing;
                                    }
                                }
                            }
                        } else {
                            // Live default is the fixed text EquipName, kept when there is no hero
                            // or the row is past the equipments array.
                            ret = "EquipName";
                            var player = gameContent?.Hero;
                            if (player != null) {
                                var equipments = player.equipments;
                                if (equipments.Length > index) {
                                    var equipment = equipments[index];
                                    // An empty slot shows glossary.nothing.
                                    if (equipment != null) {
                                        ret = equipment.name;
                                    } else {
                                        ret = catalog.getGameSettings().glossary.nothing;
                                    }
                                }
                            }
                        }
                        break;

                    case "dictionaryname":
                        if (isPreview) {
                            ret = "DictionaryName";
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Preview clamps the row into the catalog Cast list.
                            var strIndex = Math.Min(index, preview.Count-1);
                            strIndex = Math.Max(0, strIndex);
                            if (preview.Count > strIndex) {
                                ret = preview[strIndex].Name;
                            }
                        } else {
                            var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Live indexes the catalog Cast list by row.
                            if (cast.Count > index) {
                                // Recorded entries show their name; unrecorded ones show ????.
                                if (findedCasts.Contains(cast[index].guId)) {
                                    ret =cast[index].Name;
                                } else {
                                    ret = "????";
                                }
                            }
                        }
                        break;

                    case "dictionarydes":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            var previewIndex = Math.Min(index, preview.Count-1);
                            previewIndex = Math.Max(0, previewIndex);
                            if (preview.Count > previewIndex) {
                                ret = (preview[previewIndex] as Cast).description;
                            } else {
                                ret = "DictionaryDes";
                            }
                        } else {
                            var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Description shown only for recorded entries; otherwise the tag is
                            // removed.
                            if ((cast.Count > index) && findedCasts.Contains(cast[index].guId)) {
                                ret = (cast[index] as Cast).description;
                            }
                        }
                        break;

                    case "dictionaryskillsname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Preview clamps the row into the catalog Cast list.
                            var previewIndex = Math.Min(index, preview.Count-1);
                            previewIndex = Math.Max(0, previewIndex);
                            if (preview.Count > previewIndex) {
                                var player = preview[previewIndex] as Cast;
                                List <SkillInfo>skills = new List<SkillInfo>();
                                // Same joining as the indexed tag with the cut fixed at position
                                // 3: skills are collected up to five, and with at least four
                                // resolving names the result is the first three followed by ...,
                                // as A,B,C....
                                foreach (var skill in player.availableSkills) {
                                    skills.Add(skill);
                                    if (skills.Count > 4) {
                                        break;
                                    }
                                }
                                var skillsName = "";
                                if (skills.Count > 0) {
                                    var checkBefore = false;
                                    var addCount = 0;
                                    for (var i = 0; i < skills.Count; ++i) {
                                        var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                        // The fixed cut is at position 3 when every earlier skill
                                        // resolved.
                                        var isLast = i == 3 && addCount == i;
                                        if (isLast) {
                                            skillsName += "...";
                                            break;
                                        }
                                        if (checkBefore && skillBase != null) {
                                            skillsName += ",";
                                        }
                                        checkBefore = false;
                                        if (skillBase != null) {
                                            var itemName = skillBase.name;
                                            skillsName += itemName;
                                            ++addCount;
                                            checkBefore = true;
                                        }
                                    }
                                } else {
                                    // No available skills: glossary.nothing.
                                    skillsName += catalog.getGameSettings().glossary.nothing;
                                }

                                ret = skillsName;
                            } else {
                                ret = "DictionarySkillsName";
                            }
                        } else {
                            var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Live: the row's entry must exist and be recorded; otherwise the tag
                            // is removed.
                            if ((cast.Count > index) && findedCasts.Contains(cast[index].guId)) {
                                var player = cast[index] as Cast;
                                List <SkillInfo>skills = new List<SkillInfo>();
                                // Up to five skills are collected.
                                foreach (var skill in player.availableSkills) {
                                    skills.Add(skill);
                                    if (skills.Count > 4) {
                                        break;
                                    }
                                }
                                var skillsName = "";
                                if (skills.Count > 0) {
                                    var checkBefore = false;
                                    var addCount = 0;
                                    for (var i = 0; i < skills.Count; ++i) {
                                        var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                        // Same fixed cut at position 3.
                                        var isLast = i == 3 && addCount == i;
                                        if (isLast) {
                                            skillsName += "...";
                                            break;
                                        }
                                        if (checkBefore && skillBase != null) {
                                            skillsName += ",";
                                        }
                                        checkBefore = false;
                                        if (skillBase != null) {
                                            var itemName = skillBase.name;
                                            skillsName += itemName;
                                            ++addCount;
                                            checkBefore = true;
                                        }
                                    }
                                } else {
                                    // No available skills: glossary.nothing.
                                    skillsName += catalog.getGameSettings().glossary.nothing;
                                }

                                ret = skillsName;
                            } else {
                                ret = "";
                            }
                        }
                        break;
                    case "dictionaryitemsname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Preview clamps the row into the catalog Cast list.
                            var previewIndex = Math.Min(index, preview.Count-1);
                            previewIndex = Math.Max(0, previewIndex);
                            if (preview.Count > previewIndex) {
                                var player = preview[previewIndex] as Cast;
                                List<DropInfo> drops = new List<DropInfo>();
                                // Only resolvable drops are collected, up to five, and the list is
                                // cut after three names.
                                foreach (var dropItem in player.dropItems) {
                                    if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                        drops.Add(dropItem);
                                        if (drops.Count > 4) {
                                            break;
                                        }
                                    }
                                }
                                var itemsName = "";
                                if (drops.Count > 0) {
                                    var checkBefore = false;
                                    var addCount = 0;
                                    for (var i = 0; i < drops.Count; ++i) {
                                        var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                        // Cut at position 3: drops P, Q, R, S give P,Q,R....
                                        var isLast = i == 3 && addCount == i;
                                        if (isLast) {
                                            itemsName += "...";
                                            break;
                                        }
                                        if (checkBefore && itemBase != null) {
                                            itemsName += ",";
                                        }
                                        checkBefore = false;
                                        if (itemBase != null) {
                                            var itemName = itemBase.name;
                                            itemsName += itemName;
                                            ++addCount;
                                            checkBefore = true;
                                        }
                                    }
                                } else {
                                    // No resolvable drops: glossary.nothing.
                                    itemsName += catalog.getGameSettings().glossary.nothing;
                                }
                                ret = itemsName;
                            } else {
                                ret = "DictionaryItemsName";
                            }
                        } else {
                            var cast = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Live: the row's entry must exist and be recorded.
                            if ((cast.Count > index) && findedCasts.Contains(cast[index].guId)) {
                                var player = cast[index] as Cast;
                                List<DropInfo> drops = new List<DropInfo>();
                                // Same collection and cut as preview.
                                foreach (var dropItem in player.dropItems) {
                                    if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                        drops.Add(dropItem);
                                        if (drops.Count > 4) {
                                            break;
                                        }
                                    }
                                }
                                var itemsName = "";
                                if (drops.Count > 0) {
                                    var checkBefore = false;
                                    var addCount = 0;
                                    for (var i = 0; i < drops.Count; ++i) {
                                        var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                        // Fixed cut at position 3.
                                        var isLast = i == 3 && addCount == i;
                                        if (isLast) {
                                            itemsName += "...";
                                            break;
                                        }
                                        if (checkBefore && itemBase != null) {
                                            itemsName += ",";
                                        }
                                        checkBefore = false;
                                        if (itemBase != null) {
                                            var itemName = itemBase.name;
                                            itemsName += itemName;
                                            ++addCount;
                                            checkBefore = true;
                                        }
                                    }
                                } else {
                                    // No resolvable drops: glossary.nothing.
                                    itemsName += catalog.getGameSettings().glossary.nothing;
                                }
                                ret = itemsName;
                            } else {
                                ret = "";
                            }
                        }
                        break;

                    case "currentdictionaryname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            if (preview.Count > 0) {
                                ret = preview[0].Name;
                            } else {
                                ret = "CurDictionaryName";
                            }
                        } else {
                            // Live reads gameContent.Cast; unrecorded shows ????, none removes the
                            // tag.
                            var cast = gameContent.Cast;
                            if (cast != null) {
                                if (findedCasts.Contains(cast.guId)) {
                                    ret =cast.Name;
                                } else {
                                    ret ="????";
                                }
                            }
                        }
                        break;
                    case "currentdictionarydes":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            if (preview.Count > 0) {
                                ret = (preview[0] as Cast).description;
                            } else {
                                ret = "CurDictionaryDes";
                            }
                        } else {
                            // Description of the carried Cast, or ???? when unrecorded.
                            var cast = gameContent.Cast;
                            if (cast != null) {
                                if (findedCasts.Contains(cast.guId)) {
                                    ret =cast.description;
                                } else {
                                    ret ="????";
                                }
                            }
                        }
                        break;
                    case "currentdictionaryskillsname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            if (preview.Count > 0) {
                                var player = preview[0] as Cast;
                                List <SkillInfo>skills = new List<SkillInfo>();
                                // Up to five skills, cut after three names as in
                                // \dictionaryskillsname.
                                foreach (var skill in player.availableSkills) {
                                    skills.Add(skill);
                                    if (skills.Count > 4) {
                                        break;
                                    }
                                }
                                var skillsName = "";
                                if (skills.Count > 0) {
                                    var checkBefore = false;
                                    var addCount = 0;
                                    for (var i = 0; i < skills.Count; ++i) {
                                        var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                        // Fixed cut at position 3.
                                        var isLast = i == 3 && addCount == i;
                                        if (isLast) {
                                            skillsName += "...";
                                            break;
                                        }
                                        if (checkBefore && skillBase != null) {
                                            skillsName += ",";
                                        }
                                        checkBefore = false;
                                        if (skillBase != null) {
                                            var itemName = skillBase.name;
                                            skillsName += itemName;
                                            ++addCount;
                                            checkBefore = true;
                                        }
                                    }
                                } else {
                                    // No available skills: glossary.nothing.
                                    skillsName += catalog.getGameSettings().glossary.nothing;
                                }

                                ret = skillsName;
                            } else {
                                ret = "CurDictionarySkillsName";
                            }
                        } else {
                            // Live reads gameContent.Cast; unrecorded shows ????, none removes the
                            // tag.
                            var cast = gameContent.Cast;
                            if (cast != null) {
                                if (findedCasts.Contains(cast.guId)) {
                                    var player = cast;
                                    List <SkillInfo>skills = new List<SkillInfo>();
                                    // Same collection limit as preview.
                                    foreach (var skill in player.availableSkills) {
                                        skills.Add(skill);
                                        if (skills.Count > 4) {
                                            break;
                                        }
                                    }
                                    var skillsName = "";
                                    if (skills.Count > 0) {
                                        var checkBefore = false;
                                        var addCount = 0;
                                        for (var i = 0; i < skills.Count; ++i) {
                                            var skillBase = this.catalog.getItemFromGuid(skills[i].skill);
                                            // Same fixed cut.
                                            var isLast = i == 3 && addCount == i;
                                            if (isLast) {
                                                skillsName += "...";
                                                break;
                                            }
                                            if (checkBefore && skillBase != null) {
                                                skillsName += ",";
                                            }
                                            checkBefore = false;
                                            if (skillBase != null) {
                                                var itemName = skillBase.name;
                                                skillsName += itemName;
                                                ++addCount;
                                                checkBefore = true;
                                            }
                                        }
                                    } else {
                                        // No available skills: glossary.nothing.
                                        skillsName += catalog.getGameSettings().glossary.nothing;
                                    }

                                    ret = skillsName;
                                } else {
                                    ret = "????";
                                }
                            } else {
                                ret = "";
                            }
                        }
                        break;
                    case "currentdictionaryitemsname":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            if (preview.Count > 0) {
                                var player = preview[0] as Cast;
                                List<DropInfo> drops = new List<DropInfo>();
                                // Only resolvable drops are collected, up to five, cut after three
                                // names.
                                foreach (var dropItem in player.dropItems) {
                                    if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                        drops.Add(dropItem);
                                        if (drops.Count > 4) {
                                            break;
                                        }
                                    }
                                }
                                var itemsName = "";
                                if (drops.Count > 0) {
                                    var checkBefore = false;
                                    var addCount = 0;
                                    for (var i = 0; i < drops.Count; ++i) {
                                        var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                        // Fixed cut at position 3.
                                        var isLast = i == 3 && addCount == i;
                                        if (isLast) {
                                            itemsName += "...";
                                            break;
                                        }
                                        if (checkBefore && itemBase != null) {
                                            itemsName += ",";
                                        }
                                        checkBefore = false;
                                        if (itemBase != null) {
                                            var itemName = itemBase.name;
                                            itemsName += itemName;
                                            ++addCount;
                                            checkBefore = true;
                                        }
                                    }
                                } else {
                                    // No resolvable drops: glossary.nothing.
                                    itemsName += catalog.getGameSettings().glossary.nothing;
                                }
                                ret = itemsName;
                            } else {
                                ret = "CurDictionaryItemsName";
                            }
                        } else {
                            // Live reads gameContent.Cast; unrecorded shows ????, none removes the
                            // tag.
                            var cast = gameContent.Cast;
                            if (cast != null) {
                                if (findedCasts.Contains(cast.guId)) {
                                    var player = cast;
                                    List<DropInfo> drops = new List<DropInfo>();
                                    // Same collection rule as preview.
                                    foreach (var dropItem in player.dropItems) {
                                        if (this.catalog.getItemFromGuid(dropItem.item) != null) {
                                            drops.Add(dropItem);
                                            if (drops.Count > 4) {
                                                break;
                                            }
                                        }
                                    }
                                    var itemsName = "";
                                    if (drops.Count > 0) {
                                        var checkBefore = false;
                                        var addCount = 0;
                                        for (var i = 0; i < drops.Count; ++i) {
                                            var itemBase = this.catalog.getItemFromGuid(drops[i].item);
                                            // Same fixed cut.
                                            var isLast = i == 3 && addCount == i;
                                            if (isLast) {
                                                itemsName += "...";
                                                break;
                                            }
                                            if (checkBefore && itemBase != null) {
                                                itemsName += ",";
                                            }
                                            checkBefore = false;
                                            if (itemBase != null) {
                                                var itemName = itemBase.name;
                                                itemsName += itemName;
                                                ++addCount;
                                                checkBefore = true;
                                            }
                                        }
                                    } else {
                                        // No resolvable drops: glossary.nothing.
                                        itemsName += catalog.getGameSettings().glossary.nothing;
                                    }
                                    ret = itemsName;
                                } else {
                                    ret = "????";
                                }
                            } else {
                                ret = "";
                            }
                        }
                        break;
                    case "reservename":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            // Preview clamps the row into the catalog Cast list.
                            var memberIndex = Math.Min(index, preview.Count-1);
                            memberIndex = Math.Max(0, memberIndex);
                            if (preview.Count > memberIndex) {
                                ret = preview[memberIndex].Name;
                            } else {
                                ret = "ReserveName";
                            }
                        } else {
                            var reserves = gameMain.data.party.Reserves;
                            // Live: the row indexes the reserve list; rows past the end remove the
                            // tag.
                            if (reserves.Count > index) {
                                ret = gameMain.data.party.getHeroName(reserves[index].rom.guId);
                            }
                        }
                        break;
                    case "reservecondition":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                            if (preview.Count > 0) {
                                ret = ((Condition)preview[0]).name;
                            } else {
                                ret = "ReserveCon";
                            }
                        } else {
                            var reserves = gameMain.data.party.Reserves;
                            if (reserves.Count > index) {
                                var reserve = reserves[index];
                                // No active conditions show glossary.normal; otherwise the first
                                // catalog Condition held.
                                if (reserve.conditionInfoDic.Count == 0) {
                                    ret = catalog.getGameSettings().glossary.normal;
                                } else {
                                    // Catalog order decides which held condition is named.
                                    foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                        if (reserve.conditionInfoDic.ContainsKey(condition.guId)) {
                                            ret = condition.name;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case "currentreservename":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Cast), true);
                            ret = (preview.Count > 0) ? preview[0].Name : "CurrentReserveName";
                        } else {
                            var reserve = gameContent?.Reserve;
                            // Live uses gameContent.Reserve's display name; none removes the tag.
                            if (reserve != null) {
                                ret = gameMain.data.party.getHeroName(reserve.rom.guId);
                            }
                        }
                        break;
                    case "currentreservecondition":
                        if (isPreview) {
                            var preview = this.catalog.getFilteredItemList(typeof(Condition), true);
                            ret = (preview.Count > 0) ? (preview[0] as Condition).name : "CurrentReserveCon";
                        } else {
                            var reserve = gameContent?.Reserve;
                            if (reserve != null) {
                                // No active conditions show glossary.normal.
                                if (reserve.conditionInfoDic.Count == 0) {
                                    ret = catalog.getGameSettings().glossary.normal;
                                } else {
                                    // First catalog Condition the reserve holds names it.
                                    foreach (Condition condition in Catalog.sInstance.getFilteredItemList(typeof(Condition), true)) {
                                        if (reserve.conditionInfoDic.ContainsKey(condition.guId)) {
                                            ret = condition.name;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Reached when the captured name is in a letter case the lowercase case labels
                    // do not list.
                    default:
                        ret = null;
                        break;
                    }
                }

                // null keeps the whole match, backslash included.
                if (ret == null) {
                    return match.Groups[0].Value;
                }

                return ret;
            }, RegexOptions.IgnoreCase);

            // DrawText is set only when something was replaced; a text with no tags keeps result's
            // DrawText as it already was.
            if (resultText != text) {
                result.DrawText = resultText;
            }
            return result;
        }
    }
}
