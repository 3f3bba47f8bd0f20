/*
 * Runs the options menu. On entry it loads the saved BGM and SE volumes, message speed and cursor
 * position into layout widgets 0 to 3. Each frame it previews volume changes and handles cancel
 * and the restore-defaults row 4. Once the layout has finished hiding, it hands control back to
 * the previous state and unlocks it. Settings are written to system data only on cancel.
 */
using System;

namespace Mellero.Engine
{
	internal class StateLayoutConfig : LayoutMenuControllerState
	{
		public StateLayoutConfig(LayoutMenuController menuController) : base(menuController)
		{
		}

		protected override void BeginCallback()
		{
			Mellero.Common.GameData.SystemData systemData = this.menuController.GameMain.data.system;
			LayoutDrawer.SetSliderValueWithIndex(systemData.bgmVolume, 0);
			LayoutDrawer.SetSliderValueWithIndex(systemData.seVolume, 1);
			LayoutDrawer.SetSpinValueWithIndex((int)systemData.messageSpeed, 2);
			LayoutDrawer.SetSpinValueWithIndex((int)systemData.cursorPosition, 3);

			LayoutDrawer.ConfigureContentProperty(-1);
		}

		protected override void EndCallBack()
		{
		}

		protected override LayoutMenuControllerState UpdateCallback()
		{
			LayoutMenuControllerState currentState = this;
			var currentIndex = LayoutDrawer.GetSelectIndex();

			// The layout has finished closing after End(), so control returns to the previous
			// state, which is unlocked.
			if (!LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
			{
				currentState = this.PreviousState;
				this.PreviousState.UnLock();
				this.PreviousState = null;

				return currentState;
			}

			var currentBgmVol = LayoutDrawer.GetSliderValueWithIndex(0);
			var currentSeVol = LayoutDrawer.GetSliderValueWithIndex(1);
			var maxBgmVol = LayoutDrawer.GetSliderMamixmumValueWithIndex(0);
			// Clamped to at least 1 so the volume ratio below never divides by zero.
			maxBgmVol = Math.Max(maxBgmVol, 1);
			var maxSeVol = LayoutDrawer.GetSliderMamixmumValueWithIndex(1);
			maxSeVol = Math.Max(maxSeVol, 1);
			var messageSpeed = LayoutDrawer.GetSpinValueWithIndex(2);
			var cursorPosition = LayoutDrawer.GetSpinValueWithIndex(3);

			// Volume is previewed live while a slider row is selected; e.g. a value of 50 on a
			// slider whose maximum is 100 sets 0.5.
			if (currentIndex == 0 || currentIndex == 1)
			{
				Audio.setMasterVolume(currentBgmVol / maxBgmVol, currentSeVol / maxSeVol);
			}

			// キャンセル
			if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) && LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
			{
				// Cancel is the commit path: the widget values are saved to system data before
				// closing. The state keeps returning itself until the layout has hidden.
				var systemData = this.menuController.GameMain.data.system;
				systemData.bgmVolume = (int)currentBgmVol;
				systemData.seVolume = (int)currentSeVol;
				systemData.messageSpeed = (Mellero.Common.GameData.SystemData.MessageSpeed)messageSpeed;
				systemData.cursorPosition = (Mellero.Common.GameData.SystemData.CursorPosition)cursorPosition;

				End();
				Audio.PlaySound(menuController.GameMain.se.cancel);

				return currentState;
			}

			// 決定
			if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) || LayoutDrawer.HaveDecidedByTouch())
			{
				if (LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
				{
					// Row 4 restores the defaults, pushes them back into the widgets and applies
					// the default volumes at once.
					if (currentIndex == 4)
					{
						Audio.PlaySound(menuController.GameMain.se.item);
						var systemData = this.menuController.GameMain.data.system;
						systemData.restoreDefaults();
						LayoutDrawer.SetSliderValueWithIndex(systemData.bgmVolume, 0);
						LayoutDrawer.SetSliderValueWithIndex(systemData.seVolume, 1);
						LayoutDrawer.SetSpinValueWithIndex((int)systemData.messageSpeed, 2);
						LayoutDrawer.SetSpinValueWithIndex((int)systemData.cursorPosition, 3);

						Audio.setMasterVolume(systemData.bgmVolume / maxBgmVol, systemData.seVolume / maxSeVol);
					}
				}
			}

			return currentState;
		}

		protected override void DrawCallback()
		{
		}
	}
}
