using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	/// <summary>
	/// Picks an equipment slot; the row index is used directly as the slot index in
	/// hero.equipments.
	/// </summary>
	internal class StateLayoutEquipmentSelectCategory : LayoutMenuControllerState
	{
		private AbstractRenderObject.RenderStatus renderStatus;
		private AbstractRenderObject.GameContent gameContent;
		private List<ItemType> itemTypes;

		public StateLayoutEquipmentSelectCategory(LayoutMenuController menuController) : base(menuController)
		{
			this.renderStatus = new AbstractRenderObject.RenderStatus(Color.Gray);
			this.gameContent = new AbstractRenderObject.GameContent();

			// Row order must match the slot order of hero.equipments, because currentIndex feeds
			// both this list and IsFixEquipments.
			this.itemTypes = new List<ItemType>() { ItemType.Weapon, ItemType.Accessory1, ItemType.Accessory2, ItemType.Armor, ItemType.Shoes, ItemType.Shoes };
		}

		protected override void BeginCallback()
		{
			LayoutDrawer.ConfigureContentProperty(-1);
			this.gameContent.Hero = menuController.SelectHero;

			// Fixed slots are listed so the layout grays them out.
			renderStatus.indices.Clear();
			Hero target = menuController.SelectHero;
			NItem[] equipments = target.equipments;
			int index = 0;
			foreach (NItem i in equipments)
			{
				if (target.IsFixEquipments(index))
				{
					this.renderStatus.indices.Add(index);
				}
				index++;
			}
			LayoutDrawer.ChangeSubMenuContainerRenderStatus(this.renderStatus);

			LayoutDrawer.UpdateGameContent(this.gameContent);
		}

		protected override void EndCallBack()
		{
		}

		protected override LayoutMenuControllerState UpdateCallback()
		{
			LayoutMenuControllerState currentState = this;

			var currentIndex = LayoutDrawer.GetSelectIndex();
			if (this.itemTypes.Count > currentIndex)
			{
				menuController.SelectItemType = this.itemTypes[currentIndex];
			}

			if (!LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
			{
				currentState = this.PreviousState;
				this.PreviousState.UnLock();
				this.PreviousState = null;

				// MAX and -1 mean no category is selected; the item state rejects a negative
				// index.
				menuController.SelectItemType = ItemType.MAX;
				menuController.SelectEquipmentCategoryIndex = -1;

				return currentState;
			}

			// キャンセル
			if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) && LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
			{
				Audio.PlaySound(menuController.GameMain.se.cancel);
				End();
				return currentState;
			}

			// 決定
			if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) || LayoutDrawer.HaveDecidedByTouch())
			{
				if (LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
				{
					// 装備の固定の場合ブザーを鳴らす
					if (menuController.SelectHero.IsFixEquipments(currentIndex))
					{
						// A fixed slot gets the cancel buzzer and the menu stays open.
						Audio.PlaySound(menuController.GameMain.se.cancel);
						return currentState;
					};

					// アイコン選択
					currentState = menuController.GetMenuControllerState(LayoutDrawer.GetSelectAction());
					if (currentState == null)
					{
						return this;
					}
					Audio.PlaySound(menuController.GameMain.se.decide);

					// Recorded only once a next state exists; the item state reads it as the slot
					// to change.
					menuController.SelectEquipmentCategoryIndex = currentIndex;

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
