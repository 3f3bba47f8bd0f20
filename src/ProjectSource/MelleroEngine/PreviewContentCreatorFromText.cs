/*
 * Expands backslash tokens in a text template, such as \title, \partyname[2] or
 * \dictionarystatus[0][1], into names, descriptions, numbers or images taken from catalog
 * definitions, and packs the outcome into a RenderContent. Create tests each token in a fixed
 * order with case-insensitive regexes and rewrites one shared working string as it goes. Image,
 * icon and map tokens attach graphics to the RenderContent and usually return at once, while text
 * tokens fall through to the next check. Entries are picked in one of three ways: by a bracketed
 * index, by the first catalog entry, or by a row position built from ContentIndex,
 * OnePageContenAmount and ContetnPage, which clamping branches narrow in place. When a catalog
 * list is empty or an index cannot be served, the token is replaced by a fixed literal word.
 * CreateUpdateItem looks only for \map, \time and \money and takes the live map name, play time
 * and money from gameMain.
 */
using System;
using System.Collections.Generic;

namespace Mellero.Engine
{
    /// <summary>
    /// Text-to-RenderContent creator whose Create override fills tokens from the catalog's Cast,
    /// Condition, NItem and NSkill definitions and from the game settings. The members gameMain,
    /// catalog, specialTextRenderer, ContentIndex, OnePageContenAmount and ContetnPage that it
    /// reads come from AbstractContentCreatorFromText.
    /// </summary>
    internal class PreviewContentCreatorFromText : AbstractContentCreatorFromText
    {
        /// <summary>
        /// Horizontal cell count given to the equipment icon texture when that texture is the
        /// LUNAR_EQUIP common texture. It matches the six equipment slots that the \equipicon,
        /// \equipname and \equipimage branches index.
        /// </summary>
        const int EQUIP_ICON_AMOUNT = 6;
        /// <summary>
        /// Private parameterless constructor, so every instance has to come through the
        /// argument-taking constructor and the base class always receives its game, catalog and
        /// renderer references.
        /// </summary>
        private PreviewContentCreatorFromText()
        {
        }
        /// <summary>
        /// Passes every argument unchanged to the base constructor and adds no state of its own;
        /// Create reads the resulting base members afterwards.
        /// </summary>
        internal PreviewContentCreatorFromText(GameMain gameMain, Mellero.Common.Catalog catalog, int contentIndex, int page, SpecialTextRenderer specialTextRenderer) :
            base(gameMain, catalog, contentIndex, page, specialTextRenderer)
        {
        }
        /// <summary>
        /// Runs the token checks top to bottom on one working copy of text. The order matters
        /// because many patterns are prefixes of others, for example \map of \mappreview,
        /// \partyimage of \partyimageicon and \partystatus[n] of \partystatus[n][m], so the longer
        /// or indexed form is tested before the shorter one. Most graphic tokens end the call
        /// early, which leaves any text tokens further down the list unexpanded. The gameContent
        /// argument is not read here.
        /// </summary>
        internal override RenderContent Create(string text, AbstractRenderObject.GameContent gameContent)
        {
            // Fresh result object. The null-text path returns it untouched, and every later return
            // hands back this same instance with whatever graphic or DrawText the branch set.
            RenderContent renderContent = new RenderContent();
            // A null template yields an empty RenderContent instead of reaching the regex calls
            // below, which would throw on a null input.
            if (text == null)
            {
                return renderContent;
            }
            // Absolute row position of this entry. For example, ContentIndex 2 on ContetnPage 1
            // with OnePageContenAmount 4 gives 2 + 4 x 1 = 6. Unindexed tokens such as \partyname
            // and \itemname use it, and each of their branches clamps it in place against its own
            // list. So a text with \partyname over 3 casts turns 6 into 2, and any later \itemname
            // in the same text then starts from 2, not 6.
            int nowI = ContentIndex + OnePageContenAmount * ContetnPage;
            // Working copy that each branch rewrites. The original text is kept for the final
            // comparison that decides whether DrawText is set.
            string resultText = text;
            // In the verbatim pattern \\title the regex sees an escaped backslash, so it matches a
            // literal backslash followed by title, in any letter case. IsMatch guards the Replace,
            // which swaps every occurrence for the game name from the catalog settings.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\title", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\title", catalog.getGameSettings().name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // The \title check cannot fire inside \subtitle, because the title pattern needs the
            // backslash directly before title. The subtitle comes from the meta block of the same
            // game settings.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\subtitle", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\subtitle", catalog.getGameSettings().meta.subTitle, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // Tested before \map because the \map pattern also matches the first four letters of
            // \mappreview.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\mappreview", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // The map renderer takes its render property and its parent from the special text
                // renderer that owns this content, and is anchored at MenuItem.Origin.CENTER.
                var rp = specialTextRenderer.CreateRenderProperty();
                renderContent.MapRenderer = new MapRenderer(gameMain, catalog, specialTextRenderer.Parent, rp, Mellero.Common.Rom.MenuSettings.MenuItem.Origin.CENTER, true);
                // Returns with only MapRenderer set. DrawText stays unset, so anything replaced
                // above, such as a \title, is not carried into the result.
                return renderContent;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\map", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Create fills \map with the fixed text Map Name; the live map name is looked up
                // only in CreateUpdateItem.
                string mapName = "Map Name";
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\map", mapName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // This check does not match \savetime or \currentsavetime, since the pattern needs the
            // backslash right before time.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\time", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // With no gameMain, the null-conditional chain yields null and the token becomes
                // an empty string.
                string playTimeText = gameMain?.data.system.GetPlayTime() ?? string.Empty;
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\time", playTimeText, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\money", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Same null handling as \time: without gameMain the money token becomes an empty
                // string; otherwise GetMoney's value is written in its default ToString form.
                string moneyText = gameMain?.data.party.GetMoney().ToString() ?? string.Empty;
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\money", moneyText, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // \savemap, \savedate and \savetime each become fixed text. The matching current-save
            // tokens further down use the same three texts.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savemap", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                string mapName = "Save Map Name";
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savemap", mapName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savedate", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savedate", "XX/YY/ZZ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savetime", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savetime", "HH:MM:SS", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // Names the first cast definition in the catalog. If the cast list is empty, the token
            // turns into the literal SavePartyName.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savepartyname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // getFilteredItemList is called again in each branch rather than once per call, so
                // each branch reads the list as it stands when that branch runs.
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    string castName = list[0].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartyname", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartyname", "SavePartyName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Checked before \savepartyimage, whose pattern would otherwise match the front of
            // \savepartyimageicon and leave icon in the text.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savepartyimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    // SetPartyIconThumbnail reports whether an icon was attached. On false, the
                    // token is swapped for the literal SavePartyImageIcon so the caller still has
                    // text to draw.
                    if(!SetPartyIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartyimageicon", "SavePartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartyimageicon", "SavePartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // IsContentIncluded is false when no graphic was attached, and only then is the
                // text, now carrying the fallback literal, placed in DrawText. Either way the call
                // ends here.
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Uses the first cast's thumbnail through SetPartyThumbnail, which returns nothing, so
            // the fallback literal is written only when no cast exists.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savepartyimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    SetPartyThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartyimage", "SavePartyImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // As in the icon branch, text is returned only when no graphic ended up attached.
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // The bracketed number selects a status field of the first cast, not a cast. The
            // pattern needs at least one digit inside the brackets.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savepartystatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    // Seventeen status values in fixed slots: 0 Level, 1 HP, 2 HP-1, 3 MP, 4 MP-1,
                    // 5 Power, 6 Vitality, 7 Magic, 8 Speed, 9 EXP, 10 EXP/2 (integer division, so
                    // 7 becomes 3), 11 Power+10, 12 magic+10, 13 Vitality+10, and 14 to 16 the
                    // constant 100. A cast with HP 50 gives \savepartystatus[1] -> 50 and
                    // \savepartystatus[2] -> 49.
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    // Replaces each slot number in turn. The pattern \[1\] needs the closing
                    // bracket right after the digit, so slot 1 does not hit \savepartystatus[10].
                    // Numbers from 17 up match no slot and stay in the text.
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\savepartystatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partystatus\[[0-9]+\]", "PartyStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Tested before \savepartycondition because that pattern matches the front of this
            // one.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savepartyconditionicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    // The icon comes from the first Condition definition; nothing ties it to a
                    // cast.
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartyconditionicon", "SavePartyConIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // Returns whether or not an icon was set, without assigning DrawText.
                return renderContent;
            }
            // Replaced by the name field of the first Condition definition, or by the literal
            // PartyCon when none exist.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\savepartycondition", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartycondition", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\savepartycondition", "PartyCon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // The save tokens above cannot match the current-save tokens, since those patterns
            // need the backslash directly before save. The current-save tokens get the same fixed
            // map, date and time texts.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavemap", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                string mapName = "Save Map Name";
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavemap", mapName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavedate", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavedate", "XX/YY/ZZ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavetime", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavetime", "HH:MM:SS", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // The indexed form is handled first. Otherwise the plain \currentsavepartyname pattern
            // below would consume the front of \currentsavepartyname[2] and leave [2] behind.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                // The index comes from the first match only: the inner Match finds the first
                // token, and the outer one pulls its first digit run. Convert.ToInt32 throws
                // OverflowException for a digit run beyond the int range.
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\currentsavepartyname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                // Clamps into the list. With 3 casts, [7] becomes Min(7, 2) = 2, so the third
                // cast. With no casts, Min gives -1, and the Max on the next line lifts it to 0,
                // which the Count check then rejects.
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    string castName = list[index].Name;
                    // Replace swaps every indexed token, so \currentsavepartyname[0] and
                    // \currentsavepartyname[2] in one text both receive the name picked by the
                    // first token's index.
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyname\[[0-9]+\]", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyname\[[0-9]+\]", "CurrentSavePartyNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // The unindexed form always names the first cast.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    string castName = list[0].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyname", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyname", "CurrentSavePartyName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Tested before both the plain icon token and \currentsavepartyimage, because each of
            // their patterns matches the front of this one.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\currentsavepartyimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    // A false result means no icon could be attached for that cast, so every such
                    // token becomes the literal CurrentSavePartyImageIconX.
                    if (!SetPartyIconThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyimageicon\[[0-9]+\]", "CurrentSavePartyImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyimageicon\[[0-9]+\]", "CurrentSavePartyImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // When the icon was attached, DrawText stays unset and only the graphic is
                // returned.
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // The unindexed icon token is reached only when no indexed one is present, and it uses
            // the first cast.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    if (!SetPartyIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyimageicon", "CurrentSavePartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyimageicon", "CurrentSavePartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // The image form with an index is tested only after both icon forms, because
            // \currentsavepartyimage would match their front part.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\currentsavepartyimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    // The index is already clamped into 0..Count-1 and Count is above it, so
                    // list[index] stays in range here.
                    SetPartyThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyimage\[[0-9]+\]", "CurrentSavePartyImageX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // The plain image token takes the first cast. Like the other party image branches, it
            // ends Create whether or not a thumbnail was attached.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    SetPartyThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyimage", "CurrentSavePartyImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Two bracketed numbers: the first picks the cast and the second a status slot. This
            // is checked before the one-number form below, whose pattern matches the front of this
            // token.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartystatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                // Index parsing by string handling. The first full token's bracket pair, say
                // [2][5], loses its opening brackets to give 2]5], and Split on ] yields the three
                // pieces 2, 5 and an empty string.
                string[] indexTextes = System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\currentsavepartystatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                int index = 0;
                // Because of the trailing empty piece, a matched pair splits into three parts. So
                // this guard passes and the first part becomes the cast index.
                if (indexTextes.Length > 2)
                {
                    index = System.Convert.ToInt32(indexTextes[0]);
                }
                // Clamped like the single indexes, so [9][1] over 4 casts picks the fourth cast.
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.Cast cast = list[index] as Mellero.Common.Rom.Cast;
                    // Same seventeen-slot table as \savepartystatus, filled from the chosen cast.
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        // The [0-9]+ in the first bracket lets one pass cover every cast number.
                        // So \currentsavepartystatus[0][1] and \currentsavepartystatus[3][1] in
                        // the same text both get the HP of the cast chosen by the first token.
                        string searchWord = @"\\currentsavepartystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartystatus\[[0-9]+\]\[[0-9]+\]", "CurrentPartyStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // One bracketed number is a status slot of the first cast. When casts exist,
            // two-number tokens were already expanded above and no longer reach this pattern.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartystatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\currentsavepartystatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartystatus\[[0-9]+\]", "CurrentPartyStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // The bracketed number is matched but not used; the icon always comes from the first
            // Condition definition.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyconditionicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyconditionicon\[[0-9]+\]", "CurrentSavePartyConIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // Ends Create without setting DrawText, as the unindexed branch below does.
                return renderContent;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartyconditionicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartyconditionicon", "CurrentSavePartyConIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            // The indexed condition name also ignores its number and writes the first condition's
            // name into every such token.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartycondition\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartycondition\[[0-9]+\]", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartycondition\[[0-9]+\]", "CurrentPartyCon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Runs after the indexed form so that no leftover [n] is stranded. With conditions
            // present, both forms write the same first-condition name.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentsavepartycondition", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartycondition", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentsavepartycondition", "CurrentPartyCon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Party name chosen by the bracketed number from the cast list, with the same clamp as
            // the current-save branch: [5] over 2 casts names the second cast.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\partyname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    string castName = list[index].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyname\[[0-9]+\]", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyname\[[0-9]+\]", "PartyNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // The unindexed party name follows the row position, so row n of a list shows the nth
            // cast. The clamp here writes back into nowI, which changes what later unindexed
            // tokens see.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                // Row 6 with 3 casts becomes 2, so rows beyond the end repeat the last cast
                // instead of failing.
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    string castName = list[nowI].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyname", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyname", "PartyName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Indexed party icon. It is checked before the plain icon and both image tokens, all
            // of whose patterns match its front.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\partyimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    if (!SetPartyIconThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\\\partyimageicon\[[0-9]+\]", "PartyImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\\\partyimageicon\[[0-9]+\]", "PartyImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // The plain party icon follows the clamped row position, the way \partyname does.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    if (!SetPartyIconThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyimageicon", "PartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyimageicon", "PartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // The indexed party image uses the clamped bracket number and is reached only when
            // neither icon token matched.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\partyimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    SetPartyThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyimage\[[0-9]+\]", "PartyImageX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Plain party image by row position. Like the other image tokens it returns, so text
            // tokens lower in the list, such as \itemname, stay as written.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    SetPartyThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyimage", "PartyImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Two-number party status: the cast comes from the first number and the slot from the
            // second, parsed the same way as the current-save version.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partystatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                string[] indexTextes = System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\partystatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                int index = 0;
                if (indexTextes.Length > 2)
                {
                    index = System.Convert.ToInt32(indexTextes[0]);
                }
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.Cast cast = list[index] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\partystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partystatus\[[0-9]+\]", "PartyStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // One-number party status reads the slot from the bracket and the cast from the
            // clamped row position. So row 1 with \partystatus[0] shows the second cast's Level.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partystatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.Cast cast = list[nowI] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\partystatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partystatus\[[0-9]+\]", "PartyStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // The party condition icon ignores both the number and the row position, and takes the
            // first Condition definition.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyconditionicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyconditionicon\[[0-9]+\]", "PartyConIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            // Plain form of the same icon; it ends Create like the indexed one.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partyconditionicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partyconditionicon", "PartyConIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            // Indexed and plain condition names both resolve to the name of the first Condition
            // definition.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partycondition\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partycondition\[[0-9]+\]", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partycondition\[[0-9]+\]", "PartyConX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\partycondition", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partycondition", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\partycondition", "PartyCon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // The \partyname check above cannot match inside \currentpartyname, because its
            // pattern needs the backslash right before party. This token names the first cast.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentpartyname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    string castName = list[0].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartyname", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartyname", "CurrentPartyName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Unlike the other current tokens, this icon follows the clamped row position rather
            // than the first cast.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentpartyimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    if (!SetPartyIconThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartyimageicon", "PartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartyimageicon", "PartyImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // The current party image takes the first cast and ends Create.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentpartyimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    SetPartyThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartyimage", "CurrentPartyImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Status slot of the first cast's seventeen-slot table; a second bracket is not parsed
            // under this prefix.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentpartystatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\currentpartystatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartystatus\[[0-9]+\]", "PartyStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Icon of the first Condition definition; returns without DrawText.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentpartyconditionicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartyconditionicon", "CurrentPartyConIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            // Name of the first condition, or the literal CurrentPartyCon when the list is empty.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentpartycondition", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartycondition", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentpartycondition", "CurrentPartyCon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // Item tokens read NItem definitions. The row position is clamped against the item
            // count and stored back, so a row past the last item shows the last item.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\itemname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NItem), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.NItem nitem = list[nowI] as Mellero.Common.Rom.NItem;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\itemname", nitem.Name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\itemname", "ItemName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Item icon via SetItemIconThumbnail. The call ends here whether the icon or the
            // fallback text was produced, and DrawText is not assigned in this branch.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\itemimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NItem), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    SetItemIconThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.NItem);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\itemimage", "ItemImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            // Description field of the item at the clamped row.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\itemdes", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NItem), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.NItem nitem = list[nowI] as Mellero.Common.Rom.NItem;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\itemdes", nitem.description, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\itemdes", "ItemDes", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // \itemnum writes ContentIndex alone, without the page offset that nowI includes. So
            // ContentIndex 2 on page 1 prints 2, not 6.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\itemnum", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\itemnum", ContentIndex.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            // Current item tokens always use the first NItem definition.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentitemname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NItem), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.NItem nitem = list[0] as Mellero.Common.Rom.NItem;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentitemname", nitem.Name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentitemname", "CurItemName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Ends Create after trying the first item's icon.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentitemimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NItem), true);
                if (list.Count > 0)
                {
                    SetItemIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.NItem);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentitemimage", "CurItemImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentitemdes", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NItem), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.NItem nitem = list[0] as Mellero.Common.Rom.NItem;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentitemdes", nitem.description, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentitemdes", "CurItemDes", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Same ContentIndex value as \itemnum. The \itemnum pattern cannot match here because
            // it needs the backslash right before item.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentitemnum", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentitemnum", ContentIndex.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            // Skill name chosen by bracket number from the NSkill definitions, clamped the same
            // way as the party tokens.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\skillname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.NSkill nskill = list[index] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillname\[[0-9]+\]", nskill.Name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillname\[[0-9]+\]", "SkillNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Here the row clamp sits inside the Count check. So with no skills, nowI keeps its
            // earlier value and the literal SkillName is written.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    nowI = Math.Min(nowI, list.Count - 1);
                    nowI = Math.Max(0, nowI);
                    Mellero.Common.Rom.NSkill nskill = list[nowI] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillname", nskill.Name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillname", "SkillName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Indexed skill icon. Only a found skill ends Create; an empty skill list writes
            // SkillImageX and carries on to the text tokens below.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\skillimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.NSkill nskill = list[index] as Mellero.Common.Rom.NSkill;
                    // The skill's icon reference is stored, and its guId is resolved through the
                    // catalog to a Texture.
                    renderContent.SkillIcon = nskill.Icon;
                    renderContent.SkillIconImageId = catalog.getItemFromGuid(renderContent.SkillIcon.guId) as Mellero.Common.Resource.Texture;
                    // Graphics.LoadImage is called only when the catalog returned a Texture. A
                    // missing texture leaves SkillIconImageId null, but the branch still returns.
                    if (renderContent.SkillIconImageId != null)
                        Graphics.LoadImage(renderContent.SkillIconImageId);
                    return renderContent;
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillimage\[[0-9]+\]", "SkillImageX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Plain skill icon by clamped row. It is reached only when no indexed skill icon
            // existed or the skill list was empty.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    nowI = Math.Min(nowI, list.Count - 1);
                    nowI = Math.Max(0, nowI);
                    Mellero.Common.Rom.NSkill nskill = list[nowI] as Mellero.Common.Rom.NSkill;
                    renderContent.SkillIcon = nskill.Icon;
                    renderContent.SkillIconImageId = catalog.getItemFromGuid(renderContent.SkillIcon.guId) as Mellero.Common.Resource.Texture;
                    if (renderContent.SkillIconImageId != null)
                        Graphics.LoadImage(renderContent.SkillIconImageId);
                    return renderContent;
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillimage", "SkillImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Description of the skill picked by bracket number.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skilldes\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\skilldes\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.NSkill nskill = list[index] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skilldes\[[0-9]+\]", nskill.description, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skilldes\[[0-9]+\]", "SkillDesX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Description of the skill at the clamped row. The indexed form above has already
            // replaced its own tokens when skills exist, so no [n] is left for this pattern to
            // split.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skilldes", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    nowI = Math.Min(nowI, list.Count - 1);
                    nowI = Math.Max(0, nowI);
                    Mellero.Common.Rom.NSkill nskill = list[nowI] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skilldes", nskill.description, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skilldes", "SkillDes", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Consumption HP of the indexed skill, written in its ToString form.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillconsumptionhp\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\skillconsumptionhp\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.NSkill nskill = list[index] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionhp\[[0-9]+\]", nskill.ConsumptionHitpoint.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionhp\[[0-9]+\]", "SkillConsumptionHPX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Consumption HP of the skill at the clamped row, or the literal SkillConSumptionHP
            // when there are no skills.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillconsumptionhp", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    nowI = Math.Min(nowI, list.Count - 1);
                    nowI = Math.Max(0, nowI);
                    Mellero.Common.Rom.NSkill nskill = list[nowI] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionhp", nskill.ConsumptionHitpoint.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionhp", "SkillConSumptionHP", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Same steps for consumption MP, using ConsumptionMagicpoint.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillconsumptionmp\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\skillconsumptionmp\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.NSkill nskill = list[index] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionmp\[[0-9]+\]", nskill.ConsumptionMagicpoint.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionmp\[[0-9]+\]", "SkillConsumptionMPX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\skillconsumptionmp", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    nowI = Math.Min(nowI, list.Count - 1);
                    nowI = Math.Max(0, nowI);
                    Mellero.Common.Rom.NSkill nskill = list[nowI] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionmp", nskill.ConsumptionMagicpoint.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\skillconsumptionmp", "SkillConSumptionMP", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // Current skill tokens read the first NSkill definition.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentskillname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.NSkill nskill = list[0] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskillname", nskill.Name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskillname", "CurrentSkillName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Sets the first skill's icon and texture but, unlike \skillimage, does not return, so
            // the text tokens below are still expanded.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentskillimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.NSkill nskill = list[0] as Mellero.Common.Rom.NSkill;
                    renderContent.SkillIcon = nskill.Icon;
                    renderContent.SkillIconImageId = catalog.getItemFromGuid(renderContent.SkillIcon.guId) as Mellero.Common.Resource.Texture;
                    if (renderContent.SkillIconImageId != null)
                        Graphics.LoadImage(renderContent.SkillIconImageId);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskillimage", "CurrentSkillImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Description of the first skill, or CurrentSkillDes if there are no skills.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentskilldes", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.NSkill nskill = list[0] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskilldes", nskill.description, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskilldes", "CurrentSkillDes", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentskillconsumptionhp", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.NSkill nskill = list[0] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskillconsumptionhp", nskill.ConsumptionHitpoint.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskillconsumptionhp", "CurrentSkillConSumptionHP", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentskillconsumptionmp", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.NSkill), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.NSkill nskill = list[0] as Mellero.Common.Rom.NSkill;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskillconsumptionmp", nskill.ConsumptionMagicpoint.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentskillconsumptionmp", "CurrentSkillConSumptionMP", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // Equipment icon with an explicit cell number. No catalog list is consulted: the
            // number is written as the icon's x cell, and y is 0.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\equipicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\equipicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                renderContent.EquipmentIcon = new Mellero.Common.Resource.Icon.Ref();
                // The cast to byte keeps the low eight bits, so [260] gives cell 4.
                renderContent.EquipmentIcon.x = (byte)index;
                renderContent.EquipmentIcon.y = 0;
                // The sprite sheet texture comes from the GraphicEquipIconsSprite setting,
                // resolved by guid.
                renderContent.EquipmentIconImageId = catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Mellero.Common.Resource.Texture;
                if(renderContent.EquipmentIconImageId != null)
                {
                    // For the built-in LUNAR_EQUIP sheet, slicing is set by hand to one row of
                    // EQUIP_ICON_AMOUNT cells, so x picks among six icons. These fields are
                    // written on the Texture object the catalog returned.
                    if (catalog.getGameSettings().GraphicEquipIconsSprite == Mellero.Common.Resource.Texture.GetCommonTextureGuid(Mellero.Common.Resource.Texture.CommonTexture.LUNAR_EQUIP))
                    {
                        renderContent.EquipmentIconImageId.slice = Mellero.Common.Resource.Texture.Slice.NONE;
                        renderContent.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
                        renderContent.EquipmentIconImageId.vsliceParam = 1;
                    }
                }
                // Loads the sheet only when the guid resolved to a Texture; the call ends either
                // way.
                if (renderContent.EquipmentIconImageId != null)
                    Graphics.LoadImage(renderContent.EquipmentIconImageId);
                return renderContent;
            }
            // The plain equipment icon picks its cell from the row position through the slot table
            // below.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\equipicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Maps row position to sheet cell: row 0 uses cell 4, row 1 cell 3, row 2 cell 2,
                // row 3 cell 5, and rows 4 and 5 both use cell 0.
                int[] equipIndex = { 4, 3, 2, 5, 0, 0 };   // 武器,盾,頭,体、アクセサリ1、アクセサリ2
                // nowI is not clamped in this branch, so it holds either the computed row or a
                // value an earlier branch clamped. Rows of 6 and up write the literal EquipIcon.
                if (equipIndex.Length > nowI)
                {
                    renderContent.EquipmentIcon = new Mellero.Common.Resource.Icon.Ref();
                    renderContent.EquipmentIcon.x = (byte)equipIndex[nowI];
                    renderContent.EquipmentIcon.y = 0;
                    renderContent.EquipmentIconImageId = catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Mellero.Common.Resource.Texture;
                    if (renderContent.EquipmentIconImageId != null)
                    {
                        if (catalog.getGameSettings().GraphicEquipIconsSprite == Mellero.Common.Resource.Texture.GetCommonTextureGuid(Mellero.Common.Resource.Texture.CommonTexture.LUNAR_EQUIP))
                        {
                            renderContent.EquipmentIconImageId.slice = Mellero.Common.Resource.Texture.Slice.NONE;
                            renderContent.EquipmentIconImageId.hsliceParam = EQUIP_ICON_AMOUNT;
                            renderContent.EquipmentIconImageId.vsliceParam = 1;
                        }
                    }
                    if (renderContent.EquipmentIconImageId != null)
                        Graphics.LoadImage(renderContent.EquipmentIconImageId);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipicon", "EquipIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // Ends Create in every case; DrawText is not assigned here.
                return renderContent;
            }
            // Equipment name by slot digit. The pattern allows exactly one digit from 0 to 5, so
            // \equipname[6] does not match; the plain check below then replaces its \equipname
            // part, and [6] remains in the text.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\equipname\[[0-5]\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0) {
                    // The inner [0-5] pattern takes the single slot digit from the first token.
                    int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\equipname\[[0-5]\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-5]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    // Slots of the first cast, in the order weapon, arm, head, body, then the
                    // first two accessory entries. EquipAccessory must hold at least two entries
                    // for this array to build.
                    System.Guid[] tmpequip = { cast.EquipWeapon, cast.EquipArm, cast.equipHead, cast.EquipBody, cast.EquipAccessory[0], cast.EquipAccessory[1] };    // 武器,盾,頭,体、アクセサリ1、アクセサリ2
                    // The regex already limits the digit to 0-5 and the array has six entries, so
                    // the clamp leaves it unchanged and the Length check below passes.
                    index = Math.Min(index, tmpequip.Length);
                    index = Math.Max(0, index);
                    if (tmpequip.Length > index)
                    {
                        System.Guid equipGuid = tmpequip[index];
                        // The slot guid is looked up as an NItem. When it resolves to nothing, the
                        // glossary's nothing text is written instead of a name.
                        Mellero.Common.Rom.NItem equipItem = catalog.getItemFromGuid(equipGuid) as Mellero.Common.Rom.NItem;
                        if(equipItem != null)
                            resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname\[[0-5]\]", equipItem.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        else
                            resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname\[[0-5]\]", catalog.getGameSettings().glossary.nothing, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname\[[0-5]\]", "EquipNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname\[[0-5]\]", "EquipNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // The plain equipment name uses the row position as the slot of the first cast. The
            // clamp caps at the array Length, 6, so a row of 6 or more reaches the else branch and
            // writes EquipName.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\equipname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0) {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    System.Guid[] tmpequip = { cast.EquipWeapon, cast.EquipArm, cast.equipHead, cast.EquipBody, cast.EquipAccessory[0], cast.EquipAccessory[1] };    // 武器,盾,頭,体、アクセサリ1、アクセサリ2
                    nowI = Math.Min(nowI, tmpequip.Length);
                    nowI = Math.Max(0, nowI);
                    if (tmpequip.Length > nowI)
                    {
                        System.Guid equipGuid = tmpequip[nowI];
                        Mellero.Common.Rom.NItem equipItem = catalog.getItemFromGuid(equipGuid) as Mellero.Common.Rom.NItem;
                        if(equipItem != null)
                            resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname", equipItem.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        else
                            resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname", catalog.getGameSettings().glossary.nothing, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname", "EquipName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipname", "EquipName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Equipment image by slot digit, under the same 0-5 digit rule as \equipname.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\equipimage\[[0-5]\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0) {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\equipimage\[[0-5]\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-5]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                    System.Guid[] tmpequip = { cast.EquipWeapon, cast.EquipArm, cast.equipHead, cast.EquipBody, cast.EquipAccessory[0], cast.EquipAccessory[1] };    // 武器,盾,頭,体、アクセサリ1、アクセサリ2
                    index = Math.Min(index, tmpequip.Length);
                    index = Math.Max(0, index);
                    if (tmpequip.Length > index)
                    {
                        System.Guid equipGuid = tmpequip[index];
                        // The resolved item, or null when the guid resolves to no NItem, is handed
                        // to SetEquipmentItemIconThumbnail.
                        SetEquipmentItemIconThumbnail(renderContent, catalog.getItemFromGuid(equipGuid) as Mellero.Common.Rom.NItem);
                        // The token is deleted rather than replaced, and the rest of the text goes
                        // into DrawText, so text around the image is still drawn.
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipimage\[[0-5]\]", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        renderContent.DrawText = resultText;
                    }
                    else
                    {
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipimage\[[0-5]\]", "EquipImageX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipimage\[[0-5]\]", "EquipImageX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // Returns from every path; on the fallback paths DrawText is not set.
                return renderContent;
            }
            // The plain equipment image takes slot nowI of the first cast, capped at 6 as in the
            // \equipname branch.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\equipimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0) {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    System.Guid[] tmpequip = { cast.EquipWeapon, cast.EquipArm, cast.equipHead, cast.EquipBody, cast.EquipAccessory[0], cast.EquipAccessory[1] };    // 武器,盾,頭,体、アクセサリ1、アクセサリ2
                    nowI = Math.Min(nowI, tmpequip.Length);
                    nowI = Math.Max(0, nowI);
                    if (tmpequip.Length > nowI)
                    {
                        System.Guid equipGuid = tmpequip[nowI];
                        SetEquipmentItemIconThumbnail(renderContent, catalog.getItemFromGuid(equipGuid) as Mellero.Common.Rom.NItem);
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipimage", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        renderContent.DrawText = resultText;
                    }
                    else
                    {
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipimage", "EquipImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\equipimage", "EquipImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }

            // Dictionary tokens read the Cast definitions. The bracket number picks the cast whose
            // name fills every indexed token.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionaryname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    string castName = list[index].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryname\[[0-9]+\]", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryname\[[0-9]+\]", "DictionaryNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Plain dictionary name at the clamped row.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    string castName = list[nowI].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryname", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryname", "DictionaryName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Description of the cast chosen by bracket number.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionarydes\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionarydes\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    string des = (list[index] as Mellero.Common.Rom.Cast).description;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionarydes\[[0-9]+\]", des, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionarydes\[[0-9]+\]", "DictionaryDesX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionarydes", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    string des = (list[nowI] as Mellero.Common.Rom.Cast).description;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionarydes", des, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionarydes", "DictionaryDes", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Skill list of one cast: the first number picks the cast, and the second sets the
            // position where the list is cut off with an ellipsis.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryskillsname\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                // The inner pattern writes Name with a capital N, which IgnoreCase makes equal to
                // the outer check. The pair is split into numbers as in the status branches.
                string[] indexTextes = System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionaryskillsName\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                int index = 0;
                int skillShowNum = 0;
                if (indexTextes.Length > 2)
                {
                    index = System.Convert.ToInt32(indexTextes[0]);
                    // skillShowNum is the second number plus one, so [0][2] gives 3.
                    skillShowNum = System.Convert.ToInt32(indexTextes[1]) + 1;
                }
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.Cast cast = list[index] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.SkillInfo> skillinfoList = new List<Mellero.Common.Rom.SkillInfo>();
                    // Copies availableSkills in order until the list holds skillShowNum + 1
                    // entries, or until the skills run out.
                    foreach (var skill in cast.availableSkills)
                    {
                        skillinfoList.Add(skill);
                        if (skillinfoList.Count > skillShowNum)
                            break;
                    }
                    string draw = "";
                    if (skillinfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < skillinfoList.Count; i++)
                        {
                            var skillItem = catalog.getItemFromGuid(skillinfoList[i].skill);
                            // Ellipsis rule: when the loop reaches position skillShowNum - 1 and
                            // every earlier entry resolved to a catalog item, ... is appended and
                            // the loop stops. Trace with [0][2] over five resolvable skills A to
                            // E: A, then ,B, then at i = 2 the ellipsis, giving A,B... . With
                            // [0][0] the result is ... alone. If an earlier entry did not resolve,
                            // count lags behind i and no ellipsis is added at that point.
                            if (i == skillShowNum - 1 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            // A comma goes before a resolved name only when the entry just before
                            // it also resolved.
                            if (isCamma && skillItem != null)
                                draw += ",";
                            isCamma = false;
                            if (skillItem != null)
                            {
                                string itemName = skillItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        // A cast without available skills shows the glossary's nothing word.
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    // Every two-number token receives this same string.
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryskillsname\[[0-9]+\]\[[0-9]+\]", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryskillsname\[[0-9]+\]\[[0-9]+\]", "DictionarySkillsNameXY", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Here the one number is the cut-off, not a cast; the cast comes from nowI.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryskillsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionaryskillsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                int skillShowNum = index + 1;
                // After the + 1, the value is already at least 1 because the digits parse to a
                // non-negative number, so this Max leaves it unchanged.
                skillShowNum = Math.Max(0, skillShowNum);
                // nowI is used as it stands, not clamped here. A row at or beyond the cast count
                // writes DictionarySkillsNameX.
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.Cast cast = list[nowI] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.SkillInfo> skillinfoList = new List<Mellero.Common.Rom.SkillInfo>();
                    foreach (var skill in cast.availableSkills)
                    {
                        skillinfoList.Add(skill);
                        if (skillinfoList.Count > skillShowNum)
                            break;
                    }
                    string draw = "";
                    if (skillinfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < skillinfoList.Count; i++)
                        {
                            var skillItem = catalog.getItemFromGuid(skillinfoList[i].skill);
                            if (i == skillShowNum - 1 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && skillItem != null)
                                draw += ",";
                            isCamma = false;
                            if (skillItem != null)
                            {
                                string itemName = skillItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryskillsname\[[0-9]+\]", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryskillsname\[[0-9]+\]", "DictionarySkillsNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Plain skill list at the clamped row, with a fixed cut-off. Up to five entries are
            // copied and the ellipsis check sits at position 3, so four or five resolvable skills
            // show A,B,C... while exactly three show A,B,C.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryskillsname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.Cast cast = list[nowI] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.SkillInfo> skillinfoList = new List<Mellero.Common.Rom.SkillInfo>();
                    foreach (var skill in cast.availableSkills)
                    {
                        skillinfoList.Add(skill);
                        if (skillinfoList.Count > 4)
                            break;
                    }
                    string draw = "";
                    if (skillinfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < skillinfoList.Count; i++)
                        {
                            var skillItem = catalog.getItemFromGuid(skillinfoList[i].skill);
                            if (i == 3 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && skillItem != null)
                                draw += ",";
                            isCamma = false;
                            if (skillItem != null)
                            {
                                string itemName = skillItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryskillsname", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryskillsname", "DictionarySkillsName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Drop-item list of a cast, with the same two-number layout as the skill list.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryitemsname\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                string[] indexTextes = System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionaryitemsname\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                int index = 0;
                int itemShowNum = 0;
                if (indexTextes.Length > 2)
                {
                    index = System.Convert.ToInt32(indexTextes[0]);
                    itemShowNum = System.Convert.ToInt32(indexTextes[1]) + 1;
                }
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.Cast cast = list[index] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.DropInfo> dropInfoList = new List<Mellero.Common.Rom.DropInfo>();
                    // Only drops whose item guid resolves are collected, so each gathered entry
                    // had a name when it was added.
                    foreach (var item in cast.dropItems)
                    {
                        if (catalog.getItemFromGuid(item.item) != null)
                        {
                            dropInfoList.Add(item);
                            if (dropInfoList.Count > itemShowNum)
                                break;
                        }
                    }
                    string draw = "";
                    if (dropInfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < dropInfoList.Count; i++)
                        {
                            var itemItem = catalog.getItemFromGuid(dropInfoList[i].item);
                            // Trace: [0][3] over drops X, Y, Z, W gives itemShowNum 4, and the
                            // loop builds X,Y,Z and then adds ... at i = 3.
                            if (i == itemShowNum - 1 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && itemItem != null)
                                draw += ",";
                            isCamma = false;
                            if (itemItem != null)
                            {
                                string itemName = itemItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        // With no resolvable drops, the glossary's nothing word is written.
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryitemsname\[[0-9]+\]\[[0-9]+\]", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryitemsname\[[0-9]+\]\[[0-9]+\]", "DictionaryItemsNameXY", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Here the one number is the cut-off, and the cast comes from nowI, unclamped in this
            // branch, as in the one-number skill list.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryitemsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionaryitemsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                int itemShowNum = index + 1;
                itemShowNum = Math.Max(0, itemShowNum);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.Cast cast = list[nowI] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.DropInfo> dropInfoList = new List<Mellero.Common.Rom.DropInfo>();
                    foreach (var item in cast.dropItems)
                    {
                        if (catalog.getItemFromGuid(item.item) != null)
                        {
                            dropInfoList.Add(item);
                            if (dropInfoList.Count > itemShowNum)
                                break;
                        }
                    }
                    string draw = "";
                    if (dropInfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < dropInfoList.Count; i++)
                        {
                            var itemItem = catalog.getItemFromGuid(dropInfoList[i].item);
                            if (i == itemShowNum - 1 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && itemItem != null)
                                draw += ",";
                            isCamma = false;
                            if (itemItem != null)
                            {
                                string itemName = itemItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryitemsname\[[0-9]+\]", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryitemsname\[[0-9]+\]", "DictionaryItemsNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Plain drop list at the clamped row: up to five resolvable drops, with the ellipsis
            // at position 3.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryitemsname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.Cast cast = list[nowI] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.DropInfo> dropInfoList = new List<Mellero.Common.Rom.DropInfo>();
                    foreach (var item in cast.dropItems)
                    {
                        if (catalog.getItemFromGuid(item.item) != null)
                        {
                            dropInfoList.Add(item);
                            if (dropInfoList.Count > 4)
                                break;
                        }
                    }
                    string draw = "";
                    if (dropInfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < dropInfoList.Count; i++)
                        {
                            var itemItem = catalog.getItemFromGuid(dropInfoList[i].item);
                            if (i == 3 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && itemItem != null)
                                draw += ",";
                            isCamma = false;
                            if (itemItem != null)
                            {
                                string itemName = itemItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryitemsname", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryitemsname", "DictionaryItemsName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Dictionary icon by bracket number. It uses SetPartyIconThumbnail, the same helper as
            // the party icons.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionaryimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    if (!SetPartyIconThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\\\dictionaryimageicon\[[0-9]+\]", "DictionaryImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\\\dictionaryimageicon\[[0-9]+\]", "DictionaryImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Plain dictionary icon at the clamped row.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    if (!SetPartyIconThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryimageicon", "DictionaryImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryimageicon", "DictionaryImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Dictionary image by bracket number via SetPartyThumbnail. It is tested after both
            // icon forms because its pattern matches their front.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionaryimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    SetPartyThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryimage\[[0-9]+\]", "DictionaryImageX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Plain dictionary image at the clamped row; ends Create.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionaryimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    SetPartyThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionaryimage", "DictionaryImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Two-number dictionary status: the cast comes from the first number and the status
            // slot from the second, using the shared seventeen-slot table.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionarystatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                string[] indexTextes = System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\dictionarystatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                int index = 0;
                if (indexTextes.Length > 2)
                {
                    index = System.Convert.ToInt32(indexTextes[0]);
                }
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.Cast cast = list[index] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\dictionarystatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionarystatus\[[0-9]+\]", "DictionaryStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // One-number dictionary status: the slot comes from the bracket and the cast from the
            // clamped row.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\dictionarystatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.Cast cast = list[nowI] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\dictionarystatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\dictionarystatus\[[0-9]+\]", "DictionaryStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // Current dictionary tokens use the first cast. The \dictionaryname pattern cannot
            // match here, since it needs the backslash right before dictionary.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionaryname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    string castName = list[0].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryname", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryname", "CurDictionaryName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionarydes", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    string des = (list[0] as Mellero.Common.Rom.Cast).description;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionarydes", des, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionarydes", "CurDictionaryDes", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // The single number is the cut-off for the first cast's skill list. The Max and + 1
            // give the same count as skillShowNum elsewhere, so [2] yields two names followed by
            // an ellipsis.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionaryskillsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\currentdictionaryskillsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Max(0, index) + 1;
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.SkillInfo> skillinfoList = new List<Mellero.Common.Rom.SkillInfo>();
                    foreach (var skill in cast.availableSkills)
                    {
                        skillinfoList.Add(skill);
                        if (skillinfoList.Count > index)
                            break;
                    }
                    string draw = "";
                    if (skillinfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < skillinfoList.Count; i++)
                        {
                            var skillItem = catalog.getItemFromGuid(skillinfoList[i].skill);
                            if (i == index - 1 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && skillItem != null)
                                draw += ",";
                            isCamma = false;
                            if (skillItem != null)
                            {
                                string itemName = skillItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryskillsname\[[0-9]+\]", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryskillsname\[[0-9]+\]", "CurDictionarySkillsNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Plain form, with the fixed position-3 cut-off over up to five copied skills of the
            // first cast.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionaryskillsname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.SkillInfo> skillinfoList = new List<Mellero.Common.Rom.SkillInfo>();
                    foreach (var skill in cast.availableSkills)
                    {
                        skillinfoList.Add(skill);
                        if (skillinfoList.Count > 4)
                            break;
                    }
                    string draw = "";
                    if (skillinfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < skillinfoList.Count; i++)
                        {
                            var skillItem = catalog.getItemFromGuid(skillinfoList[i].skill);
                            if (i == 3 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && skillItem != null)
                                draw += ",";
                            isCamma = false;
                            if (skillItem != null)
                            {
                                string itemName = skillItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryskillsname", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryskillsname", "CurDictionarySkillsName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Drop list of the first cast, with the bracket number as cut-off: [1] gives index 2
            // and shows one name followed by ... .
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionaryitemsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\currentdictionaryitemsname\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Max(0, index) + 1;
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.DropInfo> dropInfoList = new List<Mellero.Common.Rom.DropInfo>();
                    foreach (var item in cast.dropItems)
                    {
                        if (catalog.getItemFromGuid(item.item) != null)
                        {
                            dropInfoList.Add(item);
                            if (dropInfoList.Count > index)
                                break;
                        }
                    }
                    string draw = "";
                    if (dropInfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < dropInfoList.Count; i++)
                        {
                            var itemItem = catalog.getItemFromGuid(dropInfoList[i].item);
                            if (i == index - 1 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && itemItem != null)
                                draw += ",";
                            isCamma = false;
                            if (itemItem != null)
                            {
                                string itemName = itemItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryitemsname\[[0-9]+\]", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryitemsname\[[0-9]+\]", "CurDictionaryItemsNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Plain form over the first cast's drops, with the fixed position-3 cut-off.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionaryitemsname", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    List<Mellero.Common.Rom.DropInfo> dropInfoList = new List<Mellero.Common.Rom.DropInfo>();
                    foreach (var item in cast.dropItems)
                    {
                        if (catalog.getItemFromGuid(item.item) != null)
                        {
                            dropInfoList.Add(item);
                            if (dropInfoList.Count > 4)
                                break;
                        }
                    }
                    string draw = "";
                    if (dropInfoList.Count > 0)
                    {
                        bool isCamma = false;
                        int count = 0;
                        for (int i = 0; i < dropInfoList.Count; i++)
                        {
                            var itemItem = catalog.getItemFromGuid(dropInfoList[i].item);
                            if (i == 3 && count == i)
                            {
                                draw += "...";
                                break;
                            }
                            if (isCamma && itemItem != null)
                                draw += ",";
                            isCamma = false;
                            if (itemItem != null)
                            {
                                string itemName = itemItem.name;
                                draw += itemName;
                                isCamma = true;
                                count++;
                            }
                        }
                    }
                    else
                    {
                        draw += catalog.getGameSettings().glossary.nothing;
                    }
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryitemsname", draw, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryitemsname", "CurDictionaryItemsName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Icon of the first cast. The fallback literal is written only when the helper reports
            // failure or there are no casts.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionaryimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    if (!SetPartyIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryimageicon", "CurDictionaryImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryimageicon", "CurDictionaryImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Image of the first cast; ends Create.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionaryimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    SetPartyThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionaryimage", "CurDictionaryImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Status slot of the first cast, from the shared seventeen-slot table.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentdictionarystatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\currentdictionarystatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentdictionarystatus\[[0-9]+\]", "CurDictionaryStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // Reserve tokens read the same Cast definitions as the party tokens. The bracket
            // number picks the cast by position.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reservename\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\reservename\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    string castName = list[index].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservename\[[0-9]+\]", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservename\[[0-9]+\]", "ReserveNameX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Plain reserve name at the clamped row.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reservename", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    string castName = list[nowI].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservename", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservename", "ReserveName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Reserve icon by bracket number through SetReserveIconThumbnail, whose false result
            // triggers the fallback literal.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reserveimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\reserveimageicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    if (!SetReserveIconThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\\\reserveimageicon\[[0-9]+\]", "ReserveImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\\\reserveimageicon\[[0-9]+\]", "ReserveImageIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Plain reserve icon at the clamped row.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reserveimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    if (!SetReserveIconThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reserveimageicon", "ReserveImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reserveimageicon", "ReserveImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Reserve image by bracket number through SetReserveThumbnail; it is tested after both
            // icon forms.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reserveimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                int index = System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\reserveimage\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value);
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    SetReserveThumbnail(renderContent, list[index] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reserveimage\[[0-9]+\]", "ReserveImageX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Plain reserve image at the clamped row; ends Create.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reserveimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    SetReserveThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reserveimage", "ReserveImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Two-number reserve status, parsed and filled like the party version.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reservestatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                string[] indexTextes = System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(resultText, @"\\reservestatus\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value, @"\[[0-9]+\]\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value.Replace("[", string.Empty).Split(']');
                int index = 0;
                if (indexTextes.Length > 2)
                {
                    index = System.Convert.ToInt32(indexTextes[0]);
                }
                index = Math.Min(index, list.Count - 1);
                index = Math.Max(0, index);
                if (list.Count > index)
                {
                    Mellero.Common.Rom.Cast cast = list[index] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\reservestatus\[[0-9]+\]\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservestatus\[[0-9]+\]", "ReserveStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // One-number reserve status uses the clamped row as the cast.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reservestatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    Mellero.Common.Rom.Cast cast = list[nowI] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\reservestatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservestatus\[[0-9]+\]", "ReserveStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Reserve condition icon: the number is ignored, the first Condition definition is
            // used, and the branch returns without DrawText.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reserveconditionicon\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reserveconditionicon\[[0-9]+\]", "ReserveConIconX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reserveconditionicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reserveconditionicon", "ReserveConIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            // Indexed and plain reserve condition names both use the first Condition definition.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reservecondition\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservecondition\[[0-9]+\]", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservecondition\[[0-9]+\]", "ReserveConX", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\reservecondition", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservecondition", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\reservecondition", "ReserveCon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // Current reserve tokens use the first cast for name, image and status, but the icon
            // below follows the clamped row.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentreservename", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    string castName = list[0].Name;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreservename", castName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreservename", "CurrentReserveName", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Icon at the clamped row via SetReserveIconThumbnail; the fallback literal here is
            // ReserveImageIcon.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentreserveimageicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                nowI = Math.Min(nowI, list.Count - 1);
                nowI = Math.Max(0, nowI);
                if (list.Count > nowI)
                {
                    if (!SetReserveIconThumbnail(renderContent, list[nowI] as Mellero.Common.Rom.Cast))
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreserveimageicon", "ReserveImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreserveimageicon", "ReserveImageIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentreserveimage", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    SetReserveThumbnail(renderContent, list[0] as Mellero.Common.Rom.Cast);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreserveimage", "CurrentReserveImage", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (!renderContent.IsContentIncluded())
                    renderContent.DrawText = resultText;
                return renderContent;
            }
            // Slot of the first cast's status table.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentreservestatus\[[0-9]+\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Cast), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Cast cast = list[0] as Mellero.Common.Rom.Cast;
                    int[] statusValues = new int[] { cast.Level, cast.HP, cast.HP - 1, cast.MP, cast.MP - 1, cast.Power, cast.Vitality, cast.Magic, cast.Speed, cast.EXP, cast.EXP / 2, cast.Power + 10, cast.magic + 10, cast.Vitality + 10, 100, 100, 100 };
                    for (int i = 0; i < statusValues.Length; i++)
                    {
                        string searchWord = @"\\currentreservestatus\[" + i.ToString() + @"\]";
                        resultText = System.Text.RegularExpressions.Regex.Replace(resultText, searchWord, statusValues[i].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreservestatus\[[0-9]+\]", "ReserveStatus", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }
            // Icon of the first Condition definition; ends Create without DrawText.
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentreserveconditionicon", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    SetConditionIconThumbnail(renderContent, list[0] as Mellero.Common.Rom.Condition);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreserveconditionicon", "CurrentReserveConIcon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                return renderContent;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\currentreservecondition", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                var list = catalog.getFilteredItemList(typeof(Mellero.Common.Rom.Condition), true);
                if (list.Count > 0)
                {
                    Mellero.Common.Rom.Condition condition = list[0] as Mellero.Common.Rom.Condition;
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreservecondition", condition.name, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\currentreservecondition", "CurrentReserveCon", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            // DrawText is filled only when some token changed the text. A template with no
            // recognised token leaves DrawText as the new RenderContent holds it.
            if (resultText != text)
                renderContent.DrawText = resultText;
            return renderContent;
        }

        /// <summary>
        /// Refreshes the three live tokens, checked in the order \map, \time, \money. The first one
        /// found is replaced in the local string and the method returns a new RenderContent at
        /// once, so later tokens in the same text are not examined. The gameContent argument is not
        /// read.
        /// </summary>
        internal override RenderContent CreateUpdateItem(string resultText, AbstractRenderObject.GameContent gameContent)
        {
            RenderContent renderContent = new RenderContent();

            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\map", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Live map name through gameMain, mapScene and map, each of which may be null. Any
                // null along the chain, including a null name, falls back to the fixed text Map
                // Name.
                string mapName = gameMain?.mapScene?.map?.name ?? "Map Name";
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\map", mapName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return renderContent;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\time", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Play time from gameMain, or an empty string when gameMain is null.
                string playTimeText = gameMain?.data.system.GetPlayTime() ?? string.Empty;
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\time", playTimeText, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return renderContent;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(resultText, @"\\money", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Party money written with ToString, or an empty string when gameMain is null.
                string moneyText = gameMain?.data.party.GetMoney().ToString() ?? string.Empty;
                resultText = System.Text.RegularExpressions.Regex.Replace(resultText, @"\\money", moneyText, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return renderContent;
            }
            // No live token found, so an empty RenderContent is returned.
            return renderContent;
        }
    }
}
