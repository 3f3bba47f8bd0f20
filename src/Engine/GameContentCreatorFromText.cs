/*
 * Expands backslash tags such as \title, \money, \partystatus[0][3] or \itemimage in a menu text
 * into a RenderContent that describes what to draw. Create applies a long, fixed sequence of
 * case-insensitive regex checks to a working copy of the text. Text tags are replaced in place
 * with values from the game settings, the live party, the disk save slot, the save data, cast or
 * hero carried by gameContent, or the item and skill lists. Image tags instead fill icon,
 * thumbnail or map-renderer fields and return at once. The row being drawn comes from
 * ContentIndex, the page and the per-page count held by the base class. CreateUpdateItem repeats
 * only the map, play-time and money replacements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Mellero.Engine {
	/// <summary>
	/// Relies on gameMain, catalog, specialTextRenderer, ContentIndex, OnePageContenAmount and
	/// ContetnPage, which this class does not declare and so inherits from
	/// AbstractContentCreatorFromText. Create's check order is significant: a short tag's pattern
	/// also matches the start of every longer tag it prefixes. So \mappreview, the icon forms, the
	/// indexed forms and the two-index status forms are each tested before the shorter pattern that
	/// would swallow them.
	/// </summary>
	class GameContentCreatorFromText : AbstractContentCreatorFromText {
		/// <summary>
		/// Column count given to the equipment icon sprite when it is the common mono system icon
		/// texture: the sprite is cut into this many cells across and one down, and EquipmentIcon.x
		/// picks one of them.
		/// </summary>
		const int EQUIP_ICON_AMOUNT = 6;

		/// <summary>
		/// Private, so code outside the class has to use the internal constructor, which passes
		/// every dependency to the base class.
		/// </summary>
		GameContentCreatorFromText() {

		}

		internal GameContentCreatorFromText(GameMain gameMain, Common.Catalog catalog, int contentIndex, int page, SpecialTextRenderer specialTextRenderer) : base (gameMain, catalog, contentIndex, page, specialTextRenderer) {
        }


		/// <summary>
		/// Returns a RenderContent built from text. For a text tag, DrawText gets the rewritten
		/// string, and only when it differs from the input. For an image tag, the matching icon,
		/// texture or MapRenderer fields are filled and the method returns right away, so tags
		/// further down the chain are not processed. A missing source value usually just removes
		/// its tag. Several branches instead blank the whole string, and later checks then match
		/// nothing.
		/// </summary>
		internal override RenderContent Create(string text, AbstractRenderObject.GameContent gameContent) {
			// Starts empty. The image branches write icon and thumbnail fields into it, and the
			// text path writes only DrawText at the end.
			RenderContent retContent = new RenderContent();

			// Read through ?., so a null gameContent gives a null itemStack here, and the
			// \currentitem* tags then replace their tag with an empty string.
			var itemStack = gameContent?.ItemStack;
			// A null text yields a RenderContent with nothing set, before any game data is read.
			if (text == null) {
				return retContent;
			}

			// Working copy that every text branch rewrites. The final comparison with text decides
			// whether DrawText is assigned at all.
			string retStr = text;





			// Label for a row whose ItemStack has no item. It is the glossary's noItem text for
			// the normal list and becomes removeItem for the weapon and armour lists built below.
			var emptyItemText = gameMain.catalog.getGameSettings().glossary.noItem;
			var itemList = gameMain.data.party.Items;
			var tmpItemList = itemList;
			// With no party items, a one-entry list holding a default ItemStack is used, so row 0
			// still exists for the \item* tags to read.
			if (tmpItemList.Count == 0) {
				tmpItemList = new List<Common.GameData.Party.ItemStack>();
				tmpItemList.Add(new Common.GameData.Party.ItemStack());
			}
			// Armour, body armour, head armour and accessory types each map to their own EquipPos,
			// and the candidate list is rebuilt from just the party items that fit that slot.
			var itemTy = gameContent.ItemType;
			if (Common.Rom.ItemType.armor == itemTy || Common.Rom.ItemType.armor_body == itemTy || Common.Rom.ItemType.armor_head == itemTy || Common.Rom.ItemType.accessory == itemTy) {
				// EquipPos.armor is the starting value and stays in effect for ItemType.armor. The
				// three ifs below replace it for the other slot types.
				var equipPos = Common.Rom.NItem.EquipPos.armor;
				if (Common.Rom.ItemType.armor_body == itemTy) {
					equipPos = Common.Rom.NItem.EquipPos.body;
				}
				if (Common.Rom.ItemType.armor_head == itemTy) {
					equipPos = Common.Rom.NItem.EquipPos.head;
				}
				if (Common.Rom.ItemType.accessory == itemTy) {
					equipPos = Common.Rom.NItem.EquipPos.accessory;
				}
				// A blank ItemStack goes in first, so row 0 is the "remove" entry and party items
				// start at row 1. Example: a party holding body armours A and B, for armor_body,
				// gives [blank, A, B], and row 0 then shows glossary.removeItem through \itemname.
				tmpItemList = new List<Common.GameData.Party.ItemStack>();
				tmpItemList.Add(new Common.GameData.Party.ItemStack());
				// Keeps only armour items whose equipType equals the chosen position, in the
				// party's item order.
				tmpItemList.AddRange(itemList.Where((i) => {return i.item.IsArmor && i.item.equipType == equipPos;}).ToList());
				emptyItemText = gameMain.catalog.getGameSettings().glossary.removeItem;
			}
			// Weapons get the same layout as armour: a blank entry at row 0 with the removeItem
			// label, then every party item whose IsWeapon is true.
			if (Common.Rom.ItemType.weapon == itemTy) {
				tmpItemList = new List<Common.GameData.Party.ItemStack>();
				var emptyItemStack = new Common.GameData.Party.ItemStack();
				tmpItemList.Add(emptyItemStack);
				tmpItemList.AddRange(itemList.Where((i) => {return i.item.IsWeapon;}).ToList());
				emptyItemText = gameMain.catalog.getGameSettings().glossary.removeItem;
			}
			// Absolute row index across pages. Example: ContentIndex 2 on page 1 with 8 rows per
			// page gives 2 + 8 × 1 = 10. Save slots, party members, items, skills, casts and
			// reserves all use it as their list index when a tag carries no explicit [n].
			var currentContetIndex = ContentIndex + OnePageContenAmount * ContetnPage;

			// Each tag is tested with IsMatch before Replace, so absent tags cost no replacement.
			// Because of IgnoreCase, \Title and \TITLE match as well. \title and \subtitle do not
			// overlap, because the backslash must come directly before the word.
			if (Regex.IsMatch(retStr, @"\\title", RegexOptions.IgnoreCase)) {
				retStr = Regex.Replace(retStr, @"\\title", catalog.getGameSettings().name, RegexOptions.IgnoreCase);
			}
			if (Regex.IsMatch(retStr, @"\\subtitle", RegexOptions.IgnoreCase)) {
				retStr = Regex.Replace(retStr, @"\\subtitle", catalog.getGameSettings().meta.subTitle, RegexOptions.IgnoreCase);
			}

			// Must come before \map, whose pattern also matches the start of "\mappreview". The
			// branch returns with only MapRenderer set and no DrawText, so any other text in the
			// string is not drawn.
			if (Regex.IsMatch(retStr, @"\\mappreview", RegexOptions.IgnoreCase)) {
				var renderProperty = specialTextRenderer.CreateRenderProperty();
				// The MapRenderer gets a render property from specialTextRenderer, that renderer's
				// Parent, and a left-top origin.
				retContent.MapRenderer = new MapRenderer(gameMain, catalog, specialTextRenderer.Parent,renderProperty, Common.Rom.MenuSettings.MenuItem.Origin.lefttop, false);
				return retContent;
			}
			// Uses the current map scene's map name. When mapScene or its map is null, the literal
			// "Map Name" is shown instead.
			if (Regex.IsMatch(retStr, @"\\map", RegexOptions.IgnoreCase)) {
				var t = gameMain?.mapScene?.map?.name ?? "Map Name";
				retStr = Regex.Replace(retStr, @"\\map", t, RegexOptions.IgnoreCase);
			}
			// GetPlayTime supplies the string used as is. The ?? "" fallback applies when the ?.
			// chain yields null.
			if (Regex.IsMatch(retStr, @"\\time", RegexOptions.IgnoreCase)) {
				var time = gameMain?.data.system.GetPlayTime() ?? "";
				retStr = Regex.Replace(retStr, @"\\time", time, RegexOptions.IgnoreCase);
			}
			// Money is converted with ToString and so carries no separators or currency text.
			if (Regex.IsMatch(retStr, @"\\money", RegexOptions.IgnoreCase)) {
				var param = gameMain?.data.party.GetMoney().ToString() ?? "";
				retStr = Regex.Replace(retStr, @"\\money", param, RegexOptions.IgnoreCase);
			}
			// A non-empty getSaveDate result for the slot is taken to mean the slot holds data.
			// The slot is then loaded from disk with GameDataManager.Load, and each save tag that
			// follows loads it again.
			if (Regex.IsMatch(retStr, @"\\savemap", RegexOptions.IgnoreCase)) {
				if (!string.IsNullOrEmpty(Common.Util.getSaveDate(currentContetIndex, false))) {
					var dataManager = Common.GameDataManager.Load(catalog, currentContetIndex);
					// The save's start map GUID is looked up in the catalog. If it does not
					// resolve to a Map, the literal "Map Name" is kept.
					var targetMap = catalog.getItemFromGuid(dataManager.start.map) as Common.Rom.Map;
					var mapName = "Map Name";
					if (targetMap != null) {
						mapName = targetMap.name;
					}
					retStr = Regex.Replace(retStr, @"\\savemap", mapName, RegexOptions.IgnoreCase);
					
				}else{
					// Empty slot: shows the glossary's saveData label with a 1-based slot number,
					// so row index 0 reads as that label followed by "1".
					retStr = Regex.Replace(retStr, @"\\savemap", catalog.getGameSettings().glossary.saveData + (currentContetIndex + 1).ToString(), RegexOptions.IgnoreCase);
				}

			}
			// The stored save date is split on spaces. Part 0 goes to \savedate and part 1 to
			// \savetime, so the value needs a space between its date and time parts.
			if (Regex.IsMatch(retStr, @"\\savedate", RegexOptions.IgnoreCase)) {
				var saveDate = Common.Util.getSaveDate(currentContetIndex, false);
				if (!string.IsNullOrEmpty(saveDate)) {
					var assortDate = saveDate.Split(' ');
					retStr = Regex.Replace(retStr, @"\\savedate", assortDate[0], RegexOptions.IgnoreCase);
				} else {
					// For an empty slot the whole composed string is cleared, not just the tag.
					// Every later IsMatch then fails, and the final step sets DrawText to "".
					retStr = "";
				}
			}
			if (Regex.IsMatch(retStr, @"\\savetime", RegexOptions.IgnoreCase)) {
				var saveDate = Common.Util.getSaveDate(currentContetIndex, false);
				if (!string.IsNullOrEmpty(saveDate)) {
					var assortDate = saveDate.Split(' ');
					retStr = Regex.Replace(retStr, @"\\savetime", assortDate[1], RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// The name comes from the loaded save's first party member (GetMember(0)), using that
			// save's getHeroName for the member's rom GUID.
			if (Regex.IsMatch(retStr, @"\\savepartyname", RegexOptions.IgnoreCase)) {
				if (!string.IsNullOrEmpty(Common.Util.getSaveDate(currentContetIndex, false))) {
					var dataManager = Common.GameDataManager.Load(catalog, currentContetIndex);
					var player = dataManager.party.GetMember(0);
					var t = dataManager.party.getHeroName(player.rom.guId);
					retStr = Regex.Replace(retStr, @"\\savepartyname", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Tested before \savepartyimage, whose pattern matches the start of this tag.
			if (Regex.IsMatch(retStr, @"\\savepartyimageicon", RegexOptions.IgnoreCase)) {
				if (!string.IsNullOrEmpty(Common.Util.getSaveDate(currentContetIndex, false))) {
					var dataManager = Common.GameDataManager.Load(catalog, currentContetIndex);
					var controlChrs = gameMain.data.party;
					var partyChrs = gameMain.mapScene?.menuWindow?.Res?.partyChars;
					// RefreshPartyChr is given the loaded save's party before the icon is taken.
					// The whole call is skipped when mapScene or menuWindow is null, because of
					// the ?. chain.
					gameMain.mapScene?.menuWindow?.RefreshPartyChr(dataManager.party, gameMain.mapScene?.menuWindow?.Res.partyChars);

					var player = dataManager.party.GetMember(0);
					SetPartyIconThumbnail(retContent, player.rom);
				}
				// Image branches draw no text. If nothing visual was set (an empty slot, for
				// example), DrawText is forced to "" so the raw tag text is not shown.
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Sets the thumbnail from the whole loaded GameDataManager and returns, so text around
			// the tag is not drawn.
			if (Regex.IsMatch(retStr, @"\\savepartyimage", RegexOptions.IgnoreCase)) {
				if (!string.IsNullOrEmpty(Common.Util.getSaveDate(currentContetIndex, false))) {
					var dataManager = Common.GameDataManager.Load(catalog, currentContetIndex);
					SetPartyThumbnail(retContent, dataManager);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Single-index form, always about the save's first member. The bracket number picks
			// one of the 17 values in the table below, and any other \savepartystatus[n] tags in
			// the same string are filled in the same pass.
			if (Regex.IsMatch(retStr, @"\\savepartystatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (!string.IsNullOrEmpty(Common.Util.getSaveDate(currentContetIndex, false))) {
					var dataManager = Common.GameDataManager.Load(catalog, currentContetIndex);
					var player = dataManager.party.GetMember(0);
					// Status table, by index: 0 level, 1 max HP, 2 HP, 3 max MP, 4 MP, 5 power, 6
					// vitality, 7 magic, 8 speed, 9 exp. Index 10 is GetExp for the growth rate at
					// level − 1, minus exp; if that returns 120 and exp is 100, 20 is shown. Index
					// 11 is power + attackBase, 12 elementAttack, 13 vitality + defenseBase.
					// Indexes 14–16 are dexterityBase, evasionBase and critical, each capped at
					// 100 by Math.Min.
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};
					// Builds one exact pattern per table index, so \savepartystatus[3] becomes the
					// MP value. A tag with an index of 17 or more matches no pattern and is left
					// in the text.
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\savepartystatus\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Tested before \savepartycondition, whose pattern matches the start of this tag.
			if (Regex.IsMatch(retStr, @"\\savepartyconditionicon", RegexOptions.IgnoreCase)) {
				if (!string.IsNullOrEmpty(Common.Util.getSaveDate(currentContetIndex, false))) {
					var dataManager = Common.GameDataManager.Load(catalog, currentContetIndex);
					var player = dataManager.party.GetMember(0);
					if (player.conditionInfoDic.Count > 0) {
						// Walks every Condition in catalog list order and uses the first one
						// present in the member's conditionInfoDic. With several conditions
						// active, the catalog order decides which icon is shown, not the order
						// they were applied.
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								SetConditionIconThumbnail(retContent, item);
								break;
							}
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// No active condition shows the glossary's "normal" text. Otherwise the name is that
			// of the first Condition, in catalog order, that the member has. An empty slot removes
			// only the tag.
			if (Regex.IsMatch(retStr, @"\\savepartycondition", RegexOptions.IgnoreCase)) {
				if (!string.IsNullOrEmpty(Common.Util.getSaveDate(currentContetIndex, false))) {
					var dataManager = Common.GameDataManager.Load(catalog, currentContetIndex);
					var player = dataManager.party.GetMember(0);
					if (player.conditionInfoDic.Count == 0) {
						retStr = Regex.Replace(retStr, @"\\savepartycondition", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
					} else {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								retStr = Regex.Replace(retStr, @"\\savepartycondition", item.name, RegexOptions.IgnoreCase);
								break;
							}
						}
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\savepartycondition", "", RegexOptions.IgnoreCase);
				}
			}

			// The \currentsave* family reads the save held in gameContent.SaveData, already loaded
			// by the caller, instead of loading slot data from disk. A null SaveData falls back to
			// the slot label based on the row index.
			if (Regex.IsMatch(retStr, @"\\currentsavemap", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var targetMap = catalog.getItemFromGuid(gameContent.SaveData.SaveData.start.map) as Common.Rom.Map;
					var mapName = "Map Name";
					if (targetMap != null) {
						mapName = targetMap.name;
					}
					retStr = Regex.Replace(retStr, @"\\currentsavemap", mapName, RegexOptions.IgnoreCase);
					
				}else{
					retStr = Regex.Replace(retStr, @"\\currentsavemap", catalog.getGameSettings().glossary.saveData + (currentContetIndex + 1).ToString(), RegexOptions.IgnoreCase);
				}

			}
			if (Regex.IsMatch(retStr, @"\\currentsavedate", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					// Same space split as \savedate, but on gameContent.SaveData.Date.
					var assortDate = gameContent.SaveData.Date.Split(' ');
					retStr = Regex.Replace(retStr, @"\\currentsavedate", assortDate[0], RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			if (Regex.IsMatch(retStr, @"\\currentsavetime", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var assortDate = gameContent.SaveData.Date.Split(' ');
					retStr = Regex.Replace(retStr, @"\\currentsavetime", assortDate[1], RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Indexed form first: once it is replaced, the plain \currentsavepartyname check below
			// no longer matches. An index with no party member clears the whole string.
			if (Regex.IsMatch(retStr, @"\\currentsavepartyname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					// The outer Match finds the first tag, such as "\currentsavepartyname[2]", and
					// the inner Match takes its digits, giving 2. Replace then rewrites every
					// matching tag in the string with that member's name, whatever digits the
					// others carry.
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\currentsavepartyname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					var player = dataManager.party.GetMember(index);
					if (player != null) {
						var t = dataManager.party.getHeroName(player.rom.guId);
						retStr = Regex.Replace(retStr, @"\\currentsavepartyname\[[0-9]+\]", t, RegexOptions.IgnoreCase);
					} else {
						retStr = "";
					}
				} else {
					retStr = "";
				}
			}
			// Plain form: the first party member of gameContent's save.
			if (Regex.IsMatch(retStr, @"\\currentsavepartyname", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var player = dataManager.party.GetMember(0);
					var t = dataManager.party.getHeroName(player.rom.guId);
					retStr = Regex.Replace(retStr, @"\\currentsavepartyname", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Tested before the plain icon form. Both are tested before \currentsavepartyimage,
			// which matches the start of either.
			if (Regex.IsMatch(retStr, @"\\currentsavepartyimageicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\currentsavepartyimageicon\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					var player = dataManager.party.GetMember(index);
					if (player != null) {
						var controlChrs = gameMain.data.party;
						var partyChrs = gameMain.mapScene?.menuWindow?.Res?.partyChars;
						// RefreshPartyChr is called with the save's party before the member's icon
						// is set, as in the \savepartyimageicon branch.
						gameMain.mapScene?.menuWindow?.RefreshPartyChr(dataManager.party, gameMain.mapScene?.menuWindow?.Res.partyChars);
						SetPartyIconThumbnail(retContent, player.rom);
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Plain icon form: always the save's first member.
			if (Regex.IsMatch(retStr, @"\\currentsavepartyimageicon", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var controlChrs = gameMain.data.party;
					var partyChrs = gameMain.mapScene?.menuWindow?.Res?.partyChars;
					gameMain.mapScene?.menuWindow?.RefreshPartyChr(dataManager.party, gameMain.mapScene?.menuWindow?.Res.partyChars);
					var player = dataManager.party.GetMember(0);
					SetPartyIconThumbnail(retContent, player.rom);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// The index only checks that the member exists. The thumbnail is then built from the
			// whole save's data, as in the plain form below.
			if (Regex.IsMatch(retStr, @"\\currentsavepartyimage\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\currentsavepartyimage\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					if (dataManager.party.GetMember(index) != null) {
						SetPartyThumbnail(retContent, dataManager);
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\currentsavepartyimage", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					SetPartyThumbnail(retContent, gameContent.SaveData.SaveData);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Two-index form: [member][stat]. Example: the tag "\currentsavepartystatus[2][5]"
			// gives "[2][5]", then "2]5]" after removing "[", then {"2","5",""} after Split(']').
			// So the member index is 2, and the loop below matches the stat index itself.
			if (Regex.IsMatch(retStr, @"\\currentsavepartystatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var indexStr = Regex.Match(Regex.Match(retStr, @"\\currentsavepartystatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
					var index = -1;
					// A match always yields three parts, so this guard only keeps index at −1 if
					// the parse ever gives fewer. In that case neither branch below runs and the
					// tag stays.
					if (indexStr.Length > 2) {
						index = System.Convert.ToInt32(indexStr[0]);
					}
					
					if (index > -1) {
						var player = dataManager.party.GetMember(index);
						if (player != null) {
							var t = new int[] {
								player.level,
								player.maxHitpoint,
								player.hitpoint,
								player.maxMagicpoint,
								player.magicpoint,
								player.power,
								player.vitality,
								player.magic,
								player.speed,
								player.exp,
								Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
								player.power + player.attackBase,
								player.elementAttack,
								player.vitality + player.defenseBase,
								System.Math.Min(100, player.dexterityBase),
								System.Math.Min(100, player.evasionBase),
								System.Math.Min(100, player.critical)
							};

							for (var j = 0; j < t.Length; ++j) {
								// The member index stays a [0-9]+ wildcard in the pattern, so
								// every two-index tag with stat j gets member index's value. A tag
								// naming another member shows the first-found member's stats.
								var target = @"\\currentsavepartystatus\[[0-9]+\]\[" + j.ToString() + @"\]";
								retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
							}
						} else {
							retStr = "";
						}
					}
				} else {
					retStr = "";
				}
			}
			// Single-index form always uses the save's first member, with the same 17-value table.
			// It comes after the two-index form because its pattern matches the first bracket of a
			// two-index tag.
			if (Regex.IsMatch(retStr, @"\\currentsavepartystatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var player = dataManager.party.GetMember(0);
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\currentsavepartystatus\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Index taken from the first indexed icon tag. No member, or a member without
			// conditions, leaves nothing visual, so DrawText is cleared below.
			if (Regex.IsMatch(retStr, @"\\currentsavepartyconditionicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\currentsavepartyconditionicon\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					var player = dataManager.party.GetMember(index);
					if (player != null && player.conditionInfoDic.Count > 0) {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								SetConditionIconThumbnail(retContent, item);
								break;
							}
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Plain form for the save's first member. The first catalog-order Condition the member
			// has decides the icon.
			if (Regex.IsMatch(retStr, @"\\currentsavepartyconditionicon", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var player = dataManager.party.GetMember(0);
					if (player != null && player.conditionInfoDic.Count > 0) {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								SetConditionIconThumbnail(retContent, item);
								break;
							}
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// A missing member clears the whole string. An existing member shows "normal" with no
			// conditions, otherwise the first catalog-order condition name.
			if (Regex.IsMatch(retStr, @"\\currentsavepartycondition\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\currentsavepartycondition\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					var player = dataManager.party.GetMember(index);
					if (player != null) {
						if (player.conditionInfoDic.Count == 0) {
							retStr = Regex.Replace(retStr, @"\\currentsavepartycondition\[[0-9]+\]", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
						} else {
							foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
								if (player.conditionInfoDic.ContainsKey(item.guId)) {
									retStr = Regex.Replace(retStr, @"\\currentsavepartycondition\[[0-9]+\]", item.name, RegexOptions.IgnoreCase);
									break;
								}
							}
						}
					} else {
						retStr = "";
					}
				} else {
					retStr = "";
				}
			}
			// Plain form for member 0, with the same empty-string clearing when SaveData or the
			// member is missing.
			if (Regex.IsMatch(retStr, @"\\currentsavepartycondition", RegexOptions.IgnoreCase)) {
				if (gameContent.SaveData != null) {
					var dataManager = gameContent.SaveData.SaveData;
					var player = dataManager.party.GetMember(0);
					if (player != null) {
						if (player.conditionInfoDic.Count == 0) {
							retStr = Regex.Replace(retStr, @"\\currentsavepartycondition", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
						} else {
							foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
								if (player.conditionInfoDic.ContainsKey(item.guId)) {
									retStr = Regex.Replace(retStr, @"\\currentsavepartycondition", item.name, RegexOptions.IgnoreCase);
									break;
								}
							}
						}
					} else {
						retStr = "";
					}
				} else {
					retStr = "";
				}
			}
			// The \party* family reads the live party's Players list. An out-of-range index
			// removes only the tag, so surrounding text still draws.
			if (Regex.IsMatch(retStr, @"\\partyname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\partyname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (players.Count > index) {
					var t = gameMain.data.party.getHeroName(players[index].rom.guId);
					retStr = Regex.Replace(retStr, @"\\partyname\[[0-9]+\]", t, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\partyname\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Without [n] the row index is the member index. Example: with 4 players, rows 0–3
			// show names and row 4 shows the text with the tag removed.
			if (Regex.IsMatch(retStr, @"\\partyname", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				if (players.Count > currentContetIndex) {
					var t = gameMain.data.party.getHeroName(players[currentContetIndex].rom.guId);
					retStr = Regex.Replace(retStr, @"\\partyname", t, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\partyname", "", RegexOptions.IgnoreCase);
				}
			}
			// Indexed icon form, tested before the plain icon and image forms, whose patterns
			// match the start of it.
			if (Regex.IsMatch(retStr, @"\\partyimageicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\partyimageicon\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (players.Count > index) {
					var player = players[index];
					SetPartyIconThumbnail(retContent, player.rom);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Plain icon form keyed by the row index. No icon is set past the end of the party.
			if (Regex.IsMatch(retStr, @"\\partyimageicon", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				if (players.Count > currentContetIndex) {
					var player = players[currentContetIndex];
					SetPartyIconThumbnail(retContent, player.rom);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Passes the member's list index, not the member, to SetPartyThumbnail.
			if (Regex.IsMatch(retStr, @"\\partyimage\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\partyimage\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (players.Count > index) {
					SetPartyThumbnail(retContent, index);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// The plain image form likewise passes the row index, and only when the party is long
			// enough.
			if (Regex.IsMatch(retStr, @"\\partyimage", RegexOptions.IgnoreCase)) {
				if (gameMain.data.party.Players.Count > currentContetIndex) {
					SetPartyThumbnail(retContent, currentContetIndex);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Two-index form, tested before the single-index form for the same prefix reason.
			// Parsing follows the "[2][5]" → {"2","5",""} example above, and the member index also
			// has to be below Players.Count.
			if (Regex.IsMatch(retStr, @"\\partystatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				var indexStr = Regex.Match(Regex.Match(retStr, @"\\partystatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
				var index = -1;
				if (indexStr.Length > 2) {
					index = System.Convert.ToInt32(indexStr[0]);
				}
				
				// An out-of-range member removes the two-index tags, leaving the rest of the
				// string intact. The save-data version clears everything instead.
				if (index > -1 && players.Count > index) {
					var player = players[index];
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};

					for (var j = 0; j < t.Length; ++j) {
						// Pattern for stat j, with the member index left as a wildcard.
						var target = @"\\partystatus\[[0-9]+\]\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\partystatus\[[0-9]+\]\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Single-index form: the stat is in the brackets and the member is the row. Example:
			// row 1 with "\partystatus[0]" shows the second member's level.
			if (Regex.IsMatch(retStr, @"\\partystatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				if (players.Count > currentContetIndex) {
					var player = players[currentContetIndex];
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\partystatus\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\partystatus\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Condition icon for an explicit member index. A missing member or one with no
			// conditions leaves the content empty, and DrawText is cleared.
			if (Regex.IsMatch(retStr, @"\\partyconditionicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\partyconditionicon\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (players.Count > index) {
					var player = players[index];
					if (player.conditionInfoDic.Count > 0) {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								SetConditionIconThumbnail(retContent, item);
								break;
							}
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\partyconditionicon", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				// The row index is clamped into the party's range, so rows past the end reuse the
				// last member. Example: 3 players, row 7 → Min(7, 2) = 2. An empty party gives
				// Min(row, −1) = −1, then Max(0, −1) = 0, and the Count check below skips it. The
				// branch returns, so the changed index affects no later tag.
				currentContetIndex = System.Math.Min(currentContetIndex, players.Count - 1);
				currentContetIndex = System.Math.Max(0, currentContetIndex);
				if (players.Count > currentContetIndex) {
					var player = players[currentContetIndex];
					if (player.conditionInfoDic.Count > 0) {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								SetConditionIconThumbnail(retContent, item);
								break;
							}
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Explicit-index condition name: "normal" with none, the first catalog-order condition
			// otherwise, and tag removal when the member does not exist.
			if (Regex.IsMatch(retStr, @"\\partycondition\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\partycondition\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (players.Count > index) {
					var player = players[index];
					if (player.conditionInfoDic.Count == 0) {
						retStr = Regex.Replace(retStr, @"\\partycondition\[[0-9]+\]", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
					} else {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								retStr = Regex.Replace(retStr, @"\\partycondition\[[0-9]+\]", item.name, RegexOptions.IgnoreCase);
								break;
							}
						}
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\partycondition\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Row-indexed condition name. Unlike the icon form above, there is no clamping here,
			// so rows past the party's end just lose the tag.
			if (Regex.IsMatch(retStr, @"\\partycondition", RegexOptions.IgnoreCase)) {
				var players = gameMain.data.party.Players;
				if (players.Count > currentContetIndex) {
					var player = players[currentContetIndex];
					if (player.conditionInfoDic.Count == 0) {
						retStr = Regex.Replace(retStr, @"\\partycondition", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
					} else {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								retStr = Regex.Replace(retStr, @"\\partycondition", item.name, RegexOptions.IgnoreCase);
								break;
							}
						}
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\partycondition", "", RegexOptions.IgnoreCase);
				}
			}

			// The \currentparty* family uses the hero carried by gameContent, with names looked up
			// through the live party's getHeroName.
			if (Regex.IsMatch(retStr, @"\\currentpartyname", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var t = gameMain.data.party.getHeroName(player.rom.guId);
					retStr = Regex.Replace(retStr, @"\\currentpartyname", t, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\currentpartyname", "", RegexOptions.IgnoreCase);
				}
			}
			if (Regex.IsMatch(retStr, @"\\currentpartyimageicon", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					SetPartyIconThumbnail(retContent, player.rom);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Looks for the hero in Players by reference equality and passes the position found. A
			// hero that is not in the party list, or a null hero, produces no thumbnail.
			if (Regex.IsMatch(retStr, @"\\currentpartyimage", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				for (var i = 0; i < gameMain.data.party.Players.Count; ++i) {
					if (player == gameMain.data.party.Players[i]) {
						SetPartyThumbnail(retContent, i);
						break;
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Fills \currentpartystatus[n] from the same 17-value table for gameContent's hero. A
			// null hero removes every such tag.
			if (Regex.IsMatch(retStr, @"\\currentpartystatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\currentpartystatus\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\currentpartystatus\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Icon of the first catalog-order condition the hero has. It is checked before
			// \currentpartycondition, whose pattern matches the start of this tag.
			if (Regex.IsMatch(retStr, @"\\currentpartyconditionicon", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null && player.conditionInfoDic.Count > 0) {
					foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
						if (player.conditionInfoDic.ContainsKey(item.guId)) {
							SetConditionIconThumbnail(retContent, item);
							break;
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\currentpartycondition", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					if (player.conditionInfoDic.Count == 0) {
						retStr = Regex.Replace(retStr, @"\\currentpartycondition", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
					} else {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								retStr = Regex.Replace(retStr, @"\\currentpartycondition", item.name, RegexOptions.IgnoreCase);
								break;
							}
						}
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\currentpartycondition", "", RegexOptions.IgnoreCase);
				}
			}

			// Reads the row's entry from the candidate list built at the top of the method. A null
			// item shows emptyItemText: noItem, or removeItem for equipment lists. Rows past the
			// list's end remove the tag.
			if (Regex.IsMatch(retStr, @"\\itemname", RegexOptions.IgnoreCase)) {
				if (tmpItemList.Count > currentContetIndex) {
					var item = tmpItemList[currentContetIndex].item;
					if (item != null) {
						retStr = Regex.Replace(retStr, @"\\itemname", item.Name, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\itemname", emptyItemText, RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\itemname", "", RegexOptions.IgnoreCase);
					// Sets DrawText straight away. The final comparison step would assign the same
					// string again if it changed.
					retContent.DrawText = retStr;
				}
			}
			// Sets the item icon for the row's ItemStack and returns. Rows beyond the list set
			// nothing, and DrawText is cleared.
			if (Regex.IsMatch(retStr, @"\\itemimage", RegexOptions.IgnoreCase)) {
				if (tmpItemList.Count > currentContetIndex) {
					SetItemIconThumbnail(retContent, tmpItemList[currentContetIndex].item);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Row item description. Past the list's end the tag is removed and DrawText set
			// immediately, as with \itemname.
			if (Regex.IsMatch(retStr, @"\\itemdes", RegexOptions.IgnoreCase)) {
				if (tmpItemList.Count > currentContetIndex) {
					var item = tmpItemList[currentContetIndex].item;
					if (item != null) {
						var paramTxt = item.description;
						retStr = Regex.Replace(retStr, @"\\itemdes", paramTxt, RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\itemdes", "", RegexOptions.IgnoreCase);
					retContent.DrawText = retStr;
				}

			}
			// Stack count for the row. A row with a null item, such as the blank first entry of an
			// equipment list, shows no number.
			if (Regex.IsMatch(retStr, @"\\itemnum", RegexOptions.IgnoreCase)) {
				if (tmpItemList.Count > currentContetIndex) {
					if (tmpItemList[currentContetIndex].item != null) {
						var paramStr = tmpItemList[currentContetIndex].num.ToString();
						retStr = Regex.Replace(retStr, @"\\itemnum", paramStr, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\itemnum", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\itemnum", "", RegexOptions.IgnoreCase);
					retContent.DrawText = retStr;
				}
			}
			// The \currentitem* tags use the ItemStack from gameContent rather than the row list.
			// A null stack or item removes the tag.
			if (Regex.IsMatch(retStr, @"\\currentitemname", RegexOptions.IgnoreCase)) {
				if (itemStack != null) {
					var item = itemStack.item;
					if (item != null) {
						retStr = Regex.Replace(retStr, @"\\currentitemname", item.Name, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentitemname", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\currentitemname", "", RegexOptions.IgnoreCase);
				}
			}
			// Icon of gameContent's item stack. SetItemIconThumbnail gets the item even when it is
			// null.
			if (Regex.IsMatch(retStr, @"\\currentitemimage", RegexOptions.IgnoreCase)) {
				if (itemStack != null) {
					SetItemIconThumbnail(retContent, itemStack.item);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\currentitemdes", RegexOptions.IgnoreCase)) {
				if (itemStack != null) {
					var item = itemStack.item;
					if (item != null) {
						var paramTxt = item.description;
						retStr = Regex.Replace(retStr, @"\\currentitemdes", paramTxt, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentitemdes", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\currentitemdes", "", RegexOptions.IgnoreCase);
				}
			}
			if (Regex.IsMatch(retStr, @"\\currentitemnum", RegexOptions.IgnoreCase)) {
				if (itemStack != null) {
					if (itemStack.item != null) {
						var paramStr = itemStack.num.ToString();
						retStr = Regex.Replace(retStr, @"\\currentitemnum", paramStr, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentitemnum", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\currentitemnum", "", RegexOptions.IgnoreCase);
				}
			}
			// Skill tags read gameContent.Hero.skills. The bracket index picks a skill from that
			// list, and an index past its end removes the tag.
			if (Regex.IsMatch(retStr, @"\\skillname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\skillname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					if (skillList.Count > index) {
						var skill = skillList[index];
						retStr = Regex.Replace(retStr, @"\\skillname\[[0-9]+\]", skill.Name, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skillname\[[0-9]+\]", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skillname\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			if (Regex.IsMatch(retStr, @"\\skillname", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					// A hero with no skills shows the glossary's noSkill text on row 0. The
					// replace in the else below then finds no tag left, so the label survives.
					if (skillList.Count == 0 && currentContetIndex == 0) {
						retStr = Regex.Replace(retStr, @"\\skillname", gameMain.catalog.getGameSettings().glossary.noSkill, RegexOptions.IgnoreCase);
					}
					if (skillList.Count > currentContetIndex) {
						var skill = skillList[currentContetIndex];
						retStr = Regex.Replace(retStr, @"\\skillname", skill.Name, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skillname", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skillname", "", RegexOptions.IgnoreCase);
				}
			}
			// Stores the skill's Icon reference, resolves its GUID to a Texture in the catalog and
			// loads it. If the GUID does not resolve to a Texture, nothing is loaded.
			if (Regex.IsMatch(retStr, @"\\skillimage\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\skillimage\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					if (skillList.Count > index) {
						var skill = skillList[index];
						retContent.SkillIcon = skill.Icon;
						retContent.SkillIconImageId = catalog.getItemFromGuid(retContent.SkillIcon.guId) as Common.Resource.Texture;
						if (retContent.SkillIconImageId != null) {
							Graphics.LoadImage(retContent.SkillIconImageId);
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Row-indexed skill icon. The branch returns whether or not an icon was found, so text
			// after the tag is not drawn.
			if (Regex.IsMatch(retStr, @"\\skillimage", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					if (skillList.Count > currentContetIndex) {
						var skill = skillList[currentContetIndex];
						retContent.SkillIcon = skill.Icon;
						retContent.SkillIconImageId = catalog.getItemFromGuid(retContent.SkillIcon.guId) as Common.Resource.Texture;
						if (retContent.SkillIconImageId != null) {
							Graphics.LoadImage(retContent.SkillIconImageId);
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Description of the skill at the bracketed index, or an empty replacement when the
			// index or hero is missing.
			if (Regex.IsMatch(retStr, @"\\skilldes\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\skilldes\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					if (skillList.Count > index) {
						var skill = skillList[index];
						retStr = Regex.Replace(retStr, @"\\skilldes\[[0-9]+\]", skill.description, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skilldes\[[0-9]+\]", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skilldes\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Description of the skill at the row index.
			if (Regex.IsMatch(retStr, @"\\skilldes", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					if (skillList.Count > currentContetIndex) {
						var skill = skillList[currentContetIndex];
						retStr = Regex.Replace(retStr, @"\\skilldes", skill.description, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skilldes", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skilldes", "", RegexOptions.IgnoreCase);
				}
			}
			// HP cost of the skill at the bracketed index, written with ToString. A
			// \skillconsumptionhp tag without brackets is handled in the next branch.
			if (Regex.IsMatch(retStr, @"\\skillconsumptionhp\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\skillconsumptionhp\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					if (skillList.Count > index) {
						var skill = skillList[index];
						retStr = Regex.Replace(retStr, @"\\skillconsumptionhp\[[0-9]+\]", skill.ConsumptionHitpoint.ToString(), RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skillconsumptionhp\[[0-9]+\]", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skillconsumptionhp\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// HP cost of the row's skill. Missing data removes the tag.
			if (Regex.IsMatch(retStr, @"\\skillconsumptionhp", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					if (skillList.Count > currentContetIndex) {
						var skill = skillList[currentContetIndex];
						retStr = Regex.Replace(retStr, @"\\skillconsumptionhp", skill.ConsumptionHitpoint.ToString(), RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skillconsumptionhp", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skillconsumptionhp", "", RegexOptions.IgnoreCase);
				}
			}
			// MP cost of the skill at the bracketed index.
			if (Regex.IsMatch(retStr, @"\\skillconsumptionmp\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\skillconsumptionmp\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
					if (skillList.Count > index) {
						var skill = skillList[index];
						retStr = Regex.Replace(retStr, @"\\skillconsumptionmp\[[0-9]+\]", skill.ConsumptionMagicpoint.ToString(), RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skillconsumptionmp\[[0-9]+\]", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skillconsumptionmp\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// MP cost of the row's skill.
			if (Regex.IsMatch(retStr, @"\\skillconsumptionmp", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var skillList = player.skills;
					if (skillList.Count > currentContetIndex) {
						var skill = skillList[currentContetIndex];
						retStr = Regex.Replace(retStr, @"\\skillconsumptionmp", skill.ConsumptionMagicpoint.ToString(), RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\skillconsumptionmp", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\skillconsumptionmp", "", RegexOptions.IgnoreCase);
				}
			}
			// The \currentskill* tags read gameContent.Skill directly and remove their tag when it
			// is null.
			if (Regex.IsMatch(retStr, @"\\currentskillname", RegexOptions.IgnoreCase)) {
				var skill = gameContent?.Skill;
				if (skill != null) {
					retStr = Regex.Replace(retStr, @"\\currentskillname", skill.Name, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\currentskillname", "", RegexOptions.IgnoreCase);
				}
			}
			// Same icon lookup and load as \skillimage, using gameContent.Skill, then returns.
			if (Regex.IsMatch(retStr, @"\\currentskillimage", RegexOptions.IgnoreCase)) {
				var skill = gameContent?.Skill;
				if (skill != null) {
					retContent.SkillIcon = skill.Icon;
					retContent.SkillIconImageId = catalog.getItemFromGuid(retContent.SkillIcon.guId) as Common.Resource.Texture;
					if (retContent.SkillIconImageId != null) {
						Graphics.LoadImage(retContent.SkillIconImageId);
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Description of gameContent.Skill.
			if (Regex.IsMatch(retStr, @"\\currentskilldes", RegexOptions.IgnoreCase)) {
				var skill = gameContent?.Skill;
				if (skill != null) {
					retStr = Regex.Replace(retStr, @"\\currentskilldes", skill.description, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\currentskilldes", "", RegexOptions.IgnoreCase);
				}
			}
			// HP and MP cost tags for gameContent.Skill follow the same replace-or-remove pattern.
			if (Regex.IsMatch(retStr, @"\\currentskillconsumptionhp", RegexOptions.IgnoreCase)) {
				var skill = gameContent?.Skill;
				if (skill != null) {
					retStr = Regex.Replace(retStr, @"\\currentskillconsumptionhp", skill.ConsumptionHitpoint.ToString(), RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\currentskillconsumptionhp", "", RegexOptions.IgnoreCase);
				}
			}
			if (Regex.IsMatch(retStr, @"\\currentskillconsumptionmp", RegexOptions.IgnoreCase)) {
				var skill = gameContent?.Skill;
				if (skill != null) {
					retStr = Regex.Replace(retStr, @"\\currentskillconsumptionmp", skill.ConsumptionMagicpoint.ToString(), RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\currentskillconsumptionmp", "", RegexOptions.IgnoreCase);
				}
			}
			// Indexed equipment icon: the number picks a cell column on the equipment icon sprite
			// chosen in the game settings, always in row 0.
			if (Regex.IsMatch(retStr, @"\\equipicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				// This Match runs on the whole string, so the digits used are the first digit run
				// anywhere in the text, not necessarily those inside the tag's brackets.
				var index = System.Convert.ToInt32(Regex.Match(retStr, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				retContent.EquipmentIcon = new Common.Resource.Icon.Ref();
				// The index is cast to byte to fit Icon.Ref.x. For example, index 3 selects the
				// fourth cell.
				retContent.EquipmentIcon.x = (byte)index;
				retContent.EquipmentIcon.y = 0;
				retContent.EquipmentIconImageId = catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Common.Resource.Texture;
				// Only when the settings point at the common system_icon_mono texture is the
				// texture object from the catalog set to cell slicing, EQUIP_ICON_AMOUNT across
				// and 1 down, before loading. Other sprites keep their own slice settings.
				if (retContent.EquipmentIconImageId != null && catalog.getGameSettings().GraphicEquipIconsSprite == Common.Resource.Texture.GetCommonTextureGuid(Common.Resource.Texture.CommonTexture.system_icon_mono)) {
					retContent.EquipmentIconImageId.slice = Common.Resource.Texture.Slice.CELL;
					retContent.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
					retContent.EquipmentIconImageId.vsliceParam = 1;
				}
				if (retContent.EquipmentIconImageId != null) {
					Graphics.LoadImage(retContent.EquipmentIconImageId);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\equipicon", RegexOptions.IgnoreCase)) {
				// Row-to-cell table for the plain tag: row 0 uses cell 4, row 1 cell 3, row 2 cell
				// 2, row 3 cell 5, and rows 4 and 5 cell 0. Rows 6 and above set no icon, and
				// DrawText is cleared.
				int[] iconNo = { 4, 3, 2, 5, 0, 0 };
				if (iconNo.Length > currentContetIndex) {
					retContent.EquipmentIcon = new Common.Resource.Icon.Ref();
					retContent.EquipmentIcon.x = (byte)iconNo[currentContetIndex];
					retContent.EquipmentIcon.y = 0;
					retContent.EquipmentIconImageId = catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Common.Resource.Texture;
					if (retContent.EquipmentIconImageId != null && catalog.getGameSettings().GraphicEquipIconsSprite == Common.Resource.Texture.GetCommonTextureGuid(Common.Resource.Texture.CommonTexture.system_icon_mono)) {
						retContent.EquipmentIconImageId.slice = Common.Resource.Texture.Slice.CELL;
						retContent.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
						retContent.EquipmentIconImageId.vsliceParam = 1;
					}
					if (retContent.EquipmentIconImageId != null) {
						Graphics.LoadImage(retContent.EquipmentIconImageId);
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}




			// The bracket accepts a single digit from 0 to 5 only. Any other digit leaves the tag
			// for the plain \equipname branch, whose pattern also matches it.
			if (Regex.IsMatch(retStr, @"\\equipname\[[0-5]\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var equipments = player.equipments;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\equipname\[[0-5]\]", RegexOptions.IgnoreCase).Value, @"[0-5]", RegexOptions.IgnoreCase).Value);
					if (equipments.Length > index) {
						var equipItem = equipments[index];
						if (equipItem != null) {
							// An occupied slot shows the equipment's name and an empty slot shows
							// the glossary's "nothing" text. A slot index beyond the hero's
							// equipment array writes the literal "EquipNameX", and a missing hero
							// writes "EquipName".
							retStr = Regex.Replace(retStr, @"\\equipname\[[0-5]\]", equipItem.name, RegexOptions.IgnoreCase);
						} else {
							retStr = Regex.Replace(retStr, @"\\equipname\[[0-5]\]", catalog.getGameSettings().glossary.nothing, RegexOptions.IgnoreCase);
						}
					} else {
						retStr = Regex.Replace(retStr, @"\\equipname\[[0-5]\]", "EquipNameX", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\equipname\[[0-5]\]", "EquipName", RegexOptions.IgnoreCase);
				}
			}
			// Plain form: the row index is the equipment slot. Out-of-range rows and a missing
			// hero both show the literal "EquipName".
			if (Regex.IsMatch(retStr, @"\\equipname", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var equipments = player.equipments;
					if (equipments.Length > currentContetIndex) {
						var equipItem = equipments[currentContetIndex];
						if (equipItem != null) {
							retStr = Regex.Replace(retStr, @"\\equipname", equipItem.name, RegexOptions.IgnoreCase);
						} else {
							retStr = Regex.Replace(retStr, @"\\equipname", catalog.getGameSettings().glossary.nothing, RegexOptions.IgnoreCase);
						}
					} else {
						retStr = Regex.Replace(retStr, @"\\equipname", "EquipName", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\equipname", "EquipName", RegexOptions.IgnoreCase);
				}
			}
			// Unlike the other image tags, this one strips only the tag and keeps the rest of the
			// text as DrawText, so the label can draw beside the icon. If IsContentIncluded
			// reports nothing, the text is cleared after all.
			if (Regex.IsMatch(retStr, @"\\equipimage\[[0-5]\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var equipments = player.equipments;
					var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\equipimage\[[0-5]\]", RegexOptions.IgnoreCase).Value, @"[0-5]", RegexOptions.IgnoreCase).Value);
					if (equipments.Length > index) {
						SetEquipmentItemIconThumbnail(retContent, equipments[index]);
						retStr = Regex.Replace(retStr, @"\\equipimage\[[0-5]\]", "", RegexOptions.IgnoreCase);
						retContent.DrawText = retStr;
					} else {
						retStr = Regex.Replace(retStr, @"\\equipimage\[[0-5]\]", "EquipImage", RegexOptions.IgnoreCase);
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Row-indexed equipment icon, with the equipment entry passed even when the slot is
			// empty.
			if (Regex.IsMatch(retStr, @"\\equipimage", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Hero;
				if (player != null) {
					var equipments = player.equipments;
					if (equipments.Length > currentContetIndex) {
						SetEquipmentItemIconThumbnail(retContent, equipments[currentContetIndex]);
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}

			// The party's Casts collection of GUIDs controls which dictionary entries are
			// revealed. Cast entries whose GUID is not in it show "????" or clear the text,
			// depending on the tag.
			var dictionaryList = gameMain.data.party.Casts;
			if (Regex.IsMatch(retStr, @"\\dictionaryname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				// Every \dictionary* tag re-reads the catalog's filtered Cast list. Its order
				// defines what index n in a tag refers to.
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\dictionaryname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (castList.Count > index) {
					if (dictionaryList.Contains(castList[index].guId)) {
						var t = castList[index].Name;
						retStr = Regex.Replace(retStr, @"\\dictionaryname\[[0-9]+\]", t, RegexOptions.IgnoreCase);
					} else {
						// Known index but an unregistered cast shows "????". An index past the
						// cast list removes only the tag.
						retStr = Regex.Replace(retStr, @"\\dictionaryname\[[0-9]+\]", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\dictionaryname\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			if (Regex.IsMatch(retStr, @"\\dictionaryname", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				if (castList.Count > currentContetIndex) {
					if (dictionaryList.Contains(castList[currentContetIndex].guId)) {
						var t = castList[currentContetIndex].Name;
						retStr = Regex.Replace(retStr, @"\\dictionaryname", t, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\dictionaryname", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\dictionaryname", "", RegexOptions.IgnoreCase);
				}
			}
			// The description branches clear the whole string both when the index is out of range
			// and when the cast is unregistered, rather than showing "????".
			if (Regex.IsMatch(retStr, @"\\dictionarydes\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\dictionarydes\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (castList.Count > index && dictionaryList.Contains(castList[index].guId)) {
					var t = (castList[index] as Common.Rom.Cast).description;
					retStr = Regex.Replace(retStr, @"\\dictionarydes\[[0-9]+\]", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			if (Regex.IsMatch(retStr, @"\\dictionarydes", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var t = (castList[currentContetIndex] as Common.Rom.Cast).description;
					retStr = Regex.Replace(retStr, @"\\dictionarydes", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// [cast][limit] form: the first number picks the cast and the second caps how many
			// skill names are listed before "...". With no match the defaults stay at 0.
			if (Regex.IsMatch(retStr, @"\\dictionaryskillsname\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var indexList = Regex.Match(Regex.Match(retStr, @"\\dictionaryskillsName\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
				var castIndex = 0;
				var skillIndex = 0;
				if (indexList.Length > 2) {
					castIndex = System.Convert.ToInt32(indexList[0]);
					// The +1 makes skillIndex one more than the written cap. The collection loop
					// stops once it holds skillIndex + 1 entries, one more than it can print, and
					// that extra entry is what triggers the "...".
					skillIndex = System.Convert.ToInt32(indexList[1]) + 1;
				}

				if (castList.Count > castIndex && dictionaryList.Contains(castList[castIndex].guId)) {
					var hero = castList[castIndex] as Common.Rom.Cast;
					var skillTmpList = new List<Common.Rom.SkillInfo>();
					// Collects availableSkills in order, stopping once the list holds skillIndex +
					// 1 entries.
					foreach (Common.Rom.SkillInfo item in hero.availableSkills) {
						skillTmpList.Add(item);
						if (skillTmpList.Count > skillIndex) {
							break;
						}
					}
					var t = "";
					if(skillTmpList.Count > 0) {
						var needsComma = false;
						var skillCount = 0;
						// Skills that do not resolve in the catalog are skipped without a comma
						// and without counting. "..." is written at position skillIndex − 1,
						// provided every earlier entry resolved. Example: cap 2 (skillIndex 3)
						// with skills A, B, C, D gives "A,B..."; with only A and B it gives "A,B".
						for (var i = 0; i < skillTmpList.Count; ++i) {
							var itemCpy = catalog.getItemFromGuid(skillTmpList[i].skill);
							if (i == skillIndex - 1 && skillCount == i) {
								t += "...";
								break;
							}
							if (needsComma && itemCpy != null) {
								t += ",";
							}
							needsComma = false;
							if (itemCpy != null) {
								var textCpy = itemCpy.name;
								t += textCpy;
								needsComma = true;
								skillCount++;
							}
						}
					} else {
						// A cast with no available skills shows the glossary's "nothing" text.
						t += catalog.getGameSettings().glossary.nothing;
					}
					retStr = Regex.Replace(retStr, @"\\dictionaryskillsname\[[0-9]+\]\[[0-9]+\]", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Single-index form: the cast is the row and the bracket number is the cap, turned
			// into skillIndex the same way. Math.Max keeps it at least 0.
			if (Regex.IsMatch(retStr, @"\\dictionaryskillsname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var skillIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\dictionaryskillsname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
				skillIndex = System.Math.Max(0, skillIndex);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var hero = castList[currentContetIndex] as Common.Rom.Cast;
					var skillTmpList = new List<Common.Rom.SkillInfo>();
					foreach (Common.Rom.SkillInfo item in hero.availableSkills) {
						skillTmpList.Add(item);
						if (skillTmpList.Count > skillIndex) {
							break;
						}
					}
					var t = "";
					if (skillTmpList.Count > 0) {
						var needsComma = false;
						var skillCount = 0;
						for (var i = 0; i < skillTmpList.Count; ++i) {
							var itemCpy = catalog.getItemFromGuid(skillTmpList[i].skill);
							if (i == skillIndex - 1 && skillCount == i) {
								t += "...";
								break;
							}
							if (needsComma && itemCpy != null) {
								t += ",";
							}
							needsComma = false;
							if (itemCpy != null) {
								var textCpy = itemCpy.name;
								t += textCpy;
								needsComma = true;
								skillCount++;
							}
						}
					} else {
						t += catalog.getGameSettings().glossary.nothing;
					}
					retStr = Regex.Replace(retStr, @"\\dictionaryskillsname\[[0-9]+\]", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Plain form with a fixed cap: up to five skills are collected, and "..." replaces the
			// fourth when the first three all resolved. Example: A, B, C, D gives "A,B,C..."; A,
			// B, C gives "A,B,C".
			if (Regex.IsMatch(retStr, @"\\dictionaryskillsname", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var hero = castList[currentContetIndex] as Common.Rom.Cast;
					var skillTmpList = new List<Common.Rom.SkillInfo>();
					foreach (Common.Rom.SkillInfo item in hero.availableSkills) {
						skillTmpList.Add(item);
						if (skillTmpList.Count > 4) {
							break;
						}
					}
					var t = "";
					if (skillTmpList.Count > 0) {
						var needsComma = false;
						var skillCount = 0;
						for (var i = 0; i < skillTmpList.Count; i++) {
							var itemCpy = catalog.getItemFromGuid(skillTmpList[i].skill);
							if (i == 3 && skillCount == i) {
								t += "...";
								break;
							}
							if (needsComma && itemCpy != null) {
								t += ",";
							}
							needsComma = false;
							if (itemCpy != null) {
								var textCpy = itemCpy.name;
								t += textCpy;
								needsComma = true;
								skillCount++;
							}
						}
					} else {
						t += catalog.getGameSettings().glossary.nothing;
					}
					retStr = Regex.Replace(retStr, @"\\dictionaryskillsname", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Drop-item list for [cast][limit], built like the skill list, with the cap handled
			// through the same +1.
			if (Regex.IsMatch(retStr, @"\\dictionaryitemsname\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var indexList = Regex.Match(Regex.Match(retStr, @"\\dictionaryitemsname\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
				var castIndex = 0;
				var itemIndex = 0;
				if (indexList.Length > 2) {
					castIndex = System.Convert.ToInt32(indexList[0]);
					itemIndex = System.Convert.ToInt32(indexList[1]) + 1;
				}

				if (castList.Count > castIndex && dictionaryList.Contains(castList[castIndex].guId)) {
					var hero = castList[castIndex] as Common.Rom.Cast;
					var itemTmpList = new List<Common.Rom.DropInfo>();
					// Drops whose item GUID does not resolve are skipped at collection time. Every
					// collected entry therefore resolves, itemCount always equals i, and the "..."
					// check depends only on the position.
					foreach (Common.Rom.DropInfo item in hero.dropItems) {
						if (catalog.getItemFromGuid(item.item) != null) {
							itemTmpList.Add(item);
							if (itemTmpList.Count > itemIndex) {
								break;
							}
						}
					}
					var t = "";
					if (itemTmpList.Count > 0) {
						var needsComma = false;
						var itemCount = 0;
						for (var i = 0; i < itemTmpList.Count; ++i) {
							var itemCpy = catalog.getItemFromGuid(itemTmpList[i].item);
							if (i == itemIndex - 1 && itemCount == i) {
								t += "...";
								break;
							}
							if (needsComma && itemCpy != null) {
								t += ",";
							}
							needsComma = false;
							if (itemCpy != null) {
								var textCpy = itemCpy.name;
								t += textCpy;
								needsComma = true;
								itemCount++;
							}
						}
					} else {
						t += catalog.getGameSettings().glossary.nothing;
					}
					retStr = Regex.Replace(retStr, @"\\dictionaryitemsname\[[0-9]+\]\[[0-9]+\]", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Single-index drop list for the row's cast, with the bracket number as the cap.
			if (Regex.IsMatch(retStr, @"\\dictionaryitemsname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var itemIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\dictionaryitemsname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
				itemIndex = System.Math.Max(0, itemIndex);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var hero = castList[currentContetIndex] as Common.Rom.Cast;
					var itemTmpList = new List<Common.Rom.DropInfo>();
					foreach (Common.Rom.DropInfo item in hero.dropItems) {
						if (catalog.getItemFromGuid(item.item) != null) {
							itemTmpList.Add(item);
							if (itemTmpList.Count > itemIndex) {
								break;
							}
						}
					}
					var t = "";
					if (itemTmpList.Count > 0) {
						var needsComma = false;
						var itemCount = 0;
						for (var i = 0; i < itemTmpList.Count; ++i) {
							var itemCpy = catalog.getItemFromGuid(itemTmpList[i].item);
							if (i == itemIndex - 1 && itemCount == i) {
								t += "...";
								break;
							}
							if (needsComma && itemCpy != null) {
								t += ",";
							}
							needsComma = false;
							if (itemCpy != null) {
								var textCpy = itemCpy.name;
								t += textCpy;
								needsComma = true;
								itemCount++;
							}
						}
					} else {
						t += catalog.getGameSettings().glossary.nothing;
					}
					retStr = Regex.Replace(retStr, @"\\dictionaryitemsname\[[0-9]+\]", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Plain drop list: up to five resolvable drops are collected, three names are printed,
			// and "..." follows when a fourth exists.
			if (Regex.IsMatch(retStr, @"\\dictionaryitemsname", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var hero = castList[currentContetIndex] as Common.Rom.Cast;
					var itemTmpList = new List<Common.Rom.DropInfo>();
					foreach (Common.Rom.DropInfo item in hero.dropItems) {
						if (catalog.getItemFromGuid(item.item) != null) {
							itemTmpList.Add(item);
							if (itemTmpList.Count > 4) {
								break;
							}
						}
					}
					var t = "";
					if (itemTmpList.Count > 0) {
						var needsComma = false;
						var itemCount = 0;
						for (var i = 0; i < itemTmpList.Count; ++i) {
							var itemCpy = catalog.getItemFromGuid(itemTmpList[i].item);
							if (i == 3 && itemCount == i) {
								t += "...";
								break;
							}
							if (needsComma && itemCpy != null) {
								t += ",";
							}
							needsComma = false;
							if (itemCpy != null) {
								var textCpy = itemCpy.name;
								t += textCpy;
								needsComma = true;
								itemCount++;
							}
						}
					} else {
						t += catalog.getGameSettings().glossary.nothing;
					}
					retStr = Regex.Replace(retStr, @"\\dictionaryitemsname", t, RegexOptions.IgnoreCase);
				} else {
					retStr = "";
				}
			}
			// Icon for the cast at an explicit index, drawn only if the cast is registered.
			// SetPartyIconThumbnail reports through its bool result whether an icon was set.
			if (Regex.IsMatch(retStr, @"\\dictionaryimageicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\dictionaryimageicon\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (castList.Count > index && dictionaryList.Contains(castList[index].guId)) {
					var hero = castList[index] as Common.Rom.Cast;
					if (!SetPartyIconThumbnail(retContent, hero)) {
						retStr = Regex.Replace(retStr, @"\\\\dictionaryimageicon\[[0-9]+\]", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\\\dictionaryimageicon\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Row-indexed cast icon. When the cast is unregistered or no icon was set, the tag is
			// removed and, with nothing visual, DrawText is cleared.
			if (Regex.IsMatch(retStr, @"\\dictionaryimageicon", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var hero = castList[currentContetIndex] as Common.Rom.Cast;
					if (!SetPartyIconThumbnail(retContent, hero)) {
						retStr = Regex.Replace(retStr, @"\\dictionaryimageicon", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\dictionaryimageicon", "", RegexOptions.IgnoreCase);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Full cast thumbnail by explicit index, for registered casts only.
			if (Regex.IsMatch(retStr, @"\\dictionaryimage\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\dictionaryimage\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (castList.Count > index && dictionaryList.Contains(castList[index].guId)) {
					var hero = castList[index] as Common.Rom.Cast;
					SetPartyThumbnail(retContent, hero);
				} else {
					retStr = Regex.Replace(retStr, @"\\dictionaryimage\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Row-indexed cast thumbnail, under the same registration rule.
			if (Regex.IsMatch(retStr, @"\\dictionaryimage", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var hero = castList[currentContetIndex] as Common.Rom.Cast;
					SetPartyThumbnail(retContent, hero);
				} else {
					retStr = Regex.Replace(retStr, @"\\dictionaryimage", "", RegexOptions.IgnoreCase);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Cast stats come from the catalog Cast, not a live character, so several entries are
			// derived. Current HP and MP are max − 1, entry 10 is EXP / 2 (integer division),
			// attack, element and defense are stat + 10, and 14–16 are fixed at 100. Example: HP
			// 50 and EXP 31 give 50, 49 and 15.
			if (Regex.IsMatch(retStr, @"\\dictionarystatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				var indexList = Regex.Match(Regex.Match(retStr, @"\\dictionarystatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
				var castIndex = 0;
				if (indexList.Length > 2) {
					castIndex = System.Convert.ToInt32(indexList[0]);
				}

				if (castList.Count > castIndex && dictionaryList.Contains(castList[castIndex].guId)) {
					var hero = castList[castIndex] as Common.Rom.Cast;
					var t = new int[] {
						hero.Level,
						hero.HP,
						hero.HP - 1,
						hero.MP,
						hero.MP -1,
						hero.Power,
						hero.Vitality,
						hero.Magic,
						hero.Speed,
						hero.EXP,
						hero.EXP / 2,
						hero.Power + 10,
						hero.magic + 10,
						hero.Vitality + 10,
						100,
						100,
						100
					};

					// The cast index stays a wildcard, so the stat index alone decides which table
					// entry each tag gets.
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\dictionarystatus\[[0-9]+\]\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Single-index cast stats for the row's cast. Unregistered or out-of-range casts clear
			// the whole string.
			if (Regex.IsMatch(retStr, @"\\dictionarystatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var castList = catalog.getFilteredItemList(typeof(Common.Rom.Cast), true);
				if (castList.Count > currentContetIndex && dictionaryList.Contains(castList[currentContetIndex].guId)) {
					var hero = castList[currentContetIndex] as Common.Rom.Cast;
					var t = new int[] {
						hero.Level,
						hero.HP,
						hero.HP - 1,
						hero.MP,
						hero.MP -1,
						hero.Power,
						hero.Vitality,
						hero.Magic,
						hero.Speed,
						hero.EXP,
						hero.EXP / 2,
						hero.Power + 10,
						hero.magic + 10,
						hero.Vitality + 10,
						100,
						100,
						100
					};
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\dictionarystatus\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// The \currentdictionary* family reads gameContent.Cast. A null cast clears the whole
			// string, and an unregistered one shows "????".
			if (Regex.IsMatch(retStr, @"\\currentdictionaryname", RegexOptions.IgnoreCase)) {

				var hero = gameContent.Cast;
				if (hero != null) {
					if (dictionaryList.Contains(hero.guId)) {
						var t = hero.Name;
						retStr = Regex.Replace(retStr, @"\\currentdictionaryname", t, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentdictionaryname", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Description of gameContent's cast, under the same null and registration rules as the
			// name.
			if (Regex.IsMatch(retStr, @"\\currentdictionarydes", RegexOptions.IgnoreCase)) {
				var hero = gameContent.Cast;
				if (hero != null) {
					if (dictionaryList.Contains(hero.guId)) {
						var t = hero.description;
						retStr = Regex.Replace(retStr, @"\\currentdictionarydes", t, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentdictionarydes", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// The bracket number is the list cap. Max(0, n) + 1 converts it to the skillIndex
			// convention used above, so [2] lists two names before "...".
			if (Regex.IsMatch(retStr, @"\\currentdictionaryskillsname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var skillIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\currentdictionaryskillsname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				skillIndex = System.Math.Max(0, skillIndex) + 1;

				var hero = gameContent.Cast;
				if (hero != null) {
					if (dictionaryList.Contains(hero.guId)) {
						var skillTmpList = new List<Common.Rom.SkillInfo>();
						foreach (Common.Rom.SkillInfo item in hero.availableSkills) {
							skillTmpList.Add(item);
							if (skillTmpList.Count > skillIndex) {
								break;
							}
						}
						var t = "";
						if (skillTmpList.Count > 0) {
							var needsComma = false;
							var skillCount = 0;
							for (var i = 0; i < skillTmpList.Count; ++i) {
								var itemCpy = catalog.getItemFromGuid(skillTmpList[i].skill);
								if (i == skillIndex - 1 && skillCount == i) {
									t += "...";
									break;
								}
								if (needsComma && itemCpy != null) {
									t += ",";
								}
								needsComma = false;
								if (itemCpy != null) {
									var textCpy = itemCpy.name;
									t += textCpy;
									needsComma = true;
									skillCount++;
								}
							}
						} else {
							t += catalog.getGameSettings().glossary.nothing;
						}
						retStr = Regex.Replace(retStr, @"\\currentdictionaryskillsname\[[0-9]+\]", t, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentdictionaryskillsname\[[0-9]+\]", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Plain current-cast skill list with the fixed cap of three names, as in the plain
			// \dictionaryskillsname branch.
			if (Regex.IsMatch(retStr, @"\\currentdictionaryskillsname", RegexOptions.IgnoreCase)) {
				var hero = gameContent.Cast;
				if (hero != null) {
					if (dictionaryList.Contains(hero.guId)) {
						var skillTmpList = new List<Common.Rom.SkillInfo>();
						foreach (Common.Rom.SkillInfo item in hero.availableSkills) {
							skillTmpList.Add(item);
							if (skillTmpList.Count > 4) {
								break;
							}
						}
						var t = "";
						if (skillTmpList.Count > 0) {
							var needsComma = false;
							var skillCount = 0;
							for (var i = 0; i < skillTmpList.Count; i++) {
								var itemCpy = catalog.getItemFromGuid(skillTmpList[i].skill);
								if (i == 3 && skillCount == i) {
									t += "...";
									break;
								}
								if (needsComma && itemCpy != null) {
									t += ",";
								}
								needsComma = false;
								if (itemCpy != null) {
									var textCpy = itemCpy.name;
									t += textCpy;
									needsComma = true;
									skillCount++;
								}
							}
						} else {
							t += catalog.getGameSettings().glossary.nothing;
						}
						retStr = Regex.Replace(retStr, @"\\currentdictionaryskillsname", t, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentdictionaryskillsname", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Drop list for gameContent's cast with a bracketed cap.
			if (Regex.IsMatch(retStr, @"\\currentdictionaryitemsname\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var itemIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\currentdictionaryitemsname\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value) + 1;
				itemIndex = System.Math.Max(0, itemIndex);
				var hero = gameContent.Cast;
				if (hero != null) {
					if (dictionaryList.Contains(hero.guId)) {
						var itemTmpList = new List<Common.Rom.DropInfo>();
						foreach (Common.Rom.DropInfo item in hero.dropItems) {
							if (catalog.getItemFromGuid(item.item) != null) {
								itemTmpList.Add(item);
								if (itemTmpList.Count > itemIndex) {
									break;
								}
							}
						}
						var t = "";
						if (itemTmpList.Count > 0) {
							var needsComma = false;
							var itemCount = 0;
							for (var i = 0; i < itemTmpList.Count; ++i) {
								var itemCpy = catalog.getItemFromGuid(itemTmpList[i].item);
								if (i == itemIndex - 1 && itemCount == i) {
									t += "...";
									break;
								}
								if (needsComma && itemCpy != null) {
									t += ",";
								}
								needsComma = false;
								if (itemCpy != null) {
									var textCpy = itemCpy.name;
									t += textCpy;
									needsComma = true;
									itemCount++;
								}
							}
						} else {
							t += catalog.getGameSettings().glossary.nothing;
						}
						retStr = Regex.Replace(retStr, @"\\currentdictionaryitemsname\[[0-9]+\]", t, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentdictionaryitemsname\[[0-9]+\]", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Plain drop list for gameContent's cast, three names and then "...".
			if (Regex.IsMatch(retStr, @"\\currentdictionaryitemsname", RegexOptions.IgnoreCase)) {
				var hero = gameContent.Cast;
				if (hero != null) {
					if (dictionaryList.Contains(hero.guId)) {
						var itemTmpList = new List<Common.Rom.DropInfo>();
						foreach (Common.Rom.DropInfo item in hero.dropItems) {
							if (catalog.getItemFromGuid(item.item) != null) {
								itemTmpList.Add(item);
								if (itemTmpList.Count > 4) {
									break;
								}
							}
						}
						var t = "";
						if (itemTmpList.Count > 0) {
							var needsComma = false;
							var itemCount = 0;
							for (var i = 0; i < itemTmpList.Count; ++i) {
								var itemCpy = catalog.getItemFromGuid(itemTmpList[i].item);
								if (i == 3 && itemCount == i) {
									t += "...";
									break;
								}
								if (needsComma && itemCpy != null) {
									t += ",";
								}
								needsComma = false;
								if (itemCpy != null) {
									var textCpy = itemCpy.name;
									t += textCpy;
									needsComma = true;
									itemCount++;
								}
							}
						} else {
							t += catalog.getGameSettings().glossary.nothing;
						}
						retStr = Regex.Replace(retStr, @"\\currentdictionaryitemsname", t, RegexOptions.IgnoreCase);
					} else {
						retStr = Regex.Replace(retStr, @"\\currentdictionaryitemsname", "????", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
			}
			// Icon for gameContent's cast when it is registered. Otherwise the string is cleared
			// and, with nothing visual, DrawText becomes "".
			if (Regex.IsMatch(retStr, @"\\currentdictionaryimageicon", RegexOptions.IgnoreCase)) {
				var hero = gameContent.Cast;
				if (hero != null && dictionaryList.Contains(hero.guId)) {
					if (!SetPartyIconThumbnail(retContent, hero)) {
						retStr = Regex.Replace(retStr, @"\\currentdictionaryimageicon", "", RegexOptions.IgnoreCase);
					}
				} else {
					retStr = "";
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Thumbnail for gameContent's cast, with the same registration rule.
			if (Regex.IsMatch(retStr, @"\\currentdictionaryimage", RegexOptions.IgnoreCase)) {
				var hero = gameContent.Cast;
				if (hero != null && dictionaryList.Contains(hero.guId)) {
					SetPartyThumbnail(retContent, hero);
				} else {
					retStr = "";
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Uses the same derived table as \dictionarystatus. Registration is checked per tag
			// inside the loop, so an unregistered cast turns every stat tag into "????".
			if (Regex.IsMatch(retStr, @"\\currentdictionarystatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var hero = gameContent.Cast;
				if (hero != null) {
					var t = new int[] {
					hero.Level,
					hero.HP,
					hero.HP - 1,
					hero.MP,
					hero.MP -1,
					hero.Power,
					hero.Vitality,
					hero.Magic,
					hero.Speed,
					hero.EXP,
					hero.EXP / 2,
					hero.Power + 10,
					hero.magic + 10,
					hero.Vitality + 10,
					100,
					100,
					100
					};
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\currentdictionarystatus\[" + j.ToString() + @"\]";
						if (dictionaryList.Contains(hero.guId)) {
							retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
						} else {
							retStr = Regex.Replace(retStr, target, "????", RegexOptions.IgnoreCase);
						}
					}
				} else {
					retStr = "";
				}
			}

			// The \reserve* family mirrors \party* but reads the party's Reserves list, with icons
			// and thumbnails set through the reserve-specific setters.
			var reserveList = gameMain.data.party.Reserves;
			// An explicit reserve index past the list removes only the tag.
			if (Regex.IsMatch(retStr, @"\\reservename\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\reservename\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (reserveList.Count > index) {
					var t = gameMain.data.party.getHeroName(reserveList[index].rom.guId);
					retStr = Regex.Replace(retStr, @"\\reservename\[[0-9]+\]", t, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\reservename\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// The row index picks the reserve member.
			if (Regex.IsMatch(retStr, @"\\reservename", RegexOptions.IgnoreCase)) {
				if (reserveList.Count > currentContetIndex) {
					var t = gameMain.data.party.getHeroName(reserveList[currentContetIndex].rom.guId);
					retStr = Regex.Replace(retStr, @"\\reservename", t, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\reservename", "", RegexOptions.IgnoreCase);
				}
			}
			// Indexed reserve icon, tested before the plain icon and image forms that match its
			// start.
			if (Regex.IsMatch(retStr, @"\\reserveimageicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\reserveimageicon\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (reserveList.Count > index) {
					var player = reserveList[index];
					SetReserveIconThumbnail(retContent, player.rom);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\reserveimageicon", RegexOptions.IgnoreCase)) {
				if (reserveList.Count > currentContetIndex) {
					var player = reserveList[currentContetIndex];
					SetReserveIconThumbnail(retContent, player.rom);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Passes the reserve's list position to SetReserveThumbnail.
			if (Regex.IsMatch(retStr, @"\\reserveimage\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\reserveimage\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (reserveList.Count > index) {
					SetReserveThumbnail(retContent, index);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\reserveimage", RegexOptions.IgnoreCase)) {
				if (gameMain.data.party.Reserves.Count > currentContetIndex) {
					SetReserveThumbnail(retContent, currentContetIndex);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Two-index reserve stats, parsed as in the "[2][5]" example and filled from the
			// 17-value table.
			if (Regex.IsMatch(retStr, @"\\reservestatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var indexStr = Regex.Match(Regex.Match(retStr, @"\\reservestatus\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
				var index = -1;
				if (indexStr.Length > 2) {
					index = System.Convert.ToInt32(indexStr[0]);
				}

				if (index > -1 && reserveList.Count > index) {
					var player = reserveList[index];
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};

					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\reservestatus\[[0-9]+\]\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\reservestatus\[[0-9]+\]\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Single-index reserve stats for the row's reserve member.
			if (Regex.IsMatch(retStr, @"\\reservestatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				if (reserveList.Count > currentContetIndex) {
					var player = reserveList[currentContetIndex];
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\reservestatus\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\reservestatus\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Icon of the first catalog-order condition held by the reserve member at the explicit
			// index.
			if (Regex.IsMatch(retStr, @"\\reserveconditionicon\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\reserveconditionicon\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (reserveList.Count > index) {
					var player = reserveList[index];
					if (player.conditionInfoDic.Count > 0) {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								SetConditionIconThumbnail(retContent, item);
								break;
							}
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\reserveconditionicon", RegexOptions.IgnoreCase)) {
				var players = reserveList;
				// Same clamp as \partyconditionicon: rows past the end reuse the last reserve
				// member, and an empty list ends with index 0 and no icon.
				currentContetIndex = System.Math.Min(currentContetIndex, players.Count - 1);
				currentContetIndex = System.Math.Max(0, currentContetIndex);
				if (players.Count > currentContetIndex) {
					var player = players[currentContetIndex];
					if (player.conditionInfoDic.Count > 0) {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								SetConditionIconThumbnail(retContent, item);
								break;
							}
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Reserve condition name: "normal" with none, the first catalog-order condition
			// otherwise, and tag removal for a missing member.
			if (Regex.IsMatch(retStr, @"\\reservecondition\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var index = System.Convert.ToInt32(Regex.Match(Regex.Match(retStr, @"\\reservecondition\[[0-9]+\]", RegexOptions.IgnoreCase).Value, @"[0-9]+", RegexOptions.IgnoreCase).Value);
				if (reserveList.Count > index) {
					var player = reserveList[index];
					if (player.conditionInfoDic.Count == 0) {
						retStr = Regex.Replace(retStr, @"\\reservecondition\[[0-9]+\]", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
					} else {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								retStr = Regex.Replace(retStr, @"\\reservecondition\[[0-9]+\]", item.name, RegexOptions.IgnoreCase);
								break;
							}
						}
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\reservecondition\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Row-indexed reserve condition name, without clamping.
			if (Regex.IsMatch(retStr, @"\\reservecondition", RegexOptions.IgnoreCase)) {
				var players = reserveList;
				if (players.Count > currentContetIndex) {
					var player = players[currentContetIndex];
					if (player.conditionInfoDic.Count == 0) {
						retStr = Regex.Replace(retStr, @"\\reservecondition", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
					} else {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								retStr = Regex.Replace(retStr, @"\\reservecondition", item.name, RegexOptions.IgnoreCase);
								break;
							}
						}
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\reservecondition", "", RegexOptions.IgnoreCase);
				}
			}

			// The \currentreserve* tags use gameContent.Reserve, with names from the live party's
			// getHeroName.
			if (Regex.IsMatch(retStr, @"\\currentreservename", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Reserve;
				if (player != null) {
					var t = gameMain.data.party.getHeroName(player.rom.guId);
					retStr = Regex.Replace(retStr, @"\\currentreservename", t, RegexOptions.IgnoreCase);
				} else {
					retStr = Regex.Replace(retStr, @"\\currentreservename", "", RegexOptions.IgnoreCase);
				}
			}
			if (Regex.IsMatch(retStr, @"\\currentreserveimageicon", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Reserve;
				if (player != null) {
					SetReserveIconThumbnail(retContent, player.rom);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Finds the reserve's position by reference equality in Reserves, and sets the
			// thumbnail only for a non-null reserve.
			if (Regex.IsMatch(retStr, @"\\currentreserveimage", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Reserve;
				var index = -1;
				for (var i = 0; i < gameMain.data.party.Reserves.Count; ++i) {
					if (player == gameMain.data.party.Reserves[i]) {
						index = i;
						break;
					}
				}
				if (player != null) {
					SetReserveThumbnail(retContent, index);
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Stats for gameContent's reserve from the 17-value table. A null reserve removes the
			// tags.
			if (Regex.IsMatch(retStr, @"\\currentreservestatus\[[0-9]+\]", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Reserve;
				if (player != null) {
					var t = new int[] {
						player.level,
						player.maxHitpoint,
						player.hitpoint,
						player.maxMagicpoint,
						player.magicpoint,
						player.power,
						player.vitality,
						player.magic,
						player.speed,
						player.exp,
						Common.GameData.Party.GetExp(player.rom.levelGrowthRate, player.level - 1) - player.exp,
						player.power + player.attackBase,
						player.elementAttack,
						player.vitality + player.defenseBase,
						System.Math.Min(100, player.dexterityBase),
						System.Math.Min(100, player.evasionBase),
						System.Math.Min(100, player.critical)
					};
					for (var j = 0; j < t.Length; ++j) {
						var target = @"\\currentreservestatus\[" + j.ToString() + @"\]";
						retStr = Regex.Replace(retStr, target, t[j].ToString(), RegexOptions.IgnoreCase);
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\currentreservestatus\[[0-9]+\]", "", RegexOptions.IgnoreCase);
				}
			}
			// Icon of the first catalog-order condition held by gameContent's reserve.
			if (Regex.IsMatch(retStr, @"\\currentreserveconditionicon", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Reserve;
				if (player != null && player.conditionInfoDic.Count > 0) {
					foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
						if (player.conditionInfoDic.ContainsKey(item.guId)) {
							SetConditionIconThumbnail(retContent, item);
							break;
						}
					}
				}
				if (!retContent.IsContentIncluded()) {
					retContent.DrawText = "";
				}
				return retContent;
			}
			// Condition name for gameContent's reserve, following the same
			// normal-or-first-condition rule.
			if (Regex.IsMatch(retStr, @"\\currentreservecondition", RegexOptions.IgnoreCase)) {
				var player = gameContent?.Reserve;
				if (player != null) {
					if (player.conditionInfoDic.Count == 0) {
						retStr = Regex.Replace(retStr, @"\\currentreservecondition", catalog.getGameSettings().glossary.normal, RegexOptions.IgnoreCase);
					} else {
						foreach (Common.Rom.Condition item in Common.Catalog.sInstance.getFilteredItemList(typeof(Common.Rom.Condition), true)) {
							if (player.conditionInfoDic.ContainsKey(item.guId)) {
								retStr = Regex.Replace(retStr, @"\\currentreservecondition", item.name, RegexOptions.IgnoreCase);
								break;
							}
						}
					}
				} else {
					retStr = Regex.Replace(retStr, @"\\currentreservecondition", "", RegexOptions.IgnoreCase);
				}
			}

			// DrawText is written only when at least one tag changed the string, including when a
			// branch blanked it. Text without tags leaves DrawText as RenderContent initialises
			// it.
			if (retStr != text) {
				retContent.DrawText = retStr;
			}
			
			return retContent;
		}
		/// <summary>
		/// Lighter pass over the same text: only \map, \time and \money are replaced. A \mappreview
		/// tag returns an empty RenderContent, so no MapRenderer and no text are produced.
		/// </summary>
		internal override RenderContent CreateUpdateItem(string text, AbstractRenderObject.GameContent gameContent) {
			RenderContent retContent = new RenderContent();

			if (text == null) {
				return retContent;
			}

			string retStr = text;
			// Checked before \map for the same prefix reason as in Create.
			if (Regex.IsMatch(retStr, @"\\mappreview", RegexOptions.IgnoreCase)) {
				retStr = Regex.Replace(retStr, @"\\mappreview", "", RegexOptions.IgnoreCase);
				return retContent;
			}
			if (Regex.IsMatch(retStr, @"\\map", RegexOptions.IgnoreCase)) {
				var t = gameMain?.mapScene?.map?.name ?? "Map Name";
				retStr = Regex.Replace(retStr, @"\\map", t, RegexOptions.IgnoreCase);
			}
			if (Regex.IsMatch(retStr, @"\\time", RegexOptions.IgnoreCase)) {
				var time = gameMain?.data.system.GetPlayTime() ?? "";
				retStr = Regex.Replace(retStr, @"\\time", time, RegexOptions.IgnoreCase);
			}
			if (Regex.IsMatch(retStr, @"\\money", RegexOptions.IgnoreCase)) {
				var param = gameMain?.data.party.GetMoney().ToString() ?? "";
				retStr = Regex.Replace(retStr, @"\\money", param, RegexOptions.IgnoreCase);
			}

			// As in Create, DrawText is set only when a replacement changed the string.
			if (retStr != text) {
				retContent.DrawText = retStr;
			}

			return retContent;
		}
	}
}
