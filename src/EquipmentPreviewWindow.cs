/*
 * Builds and draws a read-only summary of a hero's equipment inside a common window.
 * CreatePreviewFromHero turns the hero into three lists of draw parameters (texts, filled
 * rectangles and chip images), clearing whatever the previous hero left. DrawCallback then replays
 * those lists every frame while the window is shown. Initialize must run first so the category
 * icon sheet is resolved and loaded, and Release unloads it again. Item icons come from a texture
 * dictionary the caller supplies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;
using Mellero.Common.Resource;


namespace Mellero.Engine
{
    /// <summary>
    /// 装備画面のプレビュー用ウィンドウ
    /// </summary>
    class EquipmentPreviewWindow : CommonWindow
    {
        /// <summary>
        /// Column indices into the equipment icon sheet; when the built-in sheet is used,
        /// Initialize slices it into ICON_AMOUNT columns.
        /// </summary>
        private const int ICON_SWORD = 4;
        private const int ICON_SHIELD = 3;
        private const int ICON_HEAD = 2;
        private const int ICON_BODY = 5;
        private const int ICON_ACCESSORY = 0;

        private const int ICON_AMOUNT = 6;

        private const string ELLIPSIP_TEXT = "...";         //途中で切れるときに最後に追加される文字列           

        Texture equipmentIconId;

        /// <summary>
        /// Maps an equipment slot number to its icon column: slot 0 sword, 1 shield, 2 head, 3
        /// body, and 4 and 5 accessory. Because it is indexed by slot, a hero with more than six
        /// equipment entries would index past its end.
        /// </summary>
        private int[] categoryIcons = { ICON_SWORD, ICON_SHIELD, ICON_HEAD, ICON_BODY, ICON_ACCESSORY, ICON_ACCESSORY };

        /// <summary>
        /// Rebuilt by CreatePreviewFromHero and drawn in list order by DrawEquipmentPreview.
        /// </summary>
        List<DrawingChipImageParameter> chipImageDataList = new List<DrawingChipImageParameter>();
        List<DrawingFillRectParamter> fillRectDataList = new List<DrawingFillRectParamter>();
        List<DrawingTextParameter> textDataList = new List<DrawingTextParameter>();

        /// <summary>
        /// Don't create by yourself use CommonWindowManager;
        /// </summary>
        internal EquipmentPreviewWindow()
        {
        }
        public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            base.Initialize(pset, x, y, maxWidth, maxHeight);
            // The catalog is reached through the owner chain of the parameter set and supplies
            // both the configured sprite and the game settings.
            Catalog catalog = pset.owner.Res.owner.Parent.owner.catalog;
            this.equipmentIconId = catalog.getItemFromGuid(catalog.getGameSettings().GraphicEquipIconsSprite) as Texture;

            // Only the built-in common sheet has its slicing forced to a 6 by 1 grid, so a chip X
            // index of 0 to 5 picks one icon; a custom sprite keeps its own slicing.
            if (equipmentIconId != null && catalog.getGameSettings().GraphicEquipIconsSprite == Texture.GetCommonTextureGuid(Texture.CommonTexture.Texture5))
            {
                equipmentIconId.slice = Texture.Slice.GRID;
                equipmentIconId.hsliceParam = ICON_AMOUNT;
                equipmentIconId.vsliceParam = 1;
            }

            // If the configured sprite cannot be found, fall back to the default common sheet.
            if (this.equipmentIconId == null)
            {
                this.equipmentIconId = Texture.getDefaultCommonTexture(Texture.CommonTexture.Texture5);
            }

  
            if(this.equipmentIconId != null) {
                Graphics.LoadImage(equipmentIconId);
            }
        }

        internal override void UpdateCallback()
        {
        }


        internal override void DrawCallback()
        {
            DrawEquipmentPreview();
        }

        /// <summary>
        /// Unloads the icon sheet loaded by Initialize and clears the reference, so a second call
        /// does nothing.
        /// </summary>
        internal void Release()
        {
            if (this.equipmentIconId != null)
            {
                Graphics.UnloadImage(equipmentIconId);
            }
            this.equipmentIconId = null;
        }

        #region Iner methods
        /// <summary>
        /// Lays out the preview in window-local coordinates: the name at y 0, a 4-pixel white rule
        /// at y 35, then one row per slot starting at y 50 and spaced 36 apart, so six slots land
        /// at 50, 86, 122, 158, 194 and 230. Each row has the category icon at x 0, the item icon
        /// at x 40 and the name at x 80.
        /// </summary>
        internal void CreatePreviewFromHero(Hero hero, Dictionary<Guid, Texture> iconDic)
        {
            // Drops the previous hero's entries so the lists hold only this hero.
            ClearList();

            string heroName = p.owner.Parent.owner.data.party.getHeroName(hero.rom.guId);
            float scale = 0.9f;
            float posY = 0.0f;
            Vector2 pos = new Vector2(0.0f, posY);
            var textData = new DrawingTextParameter(heroName, pos, TextDrawer.HorizontalAlignment.Left, Color.White, scale);
            textDataList.Add(textData);

            var rgba = new DrawingFillRectParamter.RGBA(255, 255, 255, 255);
            Vector2 baseLinePos = pos;
            baseLinePos.Y += 35.0f;
            Vector2 baseLineSize = new Vector2(this.innerWidth, 4.0f);
            var fillData = new DrawingFillRectParamter(rgba, baseLinePos, baseLineSize);
            fillRectDataList.Add(fillData);

            Vector2 equipItemPos = baseLinePos;
            equipItemPos.Y += 15.0f;

            float amountScale = 0.75f;
            float lineSpace = 36.0f;
            NItem[] items = hero.equipments;
            int n = 0;
            foreach (NItem item in items)
            {
                Color color = Color.White;
                // Slots the hero cannot change are tinted gray; the tint applies to the name and
                // the item icon, while the category icon stays white.
                if (hero.IsFixEquipments(n))
                {
                    color = Color.Gray;
                }

                int categoryIconIndex = this.categoryIcons[n];
                var chipImageData = new DrawingChipImageParameter(this.equipmentIconId, equipItemPos, new Vector2(categoryIconIndex, 0), new Vector2(32, 32), Color.White);
                this.chipImageDataList.Add(chipImageData);

                Vector2 itemNamePos = equipItemPos;
                itemNamePos.X += 80.0f;
                itemNamePos.Y += 2.0f;

                if (item == null)
                {
                    // Empty slot: show the glossary's nothing text, fitted by GetContentText to
                    // the width between x 80 and the inner width. Skip the item icon, but still
                    // advance the row and slot index so later slots keep their positions.
                    textData = new DrawingTextParameter(p.textDrawer.GetContentText(p.gs.glossary.nothing, this.innerWidth - (int)(itemNamePos.X), amountScale), itemNamePos, TextDrawer.HorizontalAlignment.Left, color, amountScale);
                    textDataList.Add(textData);
                    equipItemPos.Y += lineSpace;
                    ++n;
                    continue;

                }

                textData = new DrawingTextParameter(p.textDrawer.GetContentText(item.name, this.innerWidth - (int)(itemNamePos.X), amountScale), itemNamePos, TextDrawer.HorizontalAlignment.Left, color, amountScale);
                textDataList.Add(textData);


                // An item icon is drawn only when the caller's dictionary has its texture; its
                // source cell comes from the item's icon coordinates.
                if (iconDic.ContainsKey(item.icon.guId))
                {
                    var image = iconDic[item.icon.guId];
                    Vector2 iconPos = equipItemPos;
                    iconPos.X += 40.0f;

                    Vector2 srcChip = new Vector2(item.icon.x, item.icon.y);
                    chipImageData = new DrawingChipImageParameter(image, iconPos, srcChip, new Vector2(32, 32), color);
                    this.chipImageDataList.Add(chipImageData);

                }

                equipItemPos.Y += lineSpace;
                ++n;

            }



        }

        private void ClearList()
        {
            chipImageDataList.Clear();
            fillRectDataList.Clear();
            textDataList.Clear();
        }
        #endregion


        #region Drawing
        /// <summary>
        /// Draws nothing unless the window is fully shown. Texts go first, then rectangles, then
        /// chip images, each with a zero base offset.
        /// </summary>
        private void DrawEquipmentPreview()
        {
            if (this.windowState != WindowState.SHOW_WINDOW) return;

            Vector2 pos = new Vector2(0.0f, 0.0f);

            foreach (var textData in this.textDataList)
            {
                this.DrawText(textData, pos);
            }

            foreach (var fillRectData in fillRectDataList)
            {
                this.DrawFillRect(fillRectData, pos);
            }

            foreach (var chipImageData in this.chipImageDataList)
            {
                Graphics.DrawChipImage(chipImageData, pos);
            }


        }

        private void DrawChipImage(DrawingChipImageParameter chipImageData,Vector2 pos)
        {
            if (chipImageData.ChipImageId == null) return;
             
            pos += chipImageData.Pos;
            Graphics.DrawChipImage(chipImageData.ChipImageId, (int)pos.X, (int)pos.Y, (int)chipImageData.SrcChip.X, (int)chipImageData.SrcChip.Y, chipImageData.Color.R, chipImageData.Color.G, chipImageData.Color.B, chipImageData.Color.A);
           
        }
        /// <summary>
        /// Positions and sizes are truncated to whole pixels when passed to the fill call.
        /// </summary>
        private void DrawFillRect(DrawingFillRectParamter fillRectData, Vector2 pos)
        {
            pos += fillRectData.Pos;
            var rgba = fillRectData.Rgba;
            Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y, rgba.Red, rgba.Green, rgba.Blue, rgba.Alpha);
 

        }
        /// <summary>
        /// Adds the base offset and draws the text in one colour, with its stored alignment and
        /// scale.
        /// </summary>
        private void DrawText(DrawingTextParameter textData,Vector2 pos)
        {
            pos += textData.Pos;
            p.textDrawer.DrawStringSoloColor(textData.Text, pos, 0, textData.HorizontalAlignment, textData.Color, textData.Scale);
        }
        #endregion
    }
}
