/*
 * Shows a list of casts from the catalog. The constructor collects them once, and each frame the
 * selected row is mirrored into menuController.SelectCast and pushed to the layout. Deciding opens
 * the menu state bound to the selected action. When the layout has finished hiding, control goes
 * back to the previous state, which is unlocked.
 */
using System.Collections.Generic;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	internal class StateLayoutDictionary : LayoutMenuControllerState
	{
		private AbstractRenderObject.GameContent gameContent;
		private List<Cast> casts;

		public StateLayoutDictionary(LayoutMenuController menuController) : base(menuController)
		{
			this.gameContent = new AbstractRenderObject.GameContent();

			// Only entries that really are Cast are kept; other items in the filtered list are
			// skipped.
			var items = menuController.GameMain.catalog.getFilteredItemList(typeof(Cast), true);
			this.casts = new List<Cast>();
			foreach (var item in items)
			{
				if (!(item is Cast cast))
				{
					continue;
				}

				this.casts.Add(cast);
			}
		}

		protected override void BeginCallback()
		{
			LayoutDrawer.ConfigureContentProperty(this.casts.Count);

			// With no casts, SelectCast keeps whatever value it already had.
			if (this.casts.Count > 0)
			{
				menuController.SelectCast = this.casts[0];
			}
			this.gameContent.Cast = menuController.SelectCast;

			LayoutDrawer.UpdateGameContent(this.gameContent);
		}

		protected override void EndCallBack()
		{
		}

		protected override LayoutMenuControllerState UpdateCallback()
		{
			LayoutMenuControllerState currentState = this;

			var currentIndex = LayoutDrawer.GetSelectIndex();
			if (this.casts.Count > currentIndex)
			{
				menuController.SelectCast = this.casts[currentIndex];
			}
			Cast current = gameContent.Cast;
			gameContent.Cast = menuController.SelectCast;
			// This is a reference comparison, so the layout is refreshed only when a different
			// cast is selected.
			if (current != gameContent.Cast) {
				LayoutDrawer.UpdateGameContent(gameContent);
			}
				
			if (!LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
			{
				currentState = this.PreviousState;
				this.PreviousState.UnLock();
				this.PreviousState = null;

				// Clears the selected cast in the controller and in this state's game content
				// before returning.
				menuController.SelectCast = null;
				gameContent.Cast = null;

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
					// アイコン選択
					currentState = menuController.GetMenuControllerState(LayoutDrawer.GetSelectAction());
					// When no state is bound to the action, the menu stays here with no decide
					// sound.
					if (currentState == null)
					{
						return this;
					}
					Audio.PlaySound(menuController.GameMain.se.decide);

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
