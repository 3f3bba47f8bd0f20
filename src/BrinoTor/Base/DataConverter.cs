using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;
using static Mellero.Common.Resource.Icon;
using static Mellero.Common.Rom.Condition;
using SDS = Mellero.Engine.SkyDrawer;
using static Mellero.Common.Rom.MenuSettings;
using static Mellero.Common.Rom.Map;
using static Mellero.Common.Rom.Script.Command;
using static Mellero.Common.Rom.Script;
using static Mellero.Common.Resource.Texture;
using Attribute = Mellero.Common.Rom.Attribute;

namespace Mellero.Engine
{
    public partial class DataConverter
    {
        /// <summary>
        /// Applies every migration step to the catalog and returns nothing; all results are written
        /// back into catalog items, the GameSettings object and, for animated characters, image
        /// files on disk. Steps share state through the catalog, so a later step sees items that
        /// earlier steps added, renamed or deleted. Several steps are not guarded against being run
        /// twice (the strip reordering and the attribute/condition creation, for example), so this
        /// is meant to run once per loaded catalog.
        /// </summary>
        public static void doConvert(Catalog catalog)
        {
            // When the game settings ask for the Sgb1 DLC to be added, its hd guid is appended to
            // dlcList and passed to catalog.addDlcRoms before any resource is retagged, so the
            // retagging loop below also sees the items that call brings in.
            bool isNeedToCheck = catalog.getGameSettings().needToAddSgb1Dlc;
            if (isNeedToCheck)
            {
                catalog.getGameSettings().dlcList.Add(Catalog.sSgb1hdDlcGuid);
                catalog.addDlcRoms(Catalog.sSgb1hdDlcGuid);
                // Walks every catalog entry; anything that is not a ResourceItem is skipped, so
                // only resources are ever retagged.
                foreach (var ri in catalog.getFullList())
                {
                    ResourceItem resource = ri as ResourceItem;
                    if (resource == null)
                        continue;

                    // System resources that carry no DLC guid are moved under the hd DLC guid. DLC
                    // resources whose guid is one of sOldContentIds are only changed when that
                    // guid is exactly sSgb1DlcGuid; resources from other old content ids keep
                    // their guid.
                    if (resource.isSystemResource() && resource.dlcGuid == System.Guid.Empty)
                    {
                        resource.dlcGuid = Catalog.sSgb1hdDlcGuid;
                    }
                    else if (resource.isDLCResource() && Catalog.sOldContentIds.Contains(resource.dlcGuid))
                    {
                        if (Catalog.sSgb1DlcGuid == resource.dlcGuid)
                        {
                            resource.dlcGuid = Catalog.sSgb1hdDlcGuid;
                        }
                    }
                }
                // Only set when the DLC branch ran; a catalog without needToAddSgb1Dlc leaves this
                // static flag as it was.
                SDS.isSkipFirstInitialize = true;
            }

            // マップの高さファクターを変更
            convertMapHeightFactor(catalog);

            // 旧サンプル・ダウンロードしているサンプルゲーム用の変換。
            convertMapObjectsPosition(catalog);
            // A static value assigned before the getSourceEvent calls below, so anything reading
            // it during those calls sees this name; it also stays set after doConvert returns.
            EventUtil.newSheetName = "EventSheet";
            // Collects the source event of every Cast, Hero and Monster; the three loops below
            // fill it in that order.
            var casts = new List<Event>();
            foreach (Cast cast in catalog.getFilteredItemList(typeof(Cast)))
            {
                // For a cast whose source event has at least one sheet, the first sheet inherits
                // cast.Graphic only when it has no graphic yet; an event with no sheets, or whose
                // first sheet already has a graphic, is left as it is.
                Event castEv = cast.getSourceEvent(catalog);
                if (castEv.sheetList.Count > 0)
                {
                    if (castEv.sheetList[0].graphic == Guid.Empty)
                        castEv.sheetList[0].graphic = cast.Graphic;
                }
                casts.Add(castEv);
            }

            // Heroes and monsters only contribute their source events here; their conversion into
            // casts happens further down, after the event passes.
            foreach (var item in catalog.getFilteredItemList(typeof(Hero)))
            {
                var hero = (Hero)item;
                casts.Add(hero.getSourceEvent(catalog));
            }
            foreach (var item in catalog.getFilteredItemList(typeof(Monster)))
            {
                var monster = (Monster)item;
                casts.Add(monster.getSourceEvent(catalog));
            }

            // Characters shown as animations keep their frames stacked vertically in one image;
            // the lambda below rewrites that image file in a new row order, for the character
            // itself and each of its sub items.
            foreach (Character character in catalog.getFilteredItemList(typeof(Character)))
            {
                if (character.getDisplayType() == Character2DAnimSet.DisplayType.Animation)
                {
                    // Vertical animations are returned from untouched. Quad uses 4 rows and every
                    // other direction type 8 rows; each source row i is drawn into destination row
                    // FrameArr[i]. Quad example: old rows 0,1,2,3 land in rows 2,0,1,3, so the new
                    // image reads old1, old2, old0, old3 top to bottom. For 8 rows the halves
                    // swap: old rows 0–3 go to 4–7 and 4–7 to 0–3. Applying the Quad order twice
                    // does not restore the file, so each file must be processed once.
                    Action<Character2DAnimSet> reorderStripFrames = anim =>
                    {
                        if (anim.directionType == Character2DAnimSet.DirectionType.Vertical)
                            return;

                        System.Drawing.Bitmap retStrip;
                        // The source bitmap is opened from anim.path and disposed at the end of
                        // this using block, before retStrip.Save writes to the same path; GDI+
                        // keeps the file locked while a Bitmap loaded from it is alive, so saving
                        // while it was still open would fail.
                        using (var stripBmp = new System.Drawing.Bitmap(anim.path))
                        {
                            // The output starts as a blank bitmap of identical size, so any pixels
                            // not covered by a whole row stay transparent.
                            retStrip = new System.Drawing.Bitmap(stripBmp.Width, stripBmp.Height);
                            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(retStrip))
                            {
                                int[] DisplayFrame = { 2, 0, 1, 3 };
                                int[] DisplayFrameX4 = { 4, 5, 6, 7, 0, 1, 2, 3 };
                                var FrameArr = anim.directionType == Character2DAnimSet.DirectionType.Quad ? DisplayFrame : DisplayFrameX4;

                                // Frames are stacked only vertically, so one frame spans the full
                                // image width.
                                var oneFrameWidth = stripBmp.Width;
                                // Row height uses integer division; for example a Quad strip 130
                                // pixels tall gives 32-pixel rows, and the bottom 2 pixels are not
                                // copied into the output.
                                var oneFrameHeight = anim.directionType == Character2DAnimSet.DirectionType.Quad ? stripBmp.Height / 4 : stripBmp.Height / 8;

                                // index walks FrameArr in step with the foreach, so it is both the
                                // source row and the position in the mapping table.
                                int index = 0;
                                foreach (int o in FrameArr)
                                {
                                    g.DrawImage(stripBmp,
                                    new System.Drawing.Rectangle(0, FrameArr[index] * oneFrameHeight, oneFrameWidth, oneFrameHeight),
                                    new System.Drawing.Rectangle(0, index * oneFrameHeight, oneFrameWidth, oneFrameHeight)
                                    , System.Drawing.GraphicsUnit.Pixel);

                                    index += 1;
                                }

                            }
                        }
                        // The reordered image always overwrites the original path as PNG, whatever
                        // format the file had before; retStrip is disposed right after.
                        retStrip.Save(anim.path, System.Drawing.Imaging.ImageFormat.Png);
                        retStrip.Dispose();
                    };

                    // The character's own strip is converted first, then each entry of
                    // subItemList, each of which is cast to Character2DAnimSet.
                    reorderStripFrames(character);
                    foreach (Character2DAnimSet animObj in character.subItemList)
                    {
                        reorderStripFrames(animObj);
                    }
                }
            }

            // 変数インデックスの未使用を含んだ変数リストを作成する
            if (!catalog.getGameSettings().varDefs.loaded)
            {
                // Runs only when the variable definitions were not loaded with the catalog;
                // "NoName" is passed as the name argument for the list this builds.
                VariableUtils.addUsingVariableIndexList(catalog, "NoName");
            }

            // Per-event script rewrites. locationConvertToSpot runs first so move commands already
            // use spots, and funcCameraConvertToNewFunc produces the V2 camera commands that
            // convertOldToNewCamera consumes near the end of doConvert.
            foreach (Event ev in catalog.getFilteredItemList(typeof(Event)))
            {
                locationConvertToSpot(catalog, ev);
                funcCameraConvertToNewFunc(catalog, ev);
                directionConvertToNotChange(catalog, ev);
                funcDialogueConvert(catalog, ev);
                funcCommandConvert(catalog, ev);
            }

            // Shared settings object; the block below edits it directly, so the changes persist in
            // the catalog.
            GameSettings settings = catalog.getGameSettings();

            // Only a start map that resolves to a Map is inspected; if startMap is unset or points
            // at something else, the camera settings stay unchanged.
            Map currentMap = catalog.getItemFromGuid(settings.startMap) as Map;
            if (currentMap != null)
            {
                // A start map in first-person mode is switched to the third-person camera, using
                // the FPS default settings but keeping the fov and eye height saved in
                // fpCameraForConvert, and the control settings are set to steering speed 2 without
                // car steering.
                if (currentMap.cameraModeForConvert == Map.CameraControlMode.FirstPerson)
                {
                    settings.tpCamera = ThirdPersonCameraSettings.getDefaultForFps();
                    settings.tpCamera.fov = settings.fpCameraForConvert.fov;
                    settings.tpCamera.eyeHeight = settings.fpCameraForConvert.eyeHeight;
                    settings.isTpsMode = true;
                    settings.hideStart = true;
                    settings.controlSettings.steeringSpeed = 2;
                    settings.controlSettings.carSteeringMode = false;
                }
            }

