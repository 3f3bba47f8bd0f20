/*
 * Menu state that lists the party's items that fit the selected equipment slot and lets the player
 * equip one on the selected hero. On entry it builds the list, with an empty entry first, marks
 * the entries the hero cannot use, and hands the list and the hero to the layout drawer. Each
 * update copies the highlighted entry into the controller's selection. On confirm it swaps the
 * hero's equipment and moves the items between the hero and the party inventory. Once the layout
 * is hidden, control returns to the previous state.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	internal class StateLayoutEquipmentSelectItem : LayoutMenuControllerState
	{
		private AbstractRenderObject.RenderStatus renderStatus;
		private AbstractRenderObject.GameContent gameContent;
		private List<Party.ItemStack> items;

		public StateLayoutEquipmentSelectItem(LayoutMenuController menuController) : base(menuController)
		{
			this.renderStatus = new AbstractRenderObject.RenderStatus(Color.Gray);
			this.gameContent = new AbstractRenderObject.GameContent();
			this.items = new List<Party.ItemStack>();
		}

		protected override void BeginCallback()
		{
			var stackedItems = this.menuController.Parent.owner.data.party.Items;
			this.items.Clear();
			// An empty stack with a null item always sits at index 0, so choosing it takes off the
			// current equipment.
			this.items.Add(new Party.ItemStack());

			if (menuController.SelectItemType == ItemType.Accessory1)
			{
				this.items.AddRange((from i in stackedItems where i.item.IsArmor && i.item.equipType == NItem.EquipPos.Accessory1 select i).ToList());
			}
			if (menuController.SelectItemType == ItemType.Accessory2)
			{
				this.items.AddRange((from i in stackedItems where i.item.IsArmor && i.item.equipType == NItem.EquipPos.Accessory2 select i).ToList());
			}
			if (menuController.SelectItemType == ItemType.Armor)
			{
				this.items.AddRange((from i in stackedItems where i.item.IsArmor && i.item.equipType == NItem.EquipPos.Armor select i).ToList());
			}
			if (menuController.SelectItemType == ItemType.Shoes)
			{
				this.items.AddRange((from i in stackedItems where i.item.IsArmor && i.item.equipType == NItem.EquipPos.Shoes select i).ToList());
			}
			if (menuController.SelectItemType == ItemType.Weapon)
			{
				this.items.AddRange((from i in stackedItems where i.item.IsWeapon select i).ToList());
			}

			// Indices are positions in the items list, and the empty entry is counted too. For the
			// list [empty, usable sword, unusable axe], the indices are {2}, and those entries are
			// drawn with the gray status.
			this.renderStatus.indices.Clear();
			int j = 0;
			Hero selectHero = menuController.SelectHero;
			foreach (Party.ItemStack i2 in this.items)
			{
				if (i2.item != null)
				{
					if (selectHero == null || !selectHero.isAvailableItem(i2.item))
					{
						this.renderStatus.indices.Add(j);
					}
				}
				j++;
			}
			LayoutDrawer.ChangeSubMenuContainerRenderStatus(this.renderStatus);
			LayoutDrawer.ConfigureContentProperty(this.items.Count);

			this.gameContent.Hero = this.menuController.SelectHero;
			this.gameContent.ItemType = this.menuController.SelectItemType;
			LayoutDrawer.UpdateGameContent(this.gameContent);
			LayoutDrawer.Update();
		}

		protected override void EndCallBack()
		{
		}

		protected override LayoutMenuControllerState UpdateCallback()
		{
			LayoutMenuControllerState currentState = this;

			// The range check keeps a drawer index beyond the list from overwriting the selection.
			var currentIndex = LayoutDrawer.GetSelectIndex();
			if (this.items.Count > currentIndex)
			{
				menuController.SelectItem = this.items[currentIndex];
			}

			// The drawer content is pushed again only when the highlighted item changes, not on
			// every frame.
			var shownItem = this.gameContent.ItemStack?.item;
			this.gameContent.ItemStack = menuController.SelectItem;
			if (shownItem != this.gameContent.ItemStack?.item)
			{
				LayoutDrawer.UpdateGameContent(this.gameContent);
			}
				

			// This branch runs after the layout has finished hiding. It gives control back to the
			// unlocked previous state and clears the selection and the list, so the next entry
			// starts fresh.
			if (!LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
			{
				currentState = this.PreviousState;
				this.PreviousState.UnLock();
				this.PreviousState = null;

				menuController.SelectItem = null;
				this.gameContent.ItemStack = null;

				this.items.Clear();

				return currentState;
			}

			// キャンセル
			if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) && LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
			{
				Audio.PlaySound(menuController.GameMain.se.cancel);
				// End leaves this state active. The switch back happens in a later update, once
				// nothing is visible.
				End();
				return currentState;
			}

			// 決定
			if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) || LayoutDrawer.HaveDecidedByTouch())
			{
				if (LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
				{
					Hero selectHero = menuController.SelectHero;
					if (selectHero == null)
					{
						return currentState;
					}

					Party.ItemStack selectItem = menuController.SelectItem;
					if (selectItem == null)
					{
						Audio.PlaySound(menuController.GameMain.se.cancel);
						return currentState;
					}

					// The empty entry can always be equipped because it unequips. Any other item
					// must be accepted by the hero.
					bool canEquip = selectHero != null && selectItem.item == null;
					if (!canEquip)
					{
						canEquip = selectHero != null && selectHero.isAvailableItem(selectItem.item);
					}
					if (!canEquip)
					{
						Audio.PlaySound(menuController.GameMain.se.cancel);
						return currentState;
					}

					NItem newItem = selectItem.item;
					int categoryIndex = menuController.SelectEquipmentCategoryIndex;
					// The category index chooses the hero's equipment slot and must fall inside
					// the equipments array.
					if (categoryIndex < 0 || selectHero.equipments.Length <= categoryIndex)
					{
						Audio.PlaySound(menuController.GameMain.se.cancel);
						return currentState;
					}
					NItem currentItem = selectHero.equipments[categoryIndex];

					Party party = menuController.Parent.owner.data.party;
					// The item being removed must fit back into the inventory. If its stack is
					// already at maxNum, or it has no stack and no inventory slot is free, the
					// swap is refused. The only exception is when the new item has the same guId,
					// because taking one out and putting one back leaves the count unchanged.
					if (currentItem != null)
					{
						if (party.GetItemNum(currentItem.guId, false) >= currentItem.maxNum || 
						   (party.GetItemNum(currentItem.guId, false) == 0 && party.checkInventoryEmptyNum() == 0))
						{
							if (newItem == null || currentItem.guId != newItem.guId)
							{
								Audio.PlaySound(menuController.GameMain.se.cancel);
								return currentState;
							}
						}
					}

					// The slot is written and its effects are refreshed before the inventory
					// changes: the new item leaves the party and the old one returns.
					selectHero.equipments[categoryIndex] = newItem;
					selectHero.refreshEquipmentEffect(true);

					Audio.PlaySound(menuController.GameMain.se.decide);

					if (newItem != null)
					{
						party.AddItem(newItem.guId, -1);
					}
					if (currentItem != null)
					{
						party.AddItem(currentItem.guId, 1);
					}
					UpdateGameContent(this.gameContent);
					End();

					return currentState;
				}
			}

			return currentState;
		}

		protected override void DrawCallback()
		{
		}
	}
}