            //--------------------------
            // キャストにする必要があるテンプレート
            //--------------------------
            var castList = catalog.getFilteredItemList(typeof(Cast));
            // Hero templates are replaced by casts. If a Cast already lists the hero's guid as its
            // srcGuid, that cast takes over the hero's guid and the hero is deleted, so existing
            // guid references now resolve to the cast; otherwise a new Cast is built from the hero
            // and added in its place.
            foreach (Hero hero in catalog.getFilteredItemList(typeof(Hero)))
            {
                bool isFind = false;
                foreach (Cast cast in castList)
                {
                    // Only the first cast whose srcGuid matches is updated; the break stops the
                    // search there.
                    if (hero.guId == cast.srcGuid)
                    {
                        cast.guId = hero.guId;
                        catalog.deleteItem(hero);
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    // The new Cast is constructed before the hero is deleted, since its
                    // constructor receives both the hero and the catalog.
                    var cast = new Cast(hero, catalog);
                    catalog.deleteItem(hero);
                    catalog.addItem(cast);
                }
            }
            // Same replacement as for heroes, matching monsters against the castList snapshot
            // taken before the hero loop; casts created for heroes are not in that snapshot.
            foreach (Monster monster in catalog.getFilteredItemList(typeof(Monster)))
            {
                bool isFind = false;
                foreach (Cast cast in castList)
                {
                    if (monster.guId == cast.srcGuid)
                    {
                        cast.guId = monster.guId;
                        catalog.deleteItem(monster);
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    var cast = new Cast(monster, catalog);
                    catalog.deleteItem(monster);
                    catalog.addItem(cast);
                }
            }
            // Moves a 3D graphic reference into graphic when it resolves to a GfxResourceBase and
            // clears graphic3d; references that resolve to other item types, or to nothing, are
            // left untouched. Only casts in castList, taken before heroes and monsters were
            // converted, are visited.
            foreach (Cast cast in castList)
            {
                if (cast.graphic3d != Guid.Empty)
                {
                    if (catalog.getItemFromGuid(cast.graphic3d) is GfxResourceBase)
                    {
                        cast.graphic = cast.graphic3d;
                        cast.graphic3d = Guid.Empty;
                    }
                }
            }
            //--------------------------

            //--------------------------
            // 新しいアイテムにする必要があるアイテム
            //--------------------------
            {
                // Item templates become NItem with the same rule as casts: an existing NItem whose
                // srcGuid matches takes over the old guid, otherwise a new NItem built from the
                // Item replaces it.
                var nItemList = catalog.getFilteredItemList(typeof(NItem));
                foreach (Item item in catalog.getFilteredItemList(typeof(Item)))
                {
                    bool isFind = false;
                    foreach (NItem nitem in nItemList)
                    {
                        if (item.guId == nitem.srcGuid)
                        {
                            nitem.guId = item.guId;
                            catalog.deleteItem(item);
                            isFind = true;
                            break;
                        }
                    }
                    if (!isFind)
                    {
                        var nitem = new NItem(item);
                        catalog.deleteItem(item);
                        catalog.addItem(nitem);
                    }
                }
                {
                    // Skill templates become NSkill with the same take-over-or-create rule.
                    var nSkillList = catalog.getFilteredItemList(typeof(NSkill));
                    foreach (Skill skill in catalog.getFilteredItemList(typeof(Skill)))
                    {
                        bool isFind = false;
                        foreach (NSkill nskill in nSkillList)
                        {
                            if (skill.guId == nskill.srcGuid)
                            {
                                nskill.guId = skill.guId;
                                catalog.deleteItem(skill);
                                isFind = true;
                                break;
                            }
                        }
                        if (!isFind)
                        {
                            var nskill = new NSkill(skill);
                            catalog.deleteItem(skill);
                            catalog.addItem(nskill);
                        }
                    }

                    // The glossary supplies display names and battle messages for the attributes
                    // and conditions created below.
                    var glossary = catalog.getGameSettings().glossary;

                    //--------------------------
                    // アトリビュート
                    //--------------------------
                    var icons_x = new byte[] { 11, 12, 15, 13, 0, 1, 0, 0 };
                    // icons_x and icons_y give the icon cell for each predefined attribute by
                    // position; they hold 8 entries, so predefinedAttributes can have at most 8
                    // members before the indexing below throws.
                    var icons_y = new byte[] { 0, 0, 0, 0, 1, 1, 0, 0 };
                    // Creates one Attribute per predefined guid each time doConvert runs; nothing
                    // here checks whether it already exists.
                    for (int i = 0; i < Attribute.predefinedAttributes.Length; i++)
                    {
                        var attr = new Attribute();
                        attr.guId = Attribute.predefinedAttributes[i];

                        // Maps attribute position to a glossary slot: the first six use slots 1–6,
                        // the rest continue from 13. For example i = 0 gives 1, i = 5 gives 6, i =
                        // 6 gives 13 and i = 7 gives 14.
                        var index = i < 6 ? i + 1 : 13 + (i - 6);
                        attr.name = glossary.attrNames[index];
                        // Attributes and conditions all point at one icon set guid and choose a
                        // cell with icon.x and icon.y.
                        attr.icon.guId = new Guid("2df74ef4-0b65-4223-9ce8-ae471aa76a5b");
                        attr.icon.x = icons_x[i];
                        attr.icon.y = icons_y[i];

                        catalog.addItem(attr);
                    }
                    //--------------------------
                    // 属性
                    //--------------------------
                    var order = new int[] { 3, 0, 1, 2, 4, 5 };
                    // Conditions are created in the order 3, 0, 1, 2, 4, 5 from
                    // predefinedConditions, so condition 3 is added to the catalog first.
                    foreach (int o in order)
                    {
                        var cond = new Condition();
                        cond.guId = Condition.predefinedConditions[o];

                        // Glossary slot for a condition: for these values of o it is 7 + o, so o =
                        // 3 reads attrNames[10] and o = 0 reads attrNames[7].
                        var index = o < 6 ? 7 + o : 15 + (o - 6);
                        cond.name = glossary.attrNames[index];
                        // Name of the NSprite to link as the condition's effect; stays null for
                        // condition 3, which sets none.
                        string eff_name = null;

                        // Defaults shared by every condition before the switch refines them: one
                        // stack only, not ended by battle end, white text and window colours. Each
                        // case overrides only what differs.
                        cond.icon.guId = new Guid("2df74ef4-0b65-4223-9ce8-ae471aa76a5b");
                        cond.stack = StackType.OnlyOne;
                        cond.battleFinished = false;
                        cond.textColor = Color.White;
                        cond.windowColor = Color.White;

                        switch (o)
                        {
                            // Slip damage works on two scales: in battle a PrecentMax type with
                            // parameter 10 every cycle, on the map a fixed 1 every cycle.
                            case 0: // 毒
                                cond.icon.x = 7;
                                cond.icon.y = 1;
                                cond.slipDamage = 1;
                                cond.battleSlipDamageCycle = 1;
                                cond.battleSlipDamageType = SlipDamageType.PrecentMax;
                                cond.battleSlipDamageParam = 10;
                                cond.mapSlipDamageCycle = 1;
                                cond.mapSlipDamageType = SlipDamageType.Fixed;
                                cond.mapSlipDamageParam = 1;
                                cond.messageForContinue = glossary.battle_poison;
                                cond.messageForFinished = glossary.battle_recover_poison;
                                cond.textColor = Color.MediumPurple;
                                eff_name = "Poison";
                                break;
                            case 1: // 睡眠
                                cond.icon.x = 2;
                                cond.icon.y = 1;
                                cond.motion = "KO";
                                cond.actionDisabled = 1;
                                cond.damageValue = 1;
                                cond.probabilityRate = 30;
                                cond.battleFinished = true;
                                eff_name = "Sleep";
                                cond.messageForContinue = glossary.battle_sleep;
                                cond.messageForFinished = glossary.battle_recover_sleep;
                                // releaseConditions stores guids of other predefined conditions,
                                // here entries 4 and 5.
                                cond.releaseConditions.Add(Condition.predefinedConditions[4]);
                                cond.releaseConditions.Add(Condition.predefinedConditions[5]);
                                break;
                            case 2: // 麻痺
                                cond.icon.x = 3;
                                cond.icon.y = 1;
                                cond.motion = "KO";
                                cond.actionDisabled = 1;
                                cond.probabilityRate = 30;
                                cond.battleFinished = true;
                                eff_name = "Paralysis";
                                cond.messageForContinue = glossary.battle_paralysis;
                                cond.messageForFinished = glossary.battle_recover_paralysis;
                                cond.releaseConditions.Add(Condition.predefinedConditions[1]);
                                cond.releaseConditions.Add(Condition.predefinedConditions[4]);
                                cond.releaseConditions.Add(Condition.predefinedConditions[5]);
                                break;
                            // This case has no continue message and no effect sprite; it uses
                            // stack Off, expRate -100, and lists every other predefined condition
                            // (0, 1, 2, 4, 5) in releaseConditions.
                            case 3: // 死亡
                                cond.icon.x = 6;
                                cond.icon.y = 1;
                                cond.motion = "KO";
                                cond.deadCondition = 1;
                                cond.stack = StackType.Off;
                                cond.actionDisabled = 1;
                                cond.expRate = -100;
                                cond.messageForFinished = glossary.battle_recover_dead;
                                cond.textColor = Color.IndianRed;
                                cond.windowColor = Color.Red;
                                cond.releaseConditions.Add(Condition.predefinedConditions[0]);
                                cond.releaseConditions.Add(Condition.predefinedConditions[1]);
                                cond.releaseConditions.Add(Condition.predefinedConditions[2]);
                                cond.releaseConditions.Add(Condition.predefinedConditions[4]);
                                cond.releaseConditions.Add(Condition.predefinedConditions[5]);
                                break;

                            case 4: // 混乱
                                cond.icon.x = 4;
                                cond.icon.y = 1;
                                cond.attack = 1;
                                cond.attackTarget = TargetType.Random;
                                cond.damageValue = 1;
                                cond.probabilityRate = 30;
                                cond.battleFinished = true;
                                eff_name = "Confusion";
                                cond.messageForContinue = glossary.battle_confusion;
                                cond.messageForFinished = glossary.battle_recover_confusion;
                                cond.releaseConditions.Add(Condition.predefinedConditions[5]);
                                break;
                            case 5: // 魅了
                                cond.icon.x = 5;
                                cond.icon.y = 1;
                                cond.attack = 1;
                                cond.attackTarget = TargetType.Enemy;
                                cond.damageValue = 1;
                                cond.probabilityRate = 30;
                                cond.battleFinished = true;
                                eff_name = "Fascination";
                                cond.messageForContinue = glossary.battle_fascination;
                                cond.messageForFinished = glossary.battle_recover_fascination;
                                break;
                        }

                        // messageForAlly copies messageForContinue after the switch; for case 3,
                        // which sets no continue message, it copies whatever the Condition
                        // constructor left there.
                        cond.messageForAlly = cond.messageForContinue;
                        // The effect is found by name among NSprite items existing at this point;
                        // NSprites produced from Effect items further down are not there yet. When
                        // no sprite has that name, cond.effect is not assigned.
                        if (eff_name != null)
                        {
                            var o_eff = catalog.getItemFromName(eff_name, typeof(NSprite));
                            if (o_eff != null)
                            {
                                cond.effect = o_eff.guId;
                            }
                        }
                        catalog.addItem(cond);
                    }

                    //--------------------------

                    bool isIconUse18x32 = false;
                    // The guid of the icon set to check is looked up through SystemIconReplaceDic
                    // with a fixed key.
                    Guid iconSetId = SystemIconReplaceDic[new Guid("ee379aa0-cc30-4d1f-897f-e6771cd9ef3d")];
                    // Detects the layout of that icon set: if any NItem uses a cell in row 8 or
                    // below, every NItem on the set is remapped.
                    foreach (NItem ni in catalog.getFilteredItemList(typeof(NItem)))
                    {
                        if (ni.icon.guId == iconSetId && ni.icon.y >= 8)
                        {
                            isIconUse18x32 = true;
                            break;
                        }
                    }
                    if (isIconUse18x32)
                    {
                        // Remaps rows 6 to 8 of the set: row 6 moves to row 5 shifted 9 columns
                        // right, row 7 moves to row 3 shifted 11 columns right, and row 8 moves to
                        // row 6. For example (2,6) becomes (11,5) and (0,8) becomes (0,6). Each
                        // icon is changed once per pass because the else-if chain stops after the
                        // first match; other rows are untouched.
                        foreach (NItem ni in catalog.getFilteredItemList(typeof(NItem)))
                        {
                            if (ni.icon.guId == iconSetId)
                            {
                                if (ni.icon.y == 6)
                                {
                                    ni.icon.y = 5;
                                    ni.icon.x += 9;
                                }
                                else if (ni.icon.y == 7)
                                {
                                    ni.icon.y = 3;
                                    ni.icon.x += 11;
                                }
                                else if (ni.icon.y == 8)
                                {
                                    ni.icon.y = 6;
                                }
                            }
                        }
                    }


                    //--------------------------
                    // アイコングリッドサイズ計算
                    //--------------------------
                    foreach (Icon icon in catalog.getFilteredItemList(typeof(Icon)))
                    {
                        // Icons with a non-positive grid size get one computed from their source
                        // image at 32 pixels per cell; SetSize receives the image first. Integer
                        // division means a 400×130 image gives 12×4 cells, and an image narrower
                        // or shorter than 32 pixels gives 0, which is picked up again on the next
                        // run.
                        if (icon.DivideX <= 0 || icon.DivideY <= 0)
                        {
                            using (System.Drawing.Image image = System.Drawing.Image.FromFile(icon.SourcePath))
                            {
                                icon.SetSize(image);

                                icon.DivideX = image.Width / 32;
                                icon.DivideY = image.Height / 32;
                            }
                        }
                    }
                    // Camera conversion runs after the per-event passes, because it reads the
                    // ChangeCameraModeV2 and SetTrackingCameraSheetV2 commands they produced.
                    convertOldToNewCamera(catalog);
                    convertNewMenuItem(catalog);
                    // Replaces missing system graphic references before the map settings pass
                    // validates map references.
                    convertSystemResources(catalog);
                    convertMapSettings(catalog);

                    //--------------------------
                    // 固定スプライトのマイグレーション
                    //--------------------------
                    {
                        // sprList is a snapshot taken before any Effect is converted, so it holds
                        // only NSprites that already existed.
                        var sprList = catalog.getFilteredItemList(typeof(NSprite));
                        var effectList = catalog.getFilteredItemList(typeof(Effect));
                        // Without any Effect items the whole sprite migration, including creating
                        // the sprite set, is skipped.
                        if (effectList.Count > 0)
                        {
                            string setName = "SGB1";
                            // Reuses a system sprite set named "SGB1" if one exists, otherwise
                            // creates one as a system resource; every converted effect gets a
                            // motion in this set.
                            var sprSet = catalog.getFilteredItemList(typeof(NSpriteSet)).Find(x => x.name == setName && ((NSpriteSet)x).isSystemResource()) as NSpriteSet;
                            if (sprSet == null)
                            {
                                sprSet = new NSpriteSet();
                                sprSet.name = setName;
                                sprSet.source = ResourceSource.System;
                                catalog.addItem(sprSet);
                            }

                            foreach (Effect effect in effectList)
                            {
                                // An Effect that already has an NSprite naming it as srcGuid is
                                // left in the catalog as is; only unmatched effects are converted.
                                if (sprList.Find(x => effect.guId == ((NSprite)x).srcGuid) == null)
                                {
                                    var nspr = new NSprite(effect);
                                    // Counts leading numeric characters (char.IsNumber, which also
                                    // accepts non-ASCII digits) so the prefix can be cut: "12Fire"
                                    // becomes "Fire", and a name made only of digits becomes an
                                    // empty string.
                                    var numOfNumPfx = 0;
                                    foreach (var c in effect.name)
                                    {
                                        if (!char.IsNumber(c))
                                        {
                                            break;
                                        }
                                        numOfNumPfx++;
                                    }
                                    // 新規作成
                                    catalog.deleteItem(effect);
                                    nspr.name = effect.name.Substring(numOfNumPfx);
                                    // The effect is deleted before the sprite takes its guid and
                                    // is added, so references to the old guid now resolve to the
                                    // new NSprite.
                                    nspr.guId = effect.guId;
                                    catalog.addItem(nspr);

                                    // Adds a motion with the same name that points at the new
                                    // sprite, so the sprite set lists each converted effect.
                                    var motion = new NSpriteSet.Motion();
                                    motion.name = nspr.name;
                                    motion.sprite.setGuid(nspr.guId);
                                    sprSet.motions.Add(motion);
                                }
                            }
                        }
                    }
                }
            }
        }

        //-------------------------------------------------------
        // インスタンスキャスト廃止によるキャストの向き調整
        //  ・キャストでイベントを使っている場合、向きが初期状態とずれる
        //     ・キャストのみ使われているイベントに対しては向きを変更しない
        //     　・しかし感情表現のアニメーションシートは初期位置から取っているため、
        //       　初期状態と状態が異なるとアニメーションシートも使えなくなってしまう
        //  ・向き変更できないため、「向きを変更しない」を自動的に設定する
        //-------------------------------------------------------
        static void directionConvertToNotChange(Catalog catalog, Event ev)
        {
            // Every sheet whose direction equals the first sheet's direction, the first sheet
            // included, gets -1; sheets with any other direction keep it. For example directions
            // 2, 2, 0 become -1, -1, 0. A null event or one with no sheets is left alone, and the
            // catalog argument is not read.
            if (ev != null && ev.sheetList.Count > 0)
            {
                var dir = ev.sheetList[0].direction;
                foreach (var sheet in ev.sheetList)
                {
                    if (sheet.direction == dir)
                        sheet.direction = -1;
                }
            }
        }

        //-------------------------------------------------------
        // ダイアログを開く関数にアニメーターフレームを設定できるようにする
        //-------------------------------------------------------
        static void funcDialogueConvert(Catalog catalog, Event ev)
        {
            // Snapshot of graphic resources taken once per event; wrappers created below are added
            // to it so later matches in the same call find them, and since the list is rebuilt
            // from the catalog on each call, wrappers created for earlier events are found too.
            List<RomItem> gfxList = catalog.getFilteredItemList<GfxResourceBase>();

            foreach (var sheet in ev.sheetList)
            {
                // スクリプトの取得
                var script = catalog.getItemFromGuid(sheet.script) as Script;
                // Sheets are converted only when their script resolves and the event sits on some
                // map, so scripts of events not placed on any map keep their old attributes.
                var map = Util.searchEventContainsMap(catalog, ev.guId);

                if (script != null && map != null)
                {
                    for (int i = 0; i < script.commands.Count; i++)
                    {
                        var command = script.commands[i];
                        if (command.type
                            == Command.FuncType.Dialogue)
                        {
                            // Every attribute of a Dialogue command is tested, not a fixed
                            // position, since any attribute whose guid resolves to a
                            // SliceAnimationSet is converted.
                            var attrs = command.attrList;
                            for (int j = 0; j < attrs.Count; j++)
                            {
                                var guid = attrs[j].GetGuid();
                                var animSet = catalog.getItemFromGuid<SliceAnimationSet>(guid);
                                // The attribute is rewritten to the guid of a GfxResourceBase that
                                // wraps the animation set, reusing the first wrapper whose
                                // gfxResourceId already holds that guid, otherwise creating one;
                                // the same guid swap is also applied as text to ev.templateInfo.
                                if (animSet != null)
                                {
                                    GfxResourceBase gfx = null;
                                    foreach (GfxResourceBase g in gfxList)
                                    {
                                        if (g.gfxResourceId.getGuid() == guid)
                                        {
                                            gfx = g;
                                            break;
                                        }
                                    }
                                    if (gfx == null)
                                    {
                                        // The new wrapper is named after the animation set, made
                                        // unique against the names in gfxList by CreateNewName.
                                        var name = CreateNewName(gfxList, animSet.Name);
                                        // The item type is obtained from signature 0x1128 through
                                        // the catalog's type table, and the new item takes its
                                        // category from the animation set.
                                        gfx = Catalog.createItem(Catalog.getTypeFromSignature(0x1128)) as GfxResourceBase;
                                        gfx.Name = name;
                                        gfx.category = animSet.getCategory();
                                        gfx.gfxResourceId.setResource(animSet);
                                        gfxList.Add(gfx);//同じイベント内で同じファイルから複数作られないように先に追加しておく
                                        catalog.addItem(gfx);
                                    }

                                    // テクスチャーをsrgbに設定する
                                    foreach (var item in animSet.items)
                                    {
                                        // Every texture used by the set's items is switched to
                                        // sRGB; items whose texture does not resolve to a Texture
                                        // are skipped, and textures already marked sRGB are not
                                        // touched.
                                        Texture tex = item.texture.getResource(null) as Texture;

                                        if (tex != null && !tex.Srgb)
                                            tex.Srgb = true;
                                    }

                                    (attrs[j] as GuidAttr).value = gfx.guId;

                                    //保存せずに起動したときのための対応
                                    ev.templateInfo = ev.templateInfo.Replace(animSet.guId.ToString(), gfx.guId.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }
        //-------------------------------------------------------
        // コマンドのバージョンアップ
        //-------------------------------------------------------
        static void funcCommandConvert(Catalog catalog, Event ev)
        {
            // Conditions existing at this moment; old commands stored a condition as a position in
            // this list, and the predefined conditions that doConvert adds later are not in it.
            List<RomItem> stateList = catalog.getFilteredItemList<Condition>();

            foreach (var sheet in ev.sheetList)
            {
                // スクリプトの取得
                var script = catalog.getItemFromGuid(sheet.script) as Script;
                var map = Util.searchEventContainsMap(catalog, ev.guId);

                // As in the other event passes, scripts of events not placed on a map are not
                // converted.
                if (script != null && map != null)
                {
                    for (int i = 0; i < script.commands.Count; i++)
                    {
                        var command = script.commands[i];
                        var attrs = command.attrList;

                        // For the listed command types saved with a rom version below 50, two
                        // IntAttr(0) entries are inserted at positions 0 and 2. For example [G, A,
                        // B] becomes [0, G, 0, A, B]. The check that attrs[0] is a GuidAttr keeps
                        // the insert from happening twice, since after it attrs[0] is an IntAttr.
                        switch (command.type)
                        {
                            case FuncType.ChangeMainMapCharacterGraphicWithFadeIn:
                            case FuncType.IsPlayerHIT:
                            case FuncType.DeleteMainMapEffect:
                            case FuncType.MoveMainMapEffect:
                            case FuncType.CreateMainMapEffect:
                            case FuncType.CheckMainMapEffect:
                            case FuncType.ChangeFilter:
                            case FuncType.ChangeCompass:
                            case FuncType.SetMessageWindowStyle:
                            case FuncType.ChangeMainMapCharacterGraphic:
                            case FuncType.SetMainMapCharacterColor:
                                if (Catalog.sLoadRomVersion < 50 && attrs[0] is GuidAttr)
                                {
                                    attrs.Insert(0, new IntAttr(0));
                                    attrs.Insert(2, new IntAttr(0));
                                }
                                break;
                        }
                        // Runs after the insertion above, so for CreateMainMapEffect attrs[3] is
                        // the entry that was at position 1 before the two zeros were added.
                        switch (command.type)
                        {
                            case FuncType.CreateMainMapEffect:
                                if (Catalog.sLoadRomVersion < 50 && attrs[3] is IntAttr)
                                {
                                    // The old int is a position in stateList; a position past the
                                    // end yields Guid.Empty. For example 2 with three conditions
                                    // gives the third condition's guid, and 5 gives Guid.Empty.
                                    int index = (attrs[3] as IntAttr).GetInt();
                                    attrs[3] = new GuidAttr(index < stateList.Count ? stateList[index].guId : System.Guid.Empty);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns inPrefix if no item in inList has that name, otherwise the first free
        /// "prefix_1", "prefix_2" and so on; with "Face" and "Face_1" taken the result is "Face_2".
        /// A null prefix skips the bare form and formats as "_0", "_1". Each trial scans the whole
        /// list.
        /// </summary>
        internal static string CreateNewName(List<RomItem> inList, string inPrefix)
        {
            const int MaxCreateTrial = Int32.MaxValue;
            for (int trial = 0; trial < MaxCreateTrial; trial++)
            {
                string target;
                if (inPrefix != null && trial == 0)
                {
                    target = inPrefix;
                }
                else
                {
                    target = string.Format("{0}_{1}", inPrefix, trial);
                }
                if (inList.FindIndex(item => item.name == target) < 0)
                {
                    return target;
                }
            }
            // Reached only after every trial up to Int32.MaxValue matched an existing name.
            return inPrefix;
        }

        /// <summary>
        /// Builds the spot attribute for a camera position. With no map, the attribute holds only
        /// the position. Otherwise it reuses a place within 0.01 units of pos whose half X by Z
        /// size is under 0.1, so point-like places qualify: a 0.4 × 0.4 place gives 0.08 and
        /// matches, a 1 × 1 place gives 0.5 and does not. If none fits, a new camera spot is
        /// created on the map.
        /// </summary>
        public static Mellero.Common.Rom.Script.SpotAttr getOrCreateSpotForCamera(Event self, Map evMap, Vector3 pos)
        {
            if (evMap == null)
            {
                return new SpotAttr(pos);
            }
            var place = evMap.places.FirstOrDefault(x =>
                Vector3.Distance(x.pos, pos) < 0.01f
                && 0.5f * x.size.X * x.size.Z < 0.1f
            );
            if (place != null)
            {
                return new SpotAttr(evMap.guId, place);
            }
            else
            {
                return new SpotAttr(evMap.guId, createNewSpotForCamera(self, evMap, pos));
            }
        }
        /// <summary>
        /// Creates a Camera-type place at pos named "Camera &lt;map&gt;/&lt;event&gt;"; a null map
        /// gives "Camera /&lt;event&gt;". Only a non-null map gives it a unique id and adds it to
        /// its places, so otherwise the returned place is not attached to any map. ev must not be
        /// null because its name is read directly.
        /// </summary>
        public static Place createNewSpotForCamera(Event ev, Map map, Vector3 pos)
        {
            Place spot = new Place(map);
            spot.setType(Place.PlaceType.Camera);
            spot.pos = pos;

            spot.name = "Camera " + map?.name + "/" + ev.name;
            if (map != null)
            {
                spot.id = map.getUniquePlaceID();
                map.places.Add(spot);
            }

            return spot;
        }
        /// <summary>
        /// Rewrites every ChangeCameraMode command in the event's sheets through convertCommand.
        /// convertCommand may insert a second command at i + 1, and the loop bound re-reads Count
        /// each time; the inserted command is SetTrackingCameraSheetV2, so it is never converted
        /// again.
        /// </summary>
        static void funcCameraConvertToNewFunc(Catalog catalog, Event ev)
        {

            foreach (var sheet in ev.sheetList)
            {
                // スクリプトの取得
                var script = catalog.getItemFromGuid(sheet.script) as Script;
                var map = Util.searchEventContainsMap(catalog, ev.guId);

                if (script != null && map != null)
                {
                    for (int i = 0; i < script.commands.Count; i++)
                    {
                        var command = script.commands[i];
                        if (command.type == Command.FuncType.ChangeCameraMode)
                        {
                            convertCommand(catalog, ev, script, i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces one ChangeCameraMode command with a ChangeCameraModeV2 command and, for setting
        /// types 0, 1 and 3, inserts a SetTrackingCameraSheetV2 right after it. The old attributes
        /// are a packed type word, the type-specific floats, a time and an optional count, read in
        /// that order with index2 as cursor.
        /// </summary>
        private static void convertCommand(Catalog catalog, Event evRom, Script script, int index)
        {
            int index2 = 0;
            Command command = script.commands[index];
            // The first attribute packs two values: the low 8 bits are the setting type and the
            // rest is how many setting attributes follow. For example 0x0503 gives type 3 with 5
            // setting attributes.
            int settingType = command.attrList[index2++].GetInt();

            int ofs = settingType >> 8;
            settingType &= 0xff;

            // state remembers where the setting attributes begin, so the count in ofs can be
            // compared with how many were read and used to jump past them.
            var state = index2;

            ThirdPersonCameraSettings original = null;
            bool convert = false;
            bool useEvent = false;
            // Type 0 reads angle X, angle Y, fov and distance; if ofs says more than those four
            // follow, the next value is the near clip. For example ofs 5 reads the clip and ofs 4
            // does not.
            if (settingType == 0)   //First Person
            {
                convert = true;
                useEvent = true;
                original = new ThirdPersonCameraSettings();

                original.angle.X = command.attrList[index2++].GetFloat();
                original.angle.Y = command.attrList[index2++].GetFloat();
                original.fov = command.attrList[index2++].GetFloat();
                original.distance = command.attrList[index2++].GetFloat();
                if (ofs > (index2 - state))
                {
                    original.nearClip = command.attrList[index2++].GetFloat();
                }
            }
            else if (settingType == 1)   //First Person Apply Contact
            {
                // Type 1 fixes distance at 0.1 and reads angles, fov and eye height. Like type 0
                // it marks the result to use an event as reference in the tracking command.
                convert = true;
                useEvent = true;
                original = new ThirdPersonCameraSettings();

                original.angle.X = command.attrList[index2++].GetFloat();
                original.angle.Y = command.attrList[index2++].GetFloat();
                original.distance = 0.1f;
                original.fov = command.attrList[index2++].GetFloat();
                original.eyeHeight = command.attrList[index2++].GetFloat();
                if (ofs > (index2 - state))
                {
                    original.nearClip = original.nearClip = command.attrList[index2++].GetFloat();
                }
            }
            else if (settingType == 3)   //Third Person
            {
                // Type 3 also reads an offset, which later becomes the spot the tracking camera
                // refers to; useEvent stays false for this type.
                convert = true;
                original = new ThirdPersonCameraSettings();

                original.offset.X = command.attrList[index2++].GetFloat();
                original.offset.Y = command.attrList[index2++].GetFloat();
                original.offset.Z = command.attrList[index2++].GetFloat();
                original.angle.X = command.attrList[index2++].GetFloat();
                original.angle.Y = command.attrList[index2++].GetFloat();
                original.fov = command.attrList[index2++].GetFloat();
                original.distance = command.attrList[index2++].GetFloat();
                if (ofs > (index2 - state))
                {
                    original.nearClip = command.attrList[index2++].GetFloat();
                }
            }
            else   //FPS
            {
                // Every other setting type is handled as FPS: distance 0.1, fov and eye height
                // read, and no tracking command is added since convert stays false.
                original = new ThirdPersonCameraSettings();
                original.distance = 0.1f;
                original.fov = command.attrList[index2++].GetFloat();
                original.eyeHeight = command.attrList[index2++].GetFloat();
                if (ofs > (index2 - state))
                {
                    original.nearClip = command.attrList[index2++].GetFloat();
                }
            }
            // When a count was packed, the cursor jumps to just past the declared settings
            // regardless of how many were read; for example type 0 with ofs 6 starts at 1 and
            // reads 5 values, and then moves on to 7. With ofs 0 the time follows directly after
            // the values read.
            if (ofs > 0)
            {
                index2 = state + ofs;
            }

            float time = command.attrList[index2++].GetFloat();

            // The optional trailing int is stored plus one; when it is absent the target type
            // defaults to 1.
            int num = 1;
            if (command.attrList.Count > index2)
            {
                num = command.attrList[index2++].GetInt() + 1;
            }

            // Attribute order of the replacement is distance, fov, eye height, near clip, time,
            // wait flag; convertOldToNewCamera reads the first five back in this order.
            Command swapCommand = new Command();
            swapCommand.type = Command.FuncType.ChangeCameraModeV2;
            swapCommand.pushAttr(original.distance);
            swapCommand.pushAttr(original.fov);
            swapCommand.pushAttr(original.eyeHeight);
            swapCommand.pushAttr(original.nearClip);
            swapCommand.pushAttr(time);          // (sec)
            // The wait flag is set only when no tracking command follows, so the pair of new
            // commands runs as one step.
            swapCommand.pushAttr(!convert);// wait

            // The replacement takes the old command's slot, so the caller's index still points at
            // it and the command count stays the same.
            script.commands[index] = swapCommand;


            if (convert)
            {
                swapCommand = new Command();
                swapCommand.type = Command.FuncType.SetTrackingCameraSheetV2;
                swapCommand.pushAttr(num);               // targetType
                swapCommand.pushAttr(0);    // evCamera

                swapCommand.pushAttr(time); // time (sec)
                // Reference type 0 is written for the first-person types and 2 for type 3, and the
                // next attribute follows from it: an int 0 for type 0, or a spot attribute built
                // from the old offset for type 2.
                swapCommand.pushAttr(useEvent ? 0 : 2);              // referenceType

                if (useEvent)
                {
                    swapCommand.pushAttr(0);    // referenceEvent
                }
                else
                {
                    // The spot attribute is appended only when the event's map is found, through
                    // getOrCreateSpotForCamera, which reuses a point-like place at that position
                    // or creates one.
                    Map refMap = Util.searchEventContainsMap(catalog, evRom.guId);
                    if (refMap != null)
                    {
                        swapCommand.attrList.Add(getOrCreateSpotForCamera(evRom, refMap, original.offset));
                    }
                }

                // Angles follow the reference attribute; Z is never read from the old command, so
                // it holds ThirdPersonCameraSettings' default.
                swapCommand.pushAttr(original.angle.X);   // xAngle
                swapCommand.pushAttr(original.angle.Y);     // yAngle
                swapCommand.pushAttr(original.angle.Z);    // zAngle

                swapCommand.pushAttr(true);      // waitFlag

                script.commands.Insert(index + 1, swapCommand);
            }
        }
        //-------------------------------------------------------
        // 位置指定をスポットに変更
        //-------------------------------------------------------
        static void locationConvertToSpot(Catalog catalog, Event ev)
        {
            // Replaces coordinate-based move targets with map spots. Commands whose first
            // attribute is already a SpotAttr are skipped, so running this again changes nothing.
            foreach (var sheet in ev.sheetList)
            {
                // スクリプトの取得
                var script = catalog.getItemFromGuid(sheet.script) as Script;
                var map = Util.searchEventContainsMap(catalog, ev.guId);
                if (script != null && map != null)
                {
                    foreach (var command in script.commands)
                    {
                        var attrIndex = 0;
                        // 指定したスポットに移動
                        if (command.type == Command.FuncType.MoveToLocation)
                        {
                            // Old layout [mapGuid, x, z, ...]. Once the three are read attrIndex
                            // is 3; two RemoveAt(0) calls drop the map guid and x, and the former
                            // z slot, now at 0, is replaced by the spot. For example [G, 5, 7, d]
                            // becomes [Spot, d].
                            if (!(command.attrList[attrIndex] is SpotAttr))
                            {
                                // 位置指定の変更
                                var mapRomGuid = command.attrList[attrIndex++].GetGuid();
                                var mapRomObj = catalog.getItemFromGuid(mapRomGuid);
                                // An empty map guid, or one that resolves to nothing, falls back
                                // to the map the event sits on.
                                if (mapRomGuid == Guid.Empty || mapRomObj == null)
                                    mapRomObj = map;


                                var x = command.attrList[attrIndex++].GetInt();
                                var z = command.attrList[attrIndex++].GetInt();

                                // The spot is created or found on the target map but named after
                                // the event's own map.
                                var newSpot = getOrCreateNewSpot(ev, map, mapRomObj, x, z);       // 新変数

                                // 座標指定を削除
                                command.attrList.RemoveAt(attrIndex - 3);
                                command.attrList.RemoveAt(attrIndex - 3);

                                // 位置をスポット指定で代入
                                command.attrList[attrIndex - 3] = new Common.Rom.Script.SpotAttr(mapRomObj.guId, newSpot);
                            }
                        }
                        else if (command.type == Command.FuncType.MoveToMarker)
                        {
                            // 位置指定の変更
                            if (!(command.attrList[attrIndex] is SpotAttr))
                            {
                                // Old layout [x, z, ...] always on the event's own map. With
                                // attrIndex 2 one RemoveAt(0) drops x and the former z slot is
                                // replaced, so [5, 7, d] becomes [Spot, d]. The spot attribute
                                // carries Guid.Empty as map guid.
                                Map mapRom = map;
                                var x = command.attrList[attrIndex++].GetInt();
                                var z = command.attrList[attrIndex++].GetInt();

                                var newSpot = getOrCreateNewSpot(ev, map, mapRom, x, z);       // 新変数

                                // 座標指定を削除
                                command.attrList.RemoveAt(attrIndex - 2);

                                // 位置をスポット指定で代入
                                command.attrList[attrIndex - 2] = new Common.Rom.Script.SpotAttr(System.Guid.Empty, newSpot);
                            }
                        }


                    }
                }
            }
        }
        /// <summary>
        /// Returns a place on mapRom for the tile at (x, z), reusing any existing place whose
        /// position lies inside that tile, so several commands aimed at one tile share a spot. When
        /// mapRom is not a Map nothing is reused or attached, and the new place is returned without
        /// an id.
        /// </summary>
        public static Common.Rom.Map.Place getOrCreateNewSpot(Event ev, Map evMap, RomItem mapRom, int x, int z)
        {
            var map = mapRom as Map;
            if (map != null)
            {
                var spot = map.places.FirstOrDefault(item =>
                {
                    var pos = item.pos;
                    // The tile covers x ≤ X < x + 1 and z ≤ Z < z + 1; for x = 3, z = 4 a place at
                    // (3.2, ?, 4.9) matches and one at (4.0, ?, 4.0) does not.
                    return x <= pos.X && pos.X < (x + 1)
                    && z <= pos.Z && pos.Z < (z + 1);
                });
                if (spot != null)
                {
                    return spot;
                }
            }
            // Height defaults to 1 when no map is available to measure.
            float y = 1.0f;
            if (map != null)
            {
                // A temporary MapData is built without graphics only to read the adjusted terrain
                // height at the tile, and Destroy is called on it right after.
                var mapData = new MapData(null);
                mapData.setRomWithoutGraphics(map);
                y = mapData.getAdjustedHeight(x, z);
                mapData.Destroy();
            }


            Place new_spot = new Place(map);
            // New spots sit at the tile centre: x = 3, z = 4 gives (3.5, y, 4.5).
            new_spot.pos = new Vector3(x + 0.5f, y, z + 0.5f);
            // Named "From <event map>/<event>"; the null-conditional operators leave a blank where
            // either is missing.
            new_spot.name = "From " + evMap?.name + "/" + ev?.name;
            if (map != null)
            {
                new_spot.id = map.getUniquePlaceID();
                map.places.Add(new_spot);
            }

            return new_spot;
        }
        //-------------------------------------------------------
        // 旧カメラオブジェクトのカメラを新カメラに変換
        //-------------------------------------------------------
        static void convertOldToNewCamera(Catalog catalog)
        {
            // camera is filled by each Camera.createNewCamera call through its ref argument; every
            // block below configures it only when that call returns false.
            Camera camera = null;

            Map startMap = null;
            Vector3 offset = new Vector3(0, 0, 0);

            // Without a start map that resolves to a Map no cameras are converted at all,
            // including battle and event cameras.
            startMap = catalog.getItemFromGuid(catalog.getGameSettings().startMap) as Map;
            if (startMap == null)
                return;

            //----------------------------------------------
            // 戦闘前
            //----------------------------------------------
            if (!Camera.createNewCamera(catalog, "", "cam_default", "#cam_default", Camera.NodeType.Group, Camera.CameraType.Normal, startMap.guId, ref camera))
            {
                // A start map without its own third-person camera gets a default: distance 22, eye
                // height 0.6, fov 10, pitch -40. The offset passed on carries the eye height in Y
                // while the settings' own offset is zeroed.
                if (startMap.tpCamera == null)
                {
                    var cam = new ThirdPersonCameraSettings();
                    cam.distance = 22;
                    cam.eyeHeight = 0.6f;
                    cam.fov = 10;
                    cam.angle.X = -40;

                    offset.Y = cam.eyeHeight;
                    cam.offset.X = cam.offset.Y = cam.offset.Z = 0;
                    camera.convertOldCameraToNewCamera(1f, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, cam, cam);
                }
                else
                {
                    // The start map's own camera settings are edited in place: their offset is
                    // zeroed before conversion, and the change stays on the map.
                    var cam = startMap.tpCamera;
                    cam.offset.X = cam.offset.Y = cam.offset.Z = 0;
                    offset.Y = startMap.tpCamera.eyeHeight;
                    camera.convertOldCameraToNewCamera(1f, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, cam, cam);
                }
            }



            Map battleBg; //モデルのmap
            // Yields the battle background map and the battle field centre; the centre becomes the
            // base offset for all battle cameras.
            getStartBattleBg(catalog, out battleBg, out offset);

            //バトル開始
            var mapGuId = battleBg == null ? catalog.getGameSettings().startMap : battleBg.guId;
            // Only the centre's height survives, and the battle start eye height is added to it,
            // so every battle camera uses offset (0, centre.Y + eyeHeight, 0). When no background
            // map was found, the cameras belong to the start map.
            offset.X = 0;
            offset.Z = 0;
            offset.Y += catalog.getGameSettings().battleCamera.start.eyeHeight;//目線の高さ分上げる
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_START, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                // Each battle camera transitions from one stored setting to another over the
                // matching battleCamera time and is then raised 0.5 units with addPosition.
                camera.convertOldCameraToNewCamera(catalog.getGameSettings().battleCamera.startTime, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, catalog.getGameSettings().battleCamera.start, catalog.getGameSettings().battleCamera.normal);
                camera.addPosition(new Vector3(0, 0.5f, 0));
            }

            //待機
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_WAIT, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                camera.convertOldCameraToNewCamera(catalog.getGameSettings().battleCamera.startTime, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, catalog.getGameSettings().battleCamera.normal, catalog.getGameSettings().battleCamera.normal);
                camera.addPosition(new Vector3(0, 0.5f, 0));
            }

            // Found after the start camera is created and before the skill and item cameras, whose
            // key frame lists get its last key frame appended so they finish on the battle start
            // view.
            Camera normalCam = Camera.findCamera(catalog, "BATTLE", Camera.NAME_BATTLE_START);

            //攻撃
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_ATTACK, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                camera.convertOldCameraToNewCamera(catalog.getGameSettings().battleCamera.attackTime, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, catalog.getGameSettings().battleCamera.attackStart, catalog.getGameSettings().battleCamera.attackEnd);
                camera.addPosition(new Vector3(0, 0.5f, 0));
            }

            //スキル使用
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_USE_SKILL, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                camera.convertOldCameraToNewCamera(catalog.getGameSettings().battleCamera.skillTime, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, catalog.getGameSettings().battleCamera.skillStart, catalog.getGameSettings().battleCamera.skillEnd);
                camera.addPosition(new Vector3(0, 0.5f, 0));

                camera.keyFrameList.Add(normalCam.getLastKeyFrame());
            }

            //アイテム使用
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_USE_ITEM, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                camera.convertOldCameraToNewCamera(catalog.getGameSettings().battleCamera.itemTime, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, catalog.getGameSettings().battleCamera.itemStart, catalog.getGameSettings().battleCamera.itemEnd);
                camera.addPosition(new Vector3(0, 0.5f, 0));

                camera.keyFrameList.Add(normalCam.getLastKeyFrame());
            }

            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_RESULT, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                camera.convertOldCameraToNewCamera(catalog.getGameSettings().battleCamera.resultTime, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, catalog.getGameSettings().battleCamera.resultStart, catalog.getGameSettings().battleCamera.resultEnd);
                camera.addPosition(new Vector3(0, 0.5f, 0));

                // Redistributes key frame heights linearly from the first frame's Y down to 0.
                // Three frames starting at 1.2 give delta -0.6 and heights 1.2, 0.6, 0. With a
                // single frame only that frame is assigned and it keeps its height.
                var y = camera.keyFrameList[0].position.Y;
                var delta = -y / (camera.keyFrameList.Count - 1);
                for (int i = 0; i < camera.keyFrameList.Count; i++)
                {
                    camera.keyFrameList[i].position.Y = y;
                    y += delta;
                }
            }

            //全滅演出
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_WIPE, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                camera.convertOldCameraToNewCamera(catalog.getGameSettings().battleCamera.wipeTime, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, catalog.getGameSettings().battleCamera.wipeStart, catalog.getGameSettings().battleCamera.wipeEnd);
            }

            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_CHANGE, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                // Rotations are composed Z, then X, then Y; here only a 180-degree turn about Y is
                // non-zero. Both key frames, at 0 and 40, are the same, so this camera holds
                // still.
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(180));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(0, 0, -2), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.2f, 0.0f));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(0, 0, -2), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.2f, 0.0f));
            }
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_ENTER, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(76)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(0));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(4, 0, 2), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(4, 0, 2), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
            }
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_LEAVE, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(76)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(0));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(4, 0, 2), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(4, 0, 2), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
            }
            //アイテム捕獲使用カメラ
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_USE_CAPTURE_ITEM, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                // This camera moves between two key frames: from (-4, 0, 4) turned -45 degrees
                // about Y at frame 0 to (0, 0, 4) with no rotation at frame 40.
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(-45));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(-4, 0, 4), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
                rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(0));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(0, 0, 4), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
            }
            //捕獲演出
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_CAPTURE, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                // Moves from (0, 0, 10) to (0, 0, 5) between frames 0 and 40 without rotating.
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(0));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(0, 0, 10), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(0, 0, 5), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
            }
            //確認演出
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_CHECK_CAPTURE, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(0));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(0, 0, 5), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(0, 0, 5), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
            }
            //捕獲成功演出
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_CAPTURE_SUCCESS, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(0));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(0, 0, 5), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(0, 0, 5), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
            }
            //捕獲失敗演出
            if (!Camera.createNewCamera(catalog, "BATTLE", Camera.NAME_BATTLE_CAPTURE_FAILED, "#cam_battle", Camera.NodeType.Group, Camera.CameraType.Battle, mapGuId, ref camera))
            {
                var rot = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(0)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(0));
                camera.createKeyFrame(0, rot.Rotation, new Vector3(0, 0, 5), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
                camera.createKeyFrame(40, rot.Rotation, new Vector3(0, 0, 5), new Vector3(15, 1, 0), Camera.TargetType.None, Guid.Empty, new Vector3(0.0f, 0.6f, 0.0f));
            }

            string categoryFolder;

            //----------------------------------------------
            //マップ毎のカメラ作る
            //----------------------------------------------
            foreach (var m in catalog.getFilteredItemList(typeof(Map)))
            {
                Map map = m as Map;
                // Cameras for a map are filed under "category/name" using the platform's directory
                // separator, or just the name when the category is empty.
                categoryFolder = map.category.Length > 0 ? map.category + Path.DirectorySeparatorChar + map.Name : map.Name;


                // Only maps with their own third-person camera get a map camera; that camera's
                // offset is zeroed in place and its eye height passed as the offset instead.
                if (map.tpCamera != null)
                {
                    if (!Camera.createNewCamera(catalog, categoryFolder, Camera.NAME_MAP, "#cam_map", Camera.NodeType.Camera, Camera.CameraType.Normal, map.guId, ref camera))
                    {
                        var cam = map.tpCamera;
                        cam.offset.X = cam.offset.Y = cam.offset.Z = 0;
                        offset = new Vector3(0, map.tpCamera.eyeHeight, 0);
                        camera.convertOldCameraToNewCamera(1f, Camera.TargetType.None, Camera.TargetType.None, Guid.Empty, Guid.Empty, offset, cam, cam);
                    }
                }

            }
            //----------------------------------------------
            // ダイアログ内で使われているカメラの演出に変更
            //----------------------------------------------

            var evList = catalog.getFilteredItemList(typeof(Event));
            // One counter across all events, so the names cam_event0, cam_event1 and so on do not
            // repeat within a run; it is incremented even when the camera already exists.
            int eventCameraNum = 0;
            foreach (var d in evList)
            {
                var dialogue = d as Event;
                foreach (var sheet in dialogue.sheetList)
                {
                    // スクリプトの取得
                    var script = catalog.getItemFromGuid(sheet.script) as Script;
                    var map = Util.searchEventContainsMap(catalog, dialogue.guId);

                    if (script != null && map != null)
                    {
                        // Per-sheet state: the last ChangeCameraModeV2 values (distance, fov, eye
                        // height, near clip) and the last reference are carried forward, because
                        // tracking commands do not repeat them and start their transition from
                        // them.
                        ThirdPersonCameraSettings oldTpCamera = null;
                        float eye = 0;
                        float distance = 0;
                        float oldfov = 0;
                        float oldclip = 0;
                        Camera.TargetType refType = Camera.TargetType.None;
                        Guid refGuid = Guid.Empty;

                        for (int i = 0; i < script.commands.Count; i++)
                        {
                            var command = script.commands[i];
                            switch (command.type)
                            {
                                case Script.Command.FuncType.EndForChoiceTable:
                                    continue;
                                case Script.Command.FuncType.ChangeCameraModeV2:
                                    {
                                        categoryFolder = map.category.Length > 0 ? map.category + Path.DirectorySeparatorChar + map.Name : map.Name;
                                        string cameraName = "cam_event" + eventCameraNum.ToString();
                                        eventCameraNum++;
                                        // camera is reset first; when createNewCamera returns true
                                        // the old command is left in the script unchanged and the
                                        // carried state is not updated.
                                        camera = null;
                                        if (Camera.createNewCamera(catalog, categoryFolder, cameraName, "#cam_event", Camera.NodeType.Camera, Camera.CameraType.Normal, map.guId, ref camera))
                                            continue;

                                        var tpCamera = new ThirdPersonCameraSettings();
                                        int index2 = 0;
                                        tpCamera.offset.X = tpCamera.offset.Y = tpCamera.offset.Z = 0;
                                        // Reads attributes in the order convertCommand wrote them:
                                        // distance, fov, eye height, near clip, time. Each value
                                        // also updates the state carried to later tracking
                                        // commands.
                                        tpCamera.distance = distance = command.attrList[index2++].GetFloat();
                                        tpCamera.fov = oldfov = command.attrList[index2++].GetFloat();
                                        tpCamera.eyeHeight = eye = command.attrList[index2++].GetFloat();
                                        tpCamera.nearClip = oldclip = command.attrList[index2++].GetFloat();
                                        // The stored time is scaled by 60 before being given to
                                        // the camera.
                                        float time = command.attrList[index2++].GetFloat() * 60;   // 秒に変更するならここだけでOK
                                        bool waitFlag = true;

                                        camera.flag |= (uint)Camera.CameraFlag.StateChanged;
                                        offset = new Vector3(0, tpCamera.eyeHeight, 0);
                                        camera.convertOldCameraToNewCamera(time, refType, refType, refGuid, refGuid, offset, tpCamera, tpCamera);
                                        oldTpCamera = tpCamera;

                                        // The command is replaced in the same slot with
                                        // ChangeCameraByAction pointing at the new camera and
                                        // waiting, so i still indexes the replacement and the loop
                                        // does not skip anything.
                                        script.commands.RemoveAt(i);
                                        Command swapCommand = new Command();
                                        swapCommand.type = Command.FuncType.ChangeCameraByAction;
                                        swapCommand.pushAttr(camera.guId);
                                        swapCommand.pushAttr(waitFlag);      // waitFlag
                                        script.commands.Insert(i, swapCommand);
                                    }
                                    break;
                                case Script.Command.FuncType.SetTrackingCameraSheetV2:
                                    {
                                        categoryFolder = map.category.Length > 0 ? map.category + Path.DirectorySeparatorChar + map.Name : map.Name;
                                        string cameraName = "cam_event" + eventCameraNum.ToString();
                                        eventCameraNum++;
                                        // The previous reference is saved first so the camera can
                                        // move from the old target to the new one.
                                        var oldRefType = refType;
                                        var oldRefGuid = refGuid;
                                        if (!Camera.createNewCamera(catalog, categoryFolder, cameraName, "#cam_event", Camera.NodeType.Camera, Camera.CameraType.Normal, map.guId, ref camera))
                                        {
                                            var tpCamera = new ThirdPersonCameraSettings();
                                            tpCamera.offset.X = tpCamera.offset.Y = tpCamera.offset.Z = 0;
                                            int index2 = 0;
                                            // Attribute order written by convertCommand: target
                                            // type, event-camera flag, time, reference type, one
                                            // reference attribute, then angles X, Y, Z.
                                            int targetType = command.attrList[index2++].GetInt();
                                            int evCamera = command.attrList[index2++].GetInt();
                                            float time = command.attrList[index2++].GetFloat() * 60;
                                            int referenceType = command.attrList[index2++].GetInt();
                                            // Reference type 1 takes an object guid. Type 2 looks
                                            // up the place whose id matches the spot attribute on
                                            // this event's map; when none matches, the previous
                                            // reference stays in effect. Any other type clears the
                                            // reference.
                                            if (referenceType == 1)   //object
                                            {
                                                refType = Camera.TargetType.Object;
                                                refGuid = command.attrList[index2].GetGuid();
                                            }
                                            else if (referenceType == 2)
                                            {
                                                SpotAttr attr = command.attrList[index2] as SpotAttr;
                                                var place = map.places.FirstOrDefault(x => x.id == attr.id);

                                                if (place != null)
                                                {
                                                    refType = Camera.TargetType.Place;
                                                    refGuid = place.guId;
                                                }
                                            }
                                            else
                                            {
                                                refType = Camera.TargetType.None;
                                                refGuid = Guid.Empty;
                                            }
                                            // Steps past the single reference attribute whatever
                                            // its type, to reach the angles.
                                            index2 += 1;
                                            tpCamera.angle.X = command.attrList[index2++].GetFloat();
                                            tpCamera.angle.Y = command.attrList[index2++].GetFloat();
                                            tpCamera.angle.Z = command.attrList[index2++].GetFloat();

                                            bool waitFlag = true;

                                            // Distance, fov, eye height and clip come from the
                                            // most recent ChangeCameraModeV2 in this sheet, or 0
                                            // if none came earlier.
                                            tpCamera.distance = distance;
                                            tpCamera.fov = oldfov;
                                            tpCamera.eyeHeight = eye;
                                            tpCamera.nearClip = oldclip;
                                            offset = new Vector3(0, tpCamera.eyeHeight, 0);

                                            // A non-zero event-camera flag marks the camera with
                                            // TimeChanged and stores the scaled time as its wait.
                                            if (evCamera != 0)
                                            {
                                                camera.flag |= (uint)Camera.CameraFlag.TimeChanged;
                                                camera.wait = time;
                                            }

                                            // The transition starts from the previous camera
                                            // settings of this sheet when there are any, otherwise
                                            // from the new ones, and from the saved old reference
                                            // to the new one.
                                            camera.convertOldCameraToNewCamera(time, oldRefType, refType, oldRefGuid, refGuid, offset, oldTpCamera ?? tpCamera, tpCamera, 2, targetType);
                                            oldTpCamera = tpCamera;

                                            // Replaced in the same slot as the ChangeCameraModeV2
                                            // case, keeping later indices valid.
                                            script.commands.RemoveAt(i);

                                            Command swapCommand = new Command();
                                            swapCommand.type = Command.FuncType.ChangeCameraByAction;
                                            swapCommand.pushAttr(camera.guId);
                                            swapCommand.pushAttr(waitFlag);      // waitFlag
                                            script.commands.Insert(i, swapCommand);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Outputs the battle background map and the battle field centre used by the battle
        /// cameras.
        /// </summary>
        static void getStartBattleBg(Catalog catalog, out Map battleBg, out Vector3 center)
        {
            // bgGuid starts as the result of doConvertBattleBg with an empty guid and is then
            // replaced by what the start map chooses from its battle setting.
            var bgGuid = Map.doConvertBattleBg(catalog, System.Guid.Empty);
            var startMap = catalog.getItemFromGuid(catalog.getGameSettings().startMap) as Map;
            var battleSetting = startMap.mapBattleSetting;
            // The default centre is used unless the chosen background is a map that is not
            // read-only.
            center = BattleCharacterPosition.DEFAULT_BATTLE_FIELD_CENTER;
            if (startMap != null)
            {
                bgGuid = startMap.getBattleBg(catalog, battleSetting);
            }


            // A guid that does not resolve to a Map falls back to the default 3D battle
            // background, which may itself be null if that item is absent.
            battleBg = catalog.getItemFromGuid(bgGuid) as Map;
            if (battleBg == null)
                battleBg = catalog.getItemFromGuid(Map.DEFAULT_3D_BATTLEBG) as Map;

            // バトル背景がマップならマップ上のバトル領域中心を設定
            if (battleBg != null && !battleBg.isReadOnly())
            {
                if (startMap != null)
                {
                    // The centre comes from the start map's battle setting with height 0, so only
                    // X and Z are taken from it.
                    center = new Vector3(battleSetting.battleBgCenterX, 0, battleSetting.battleBgCenterZ);
                }
            }
        }
        /// <summary>
        /// Brings every menu layout in the game settings up to layout version 5. A layout that is
        /// empty, or whose first item has an older version, is replaced wholesale by its preset, so
        /// any edits in an old layout are discarded. Raising the constant regenerates every layout
        /// on the next load.
        /// </summary>
        static void convertNewMenuItem(Catalog catalog)
        {
            const int version = 5;
            var gameSettings = catalog.getGameSettings();
            // Nothing is done without game settings.
            if (gameSettings == null) return;

            // Each preset is expected to contain at least one item, since the version stamp is
            // written to items[0] right after it is built.
            if (gameSettings.menuSettings.items.Count == 0)
            {
                gameSettings.menuSettings = new MenuSettings(PresetLayoutType.MenuWindow);
                gameSettings.menuSettings.items[0].version = version;
            }
            else if (gameSettings.menuSettings.items[0].version < version)
            {
                gameSettings.menuSettings = new MenuSettings(PresetLayoutType.MenuWindow);
                gameSettings.menuSettings.items[0].version = version;
            }

            if (gameSettings.loadingScreen.items.Count == 0)
            {
                gameSettings.loadingScreen = new MenuSettings(PresetLayoutType.LoadingScreen);
                gameSettings.loadingScreen.items[0].version = version;
            }
            else if (gameSettings.loadingScreen.items[0].version < version)
            {
                gameSettings.loadingScreen = new MenuSettings(PresetLayoutType.LoadingScreen);
                gameSettings.loadingScreen.items[0].version = version;
            }
            if (gameSettings.mapNameSettings.items.Count == 0)
            {
                gameSettings.mapNameSettings = new MenuSettings(PresetLayoutType.MapDiscriptionWindow);
                gameSettings.mapNameSettings.items[0].version = version;

                // The map name window also gets its width from the screen width, but only when
                // that width is positive; otherwise the preset width stays.
                if (gameSettings.screenWidth > 0)
                {
                    gameSettings.mapNameSettings.SetMapNameWidth(gameSettings.screenWidth);
                }
            }
            else if (gameSettings.mapNameSettings.items[0].version < version)
            {
                gameSettings.mapNameSettings = new MenuSettings(PresetLayoutType.MapDiscriptionWindow);
                gameSettings.mapNameSettings.items[0].version = version;

                if (gameSettings.screenWidth > 0)
                {
                    gameSettings.mapNameSettings.SetMapNameWidth(gameSettings.screenWidth);
                }
            }
            if (gameSettings.gameoverSettings.items.Count == 0)
            {
                gameSettings.gameoverSettings = new MenuSettings(PresetLayoutType.GameoverScreen);
                gameSettings.gameoverSettings.items[0].version = version;
            }
            else if (gameSettings.gameoverSettings.items[0].version < version)
            {
                gameSettings.gameoverSettings = new MenuSettings(PresetLayoutType.GameoverScreen);
                gameSettings.gameoverSettings.items[0].version = version;
            }

            if (gameSettings.gamestartSettings.items.Count == 0)
            {
                gameSettings.gamestartSettings = new MenuSettings(PresetLayoutType.GamestartMenu);
                gameSettings.gamestartSettings.items[0].version = version;
            }
            else if (gameSettings.gamestartSettings.items[0].version < version)
            {
                gameSettings.gamestartSettings = new MenuSettings(PresetLayoutType.GamestartMenu);
                gameSettings.gamestartSettings.items[0].version = version;
            }

            if (gameSettings.gameclearSettings.items.Count == 0)
            {
                gameSettings.gameclearSettings = new MenuSettings(PresetLayoutType.GameclearScreen);
                gameSettings.gameclearSettings.items[0].version = version;
            }
            else if (gameSettings.gameclearSettings.items[0].version < version)
            {
                gameSettings.gameclearSettings = new MenuSettings(PresetLayoutType.GameclearScreen);
                gameSettings.gameclearSettings.items[0].version = version;
            }

            if (gameSettings.messageWindowSettings.items.Count == 0)
            {
                gameSettings.messageWindowSettings = new MenuSettings(PresetLayoutType.MessageWindow);
                gameSettings.messageWindowSettings.items[0].version = version;
            }
            else if (gameSettings.messageWindowSettings.items[0].version < version)
            {
                gameSettings.messageWindowSettings = new MenuSettings(PresetLayoutType.MessageWindow);
                gameSettings.messageWindowSettings.items[0].version = version;
            }

            if (gameSettings.openingDemoSettings.items.Count == 0)
            {
                gameSettings.openingDemoSettings = new MenuSettings(PresetLayoutType.OpeningDemo);
                gameSettings.openingDemoSettings.items[0].version = version;
            }
            else if (gameSettings.openingDemoSettings.items[0].version < version)
            {
                gameSettings.openingDemoSettings = new MenuSettings(PresetLayoutType.OpeningDemo);
                gameSettings.openingDemoSettings.items[0].version = version;
            }

            if (gameSettings.endingDemoSettings.items.Count == 0)
            {
                gameSettings.endingDemoSettings = new MenuSettings(PresetLayoutType.EndingDemo);
                gameSettings.endingDemoSettings.items[0].version = version;
            }
            else if (gameSettings.endingDemoSettings.items[0].version < version)
            {
                gameSettings.endingDemoSettings = new MenuSettings(PresetLayoutType.EndingDemo);
                gameSettings.endingDemoSettings.items[0].version = version;
            }

            if (gameSettings.staffRollSettings.items.Count == 0)
            {
                gameSettings.staffRollSettings = new MenuSettings(PresetLayoutType.StaffRoll);
                gameSettings.staffRollSettings.items[0].version = version;
            }
            else if (gameSettings.staffRollSettings.items[0].version < version)
            {
                gameSettings.staffRollSettings = new MenuSettings(PresetLayoutType.StaffRoll);
                gameSettings.staffRollSettings.items[0].version = version;
            }

            if (gameSettings.virtualControllerSettings.items.Count == 0)
            {
                gameSettings.virtualControllerSettings = new MenuSettings(PresetLayoutType.VirtualController);
                gameSettings.virtualControllerSettings.items[0].version = version;
            }
            else if (gameSettings.virtualControllerSettings.items[0].version < version)
            {
                gameSettings.virtualControllerSettings = new MenuSettings(PresetLayoutType.VirtualController);
                gameSettings.virtualControllerSettings.items[0].version = version;
            }

            if (gameSettings.choicesWindowSettings.items.Count == 0)
            {
                gameSettings.choicesWindowSettings = new MenuSettings(PresetLayoutType.ChoicesWindow);
                gameSettings.choicesWindowSettings.items[0].version = version;
            }
            else if (gameSettings.choicesWindowSettings.items[0].version < version)
            {
                gameSettings.choicesWindowSettings = new MenuSettings(PresetLayoutType.ChoicesWindow);
                gameSettings.choicesWindowSettings.items[0].version = version;
            }

            if (gameSettings.shopWindowSettings.items.Count == 0)
            {
                gameSettings.shopWindowSettings = new MenuSettings(PresetLayoutType.ShopWindow);
                gameSettings.shopWindowSettings.items[0].version = version;
            }
            else if (gameSettings.shopWindowSettings.items[0].version < version)
            {
                gameSettings.shopWindowSettings = new MenuSettings(PresetLayoutType.ShopWindow);
                gameSettings.shopWindowSettings.items[0].version = version;
            }

            if (gameSettings.battle2dSettings.items.Count == 0)
            {
                gameSettings.battle2dSettings = new MenuSettings(PresetLayoutType.Battle2D);
                gameSettings.battle2dSettings.items[0].version = version;
            }
            else if (gameSettings.battle2dSettings.items[0].version < version)
            {
                gameSettings.battle2dSettings = new MenuSettings(PresetLayoutType.Battle2D);
                gameSettings.battle2dSettings.items[0].version = version;
            }

            if (gameSettings.battle3dSettings.items.Count == 0)
            {
                gameSettings.battle3dSettings = new MenuSettings(PresetLayoutType.Battle3D);
                gameSettings.battle3dSettings.items[0].version = version;
            }
            else if (gameSettings.battle3dSettings.items[0].version < version)
            {
                gameSettings.battle3dSettings = new MenuSettings(PresetLayoutType.Battle3D);
                gameSettings.battle3dSettings.items[0].version = version;
            }

            if (gameSettings.mapWindowSettings.items.Count == 0)
            {
                gameSettings.mapWindowSettings = new MenuSettings(PresetLayoutType.MapWindow);
                gameSettings.mapWindowSettings.items[0].version = version;
            }
            else if (gameSettings.mapWindowSettings.items[0].version < version)
            {
                gameSettings.mapWindowSettings = new MenuSettings(PresetLayoutType.MapWindow);
                gameSettings.mapWindowSettings.items[0].version = version;
            }
            if (gameSettings.memberWindowSettings.items.Count == 0)
            {
                gameSettings.memberWindowSettings = new MenuSettings(PresetLayoutType.MemberWindow);
                gameSettings.memberWindowSettings.items[0].version = version;
            }
            else if (gameSettings.memberWindowSettings.items[0].version < version)
            {
                gameSettings.memberWindowSettings = new MenuSettings(PresetLayoutType.MemberWindow);
                gameSettings.memberWindowSettings.items[0].version = version;
            }

            if (gameSettings.dictionaryWindowSettings.items.Count == 0)
            {
                gameSettings.dictionaryWindowSettings = new MenuSettings(PresetLayoutType.DictionaryWindow);
                gameSettings.dictionaryWindowSettings.items[0].version = version;
            }
            else if (gameSettings.dictionaryWindowSettings.items[0].version < version)
            {
                gameSettings.dictionaryWindowSettings = new MenuSettings(PresetLayoutType.DictionaryWindow);
                gameSettings.dictionaryWindowSettings.items[0].version = version;
            }

            if (gameSettings.scoreBoardSettings.items.Count == 0)
            {
                gameSettings.scoreBoardSettings = new MenuSettings(PresetLayoutType.ScoreBoard);
                gameSettings.scoreBoardSettings.items[0].version = version;
            }
            else if (gameSettings.scoreBoardSettings.items[0].version < version)
            {
                gameSettings.scoreBoardSettings = new MenuSettings(PresetLayoutType.ScoreBoard);
                gameSettings.scoreBoardSettings.items[0].version = version;
            }

            // Title splash and title window follow the same regenerate-and-stamp rule as every
            // layout above.
            if (gameSettings.titleSplashSettings.items.Count == 0)
            {
                gameSettings.titleSplashSettings = new MenuSettings(PresetLayoutType.TitleSplash);
                gameSettings.titleSplashSettings.items[0].version = version;
            }
            else if (gameSettings.titleSplashSettings.items[0].version < version)
            {
                gameSettings.titleSplashSettings = new MenuSettings(PresetLayoutType.TitleSplash);
                gameSettings.titleSplashSettings.items[0].version = version;
            }

            if (gameSettings.titleSettings.items.Count == 0)
            {
                gameSettings.titleSettings = new MenuSettings(PresetLayoutType.TitleWindow);
                gameSettings.titleSettings.items[0].version = version;
            }
            else if (gameSettings.titleSettings.items[0].version < version)
            {
                gameSettings.titleSettings = new MenuSettings(PresetLayoutType.TitleWindow);
                gameSettings.titleSettings.items[0].version = version;
            }
        }
        /// <summary>
        /// Each system graphic reference in the game settings is reset to its common texture when
        /// it is empty or no longer resolves to a catalog item. Only existence is checked, not the
        /// type of the item found.
        /// </summary>
        static void convertSystemResources(Catalog catalog)
        {
            var gs = catalog.getGameSettings();
            var guid = gs.GraphicMessageWindow;
            var resource = catalog.getItemFromGuid(guid);
            // Pattern repeated for every graphic below: read the guid, look it up, and replace it
            // with GetCommonTextureGuid of the matching CommonTexture only when missing.
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicMessageWindow = GetCommonTextureGuid(Texture.CommonTexture.MessageWindow);
            }

            guid = gs.GraphicMenuWindow;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicMenuWindow = GetCommonTextureGuid(Texture.CommonTexture.MenuWindow);
            }

            guid = gs.GraphicSubMenuWindow;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicSubMenuWindow = GetCommonTextureGuid(Texture.CommonTexture.SubMenuWindow);
            }

            guid = gs.GraphicInformationPanel;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInformationPanel = GetCommonTextureGuid(Texture.CommonTexture.InformationPanel);
            }

            guid = gs.GraphicChoiceWindow;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicChoiceWindow = GetCommonTextureGuid(Texture.CommonTexture.ChoiceWindow);
            }

            guid = gs.GraphicSelectableFrame;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicSelectableFrame = GetCommonTextureGuid(Texture.CommonTexture.SelectableFrame);
            }

            guid = gs.GraphicSelectedFrame;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicSelectedFrame = GetCommonTextureGuid(Texture.CommonTexture.SelectedFrame);
            }

            guid = gs.GraphicBattleMessage;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleMessage = GetCommonTextureGuid(Texture.CommonTexture.BattleMessage);
            }

            guid = gs.GraphicBattleSkillItemList;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleSkillItemList = GetCommonTextureGuid(Texture.CommonTexture.BattleSkillItemList);
            }

            guid = gs.GraphicBattleCommand2D;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleCommand2D = GetCommonTextureGuid(Texture.CommonTexture.BattleCommand2D);
            }

            guid = gs.GraphicBattleCommand3D;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleCommand3D = GetCommonTextureGuid(Texture.CommonTexture.BattleCommand3D);
            }

            guid = gs.GraphicBattleStatus3D;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleStatus3D = GetCommonTextureGuid(Texture.CommonTexture.BattleStatus3D);
            }

            guid = gs.GraphicEscapeSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicEscapeSprite = GetCommonTextureGuid(Texture.CommonTexture.EscapeSprite);
            }

            guid = gs.GraphicReturnSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicReturnSprite = GetCommonTextureGuid(Texture.CommonTexture.ReturnSprite);
            }

            guid = gs.GraphicNewSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicNewSprite = GetCommonTextureGuid(Texture.CommonTexture.NewSprite);
            }

            guid = gs.GraphicLevelUpSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicLevelUpSprite = GetCommonTextureGuid(Texture.CommonTexture.LevelUpSprite);
            }

            guid = gs.GraphicDamageNumberSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                // Damage numbers default to DamageNumberSprite2, and the battle message cursor
                // further down to BattleMessageSprite, so the texture names do not always match
                // the setting names.
                gs.GraphicDamageNumberSprite = GetCommonTextureGuid(Texture.CommonTexture.DamageNumberSprite2);
            }

            guid = gs.GraphicResultCharSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicResultCharSprite = GetCommonTextureGuid(Texture.CommonTexture.ResultCharSprite);
            }

            guid = gs.GraphicMenuCusorSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicMenuCusorSprite = GetCommonTextureGuid(Texture.CommonTexture.MenuCusorSprite);
            }

            guid = gs.GraphicBattleMessageCursorSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleMessageCursorSprite = GetCommonTextureGuid(Texture.CommonTexture.BattleMessageSprite);
            }

            guid = gs.GraphicBattleStatusBG;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleStatusBG = GetCommonTextureGuid(Texture.CommonTexture.BattleStatusBG);
            }

            guid = gs.GraphicBattleStatusBGEffect;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleStatusBGEffect = GetCommonTextureGuid(Texture.CommonTexture.BattleStatusBGEffect);
            }

            guid = gs.GraphicEquipIconsSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicEquipIconsSprite = GetCommonTextureGuid(Texture.CommonTexture.EquipIconsSprite);
            }

            guid = gs.GraphicExpBar;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicExpBar = GetCommonTextureGuid(Texture.CommonTexture.ExpBar);
            }

            guid = gs.GraphicExpBarMax;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicExpBarMax = GetCommonTextureGuid(Texture.CommonTexture.ExpBarMax);
            }

            guid = gs.GraphicExpPanel;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicExpPanel = GetCommonTextureGuid(Texture.CommonTexture.ExpPanel);
            }

            guid = gs.GraphicInputCancelSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInputCancelSprite = GetCommonTextureGuid(Texture.CommonTexture.InputCancelSprite);
            }

            guid = gs.GraphicInputDeleteSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInputDeleteSprite = GetCommonTextureGuid(Texture.CommonTexture.InputDeleteSprite);
            }

            guid = gs.GraphicInputEndSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInputEndSprite = GetCommonTextureGuid(Texture.CommonTexture.InputEndSprite);
            }

            guid = gs.GraphicInputType0Sprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInputType0Sprite = GetCommonTextureGuid(Texture.CommonTexture.InputType0Sprite);
            }

            guid = gs.GraphicInputType1Sprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInputType1Sprite = GetCommonTextureGuid(Texture.CommonTexture.InputType1Sprite);
            }

            guid = gs.GraphicInputType2Sprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInputType2Sprite = GetCommonTextureGuid(Texture.CommonTexture.InputType2Sprite);
            }

            guid = gs.GraphicInputType3Sprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicInputType3Sprite = GetCommonTextureGuid(Texture.CommonTexture.InputType3Sprite);
            }

            guid = gs.GraphicLvPanel;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicLvPanel = GetCommonTextureGuid(Texture.CommonTexture.LvPanel);
            }

            guid = gs.GraphicMenuCloseSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicMenuCloseSprite = GetCommonTextureGuid(Texture.CommonTexture.MenuCloseSprite);
            }

            guid = gs.GraphicMenuPageLeftSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicMenuPageLeftSprite = GetCommonTextureGuid(Texture.CommonTexture.MenuPageLeftSprite);
            }

            guid = gs.GraphicMenuPageRightSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicMenuPageRightSprite = GetCommonTextureGuid(Texture.CommonTexture.MenuPageRightSprite);
            }

            guid = gs.GraphicPageIconsSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicPageIconsSprite = GetCommonTextureGuid(Texture.CommonTexture.PageIconsSprite);
            }

            guid = gs.GraphicBattleResult;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicBattleResult = GetCommonTextureGuid(Texture.CommonTexture.BattleResult);
            }

            guid = gs.GraphicShopLeftRightSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicShopLeftRightSprite = GetCommonTextureGuid(Texture.CommonTexture.ShopLeftRightSprite);
            }

            guid = gs.GraphicSkillPanel;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicSkillPanel = GetCommonTextureGuid(Texture.CommonTexture.SkillPanel);
            }

            guid = gs.GraphicStatusBar;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicStatusBar = GetCommonTextureGuid(Texture.CommonTexture.StatusBar);
            }

            guid = gs.GraphicStatusBarPanel;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicStatusBarPanel = GetCommonTextureGuid(Texture.CommonTexture.StatusBarPanel);
            }

            guid = gs.GraphicGameSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicGameSprite = GetCommonTextureGuid(Texture.CommonTexture.GameSprite);
            }

            guid = gs.GraphicTitleCursorSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicTitleCursorSprite = GetCommonTextureGuid(Texture.CommonTexture.TitleCursorSprite);
            }

            // The virtual controller and pad sprites that follow use the same rule, one setting
            // per CommonTexture entry.
            guid = gs.GraphicVRCtrlPartsSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVRCtrlPartsSprite = GetCommonTextureGuid(Texture.CommonTexture.VRCtrlPartsSprite);
            }

            guid = gs.GraphicVRCtrlPartsBSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVRCtrlPartsBSprite = GetCommonTextureGuid(Texture.CommonTexture.VRCtrlPartsBSprite);
            }

            guid = gs.GraphicVrpadASprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadASprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadASprite);
            }

            guid = gs.GraphicVrpadBSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadBSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadBSprite);
            }

            guid = gs.GraphicVrpadXSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadXSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadXSprite);
            }
            
            guid = gs.GraphicVrpadYSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadYSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadYSprite);
            }
            
            guid = gs.GraphicVrpadUpSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadUpSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadUpSprite);
            }
            
            guid = gs.GraphicVrpadDownSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadDownSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadDownSprite);
            }
            
            guid = gs.GraphicVrpadLeftSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadLeftSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadLeftSprite);
            }
            
            guid = gs.GraphicVrpadRightSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadRightSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadRightSprite);
            }
            
            guid = gs.GraphicVrpadRButtonSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadRButtonSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadRButtonSprite);
            }
            
            guid = gs.GraphicVrpadLButtonSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadLButtonSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadLButtonSprite);
            }
            
            guid = gs.GraphicVrpadRTSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadRTSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadRTSprite);
            }
            
            guid = gs.GraphicVrpadLTSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadLTSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadLTSprite);
            }
            
            guid = gs.GraphicVrpadRStickSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadRStickSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadRStickSprite);
            }
            
            guid = gs.GraphicVrpadRStickBaseSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadRStickBaseSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadRStickBaseSprite);
            }
            
            guid = gs.GraphicVrpadRThumbSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadRThumbSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadRThumbSprite);
            }
            
            guid = gs.GraphicVrpadLStickSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadLStickSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadLStickSprite);
            }
            
            guid = gs.GraphicVrpadLStickBaseSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadLStickBaseSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadLStickBaseSprite);
            }
            
            guid = gs.GraphicVrpadLThumbSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadLThumbSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadLThumbSprite);
            }
            
            guid = gs.GraphicVrpadStartSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadStartSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadStartSprite);
            }
            
            guid = gs.GraphicVrpadBackSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadBackSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadBackSprite);
            }
            
            guid = gs.GraphicVrpadHomeSprite;
            resource = catalog.getItemFromGuid(guid);
            if (guid == Guid.Empty || resource == null)
            {
                gs.GraphicVrpadHomeSprite = GetCommonTextureGuid(Texture.CommonTexture.VrpadHomeSprite);
            }
        }
        /// <summary>
        /// Tries to turn every Face into a SliceAnimationSet. The face is removed from the catalog
        /// first and put back only when SliceAnimationSet.convert returns null.
        /// </summary>
        public static void convertFaceToSliceAnimationSet(Catalog catalog)
        {
            foreach (Face face in catalog.getFilteredItemList(typeof(Face)))
            {
                catalog.deleteItem(face);
                var gfx = SliceAnimationSet.convert(face);
                if (gfx == null)
                {
                    //変換できなかった
                    catalog.addItem(face);
                }
            }
        }
        /// <summary>
        /// Clears map references that point at unsuitable resources. It first collects the valid
        /// candidates (distant-view models, cube textures, LUT textures, particles usable as
        /// environment effects), then checks each map and its render settings item against them.
        /// </summary>
        static void convertMapSettings(Catalog catalog)
        {
            var modelList = new List<GfxResourceBase>();
            var reflectionList = new List<Texture>();
            var lutList = new List<Texture>();
            var particlesEnv = new List<Particle>();

            foreach (var g in catalog.getFilteredItemList(typeof(GfxResourceBase)))
            {
                GfxResourceBase gfx = g as GfxResourceBase;
                if (gfx == null)
                    continue;
                // A graphic whose resource is a Model and whose path contains "MAP_BG" in any
                // letter case, such as "stage/Map_Bg01", is marked as a distant view; that change
                // stays on the item.
                var res = gfx.gfxResourceId.getResource();
                if (res is Model)
                {
                    if (!gfx.distantView && res.path.ToUpper().Contains("MAP_BG"))
                        gfx.distantView = true;
                    if (gfx.distantView)
                        modelList.Add(gfx);
                }
            }
            foreach (var t in catalog.getFilteredItemList(typeof(Texture)))
            {
                Texture tex = t as Texture;
                if (tex == null)
                    continue;

                // Textures are sorted by shape: Cube shapes are valid reflections and Lut shapes
                // valid colour lookup tables.
                if (tex.shape == Texture.Shape.Cube)
                    reflectionList.Add(tex);
                if (tex.shape == Texture.Shape.Lut)
                    lutList.Add(tex);
            }
            foreach (var p in catalog.getFilteredItemList(typeof(Particle)))
            {
                Particle par = p as Particle;
                if (par == null)
                    continue;

                if (par.useEnvEffect)
                    particlesEnv.Add(par);
            }
            // For each map, a reference that is set but not found in the matching list is cleared
            // to Guid.Empty; references already empty or valid stay.
            foreach (var o in catalog.getFilteredItemList(typeof(Map)))
            {
                Map map = (Map)o;

                // The sky model must be one of the distant-view model graphics.
                if (map.skyModel != Guid.Empty)
                {
                    var target = modelList.Find(x => x.guId == map.skyModel);
                    if (target == null)
                    {
                        map.skyModel = Guid.Empty;
                    }
                }
                // Reflection and LUT are checked on the map's own render parameters and also on
                // the RenderSettings item it references, when that resolves.
                var renderSettings = catalog.getItemFromGuid(map.RenderSettings) as RenderSettings;
                if (map.renderParams.reflection != Guid.Empty)
                {
                    var target = reflectionList.Find(x => x.guId == map.renderParams.reflection);
                    if (target == null)
                    {
                        map.renderParams.reflection = Guid.Empty;
                    }
                }
                if (renderSettings != null 
                    && renderSettings.Reflection != Guid.Empty)
                {
                    var target = reflectionList.Find(x => x.guId == renderSettings.Reflection);
                    if (target == null)
                    {
                        renderSettings.Reflection = Guid.Empty;
                    }
                }
                if (map.renderParams.lut != Guid.Empty)
                {
                    var target = lutList.Find(x => x.guId == map.renderParams.lut);
                    if (target == null)
                    {
                        map.renderParams.lut = Guid.Empty;
                    }
                }
                if (renderSettings != null 
                    && renderSettings.lut != Guid.Empty)
                {
                    var target = lutList.Find(x => x.guId == renderSettings.lut);
                    if (target == null)
                    {
                        renderSettings.lut = Guid.Empty;
                    }
                }
                // The environment effect must be a particle with useEnvEffect set.
                if (map.EnvEffectGuid != Guid.Empty)
                {
                    var target = particlesEnv.Find(x => x.guId == map.EnvEffectGuid);
                    if (target == null)
                    {
                        map.EnvEffectGuid = Guid.Empty;
                    }
                }

            }
        }
        /// <summary>
        /// Rebuilds each sheet's command list of every map event, dropping screen fades around
        /// moves to another map. A ChangeFade whose second attribute is non-zero is dropped when
        /// the first MoveToLocation after it targets a spot on a different map; the next ChangeFade
        /// with a zero second attribute is then dropped too. For example [Fade(1), Msg,
        /// MoveToLocation(other map), Fade(0)] becomes [Msg, MoveToLocation].
        /// </summary>
        static void removeScreenFadeFromMapMove(Catalog catalog)
        {
            foreach (Map map in catalog.getFilteredItemList(typeof(Map)).Cast<Map>().ToList<Map>())
            {
                foreach (var ev in map.getEvents())
                {
                    // The event is looked up again by guid in the catalog, and its sheets' scripts
                    // are rebuilt one by one.
                    foreach (var s in (catalog.getItemFromGuid(ev.guId) as Event).sheetList)
                    {
                        List<Command> newCmd = new List<Command>();

                        var script = catalog.getItemFromGuid(s.script) as Script;
                        int numCmd = script.commands.Count;
                        // Set when a fade was dropped, so the matching zero fade later in the same
                        // sheet is dropped as well.
                        bool isThrowOuted = false;

                        for (int i = 0; i < numCmd; i++)
                        {
                            if (script.commands[i].type == Command.FuncType.ChangeFade)
                            {
                                if (script.commands[i].attrList[1].GetInt() != 0)
                                {
                                    //マップ移動する直前のフェードのみ移動でカバー可能

                                    //次に実行されるのが移動かどうか
                                    int j = i + 1;
                                    // Searches forward past any commands for the first
                                    // MoveToLocation; intermediate commands do not stop the
                                    // search.
                                    for (; j < numCmd; j++)
                                    {
                                        if (script.commands[j].type == Command.FuncType.MoveToLocation)
                                            break;
                                    }
                                    if (j < numCmd)    //どっか見つからなければ何もしない
                                    {
                                        //移動先で別マップだったら捨てる
                                        var TargetLocation = script.commands[j].attrList[0] as SpotAttr;
                                        // Only spot targets on another map trigger the drop; a
                                        // move within the same map, or a target that is not a
                                        // SpotAttr, keeps the fade.
                                        if (TargetLocation != null && TargetLocation.mapGuid != map.guId)
                                        {
                                            isThrowOuted = true;    //次のフェードは、マップ移動なし
                                            continue;   //フェードを捨てる
                                        }
                                    }
                                }
                                else
                                {
                                    //パターン的に無いと思うけど、マップ移動してたフェードにフェードインだった場合は処理
                                    if (isThrowOuted)
                                    {
                                        // Cleared after dropping one zero fade, so later fades are
                                        // kept unless another drop sets it again.
                                        isThrowOuted = false;
                                        continue;                                //移動処理なしと判定した後のフェードインなので捨てる
                                    }
                                }

                            }
                            newCmd.Add(script.commands[i]);
                        }
                        // The rebuilt list replaces the script's list wholesale.
                        script.commands = newCmd;
                    }
                }
            }
        }
        /// <summary>
        /// Rescales terrain heights to the common scale factor 4. Factor 1 multiplies heights by 4,
        /// factor 2 by 2, and any other value leaves them as they are; then the factor is set to 4.
        /// A map at factor 2 with height 3 ends at height 6. A second run sees factor 4 and
        /// multiplies by 1, so heights do not grow again.
        /// </summary>
        private static void convertMapHeightFactor(Catalog catalog)
        {
            foreach (Map map in catalog.getFilteredItemList(typeof(Map)))
            {
                var rate = (map.mapHeightScaleFactor == 1 ? 4 : map.mapHeightScaleFactor == 2 ? 2 : 1);

                for (int i = 0; i < map.Width; i++)
                {
                    for (int j = 0; j < map.Height; j++)
                    {
                        // Every cell of the Width by Height grid is read, scaled and written back.
                        var height = map.getTerrainHeight(i, j) * rate;
                        map.setTerrainHeight(i, j, height);
                    }
                }

                // 1,2,4に限って、高さファクター(1,2,4)*4にしていく
                map.mapHeightScaleFactor = 4;
            }
        }
    }
}
