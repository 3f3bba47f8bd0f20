/*
 * A settings window with five rows: BGM volume, SE volume, message speed, cursor-position memory,
 * and a restore-defaults entry. Each row can be edited by keys or by touch. Initialize builds the
 * row draw data and the touch rectangles from the window size. Show clears Result and copies the
 * current system values into settingValues. Each frame, UpdateCallback reads decide/cancel, arrow
 * keys and touch, and DrawCallback paints the rows from settingValues. Result holds -1 while
 * nothing is decided, -2 on cancel, and otherwise the index of the decided row.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common.GameData;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
	internal class ConfigWindow : CommonWindow
	{
		/// <summary>
		/// Row identifiers, in display order, that double as indexes into settingValues,
		/// maximumSettingValues and settingTexts. TOTAL_VALUE is the row count (5), and RESTORE has
		/// no stored value.
		/// </summary>
		enum ConfigValue
		{
			BGM_VOLUME,
			SE_VOLUME,
			TEXT_MESSAGE_SPEED,
			CURSOR_POSITION,
			RESTORE,

			TOTAL_VALUE,
		}

		/// <summary>
		/// Holds the fill rectangles and text labels for one row, with positions relative to that
		/// row's origin; DrawConfig adds the row offset when drawing.
		/// </summary>
		class ConfigDrawParamter
		{
			public List<DrawingFillRectParamter> FillRectData { get; private set; }
			public List<DrawingTextParameter> TextData { get; private set; }

			public ConfigDrawParamter()
			{
				FillRectData = new List<DrawingFillRectParamter>();
				TextData = new List<DrawingTextParameter>();
			}

			public void Add(DrawingFillRectParamter fillRectData)
			{
				FillRectData.Add(fillRectData);
			}

			public void Add(DrawingTextParameter textData)
			{
				TextData.Add(textData);
			}

			public void ClearAll()
			{
				FillRectData.Clear();
				TextData.Clear();
			}
		}

		/// <summary>
		/// Must equal (int)ConfigValue.RESTORE, since Result carries row indexes out of this
		/// window.
		/// </summary>
		internal const int RESTORE_INDEX = 4;

		/// <summary>
		/// Row count used to split innerHeight into equal row heights and to size the row touch
		/// strip.
		/// </summary>
		private const int SETTINGS_AMOUNT = 5;

		private const int MAX_SOUND_VOLUME = 100;

		private const int MESSAGE_SPEED_AMOUNT = 4;

		private const int CURSOR_POSITION_AMOUNT = 2;

		private const float DISTANCE_FROM_LEFT_SCALE = 0.6f;

		private const int DISTANCE_BETWEEN_FRAMES = 6;

		private const float DISTANCE_FROM_FRAME_LEFT_2_TEXT_HEAD = 10;

		const float GAUGE_OFFSET_X = 20;
        const float SETTING_TEXT_SCALE = 1;
        const float GAUGE_VALUE_TEXT_SCALE = 0.75f;

        string[][] settingTexts;


        int itemHeight;

		internal int Result { get; set; }
		internal int Selected
		{
			get { return singleColumnPageSelector.Selected; }
			set { singleColumnPageSelector.Selected = value; }
		}

		/// <summary>
		/// Length 4 (TOTAL_VALUE - 1), so only the four editable rows have a value. Any index for
		/// RESTORE or above is rejected in AddSettingValue.
		/// </summary>
		int[] settingValues = new int[(int)ConfigValue.TOTAL_VALUE - 1];
		/// <summary>
		/// Starts as counts, but Load replaces the last two entries with the highest valid index (3
		/// and 1). That keeps clamped values inside the label arrays in settingTexts.
		/// </summary>
		int[] maximumSettingValues = new int[] { MAX_SOUND_VOLUME, MAX_SOUND_VOLUME, MESSAGE_SPEED_AMOUNT, CURSOR_POSITION_AMOUNT };

		List<ConfigDrawParamter> configDrawParamters = new List<ConfigDrawParamter>();

		Mellero.Common.Resource.Texture cursorImageId;

		/// <summary>
		/// Owns the selected row index that Selected exposes, built with TOTAL_VALUE for both of
		/// its arguments.
		/// </summary>
		SingleColumnPageSelector singleColumnPageSelector = new SingleColumnPageSelector((int)ConfigValue.TOTAL_VALUE, (int)ConfigValue.TOTAL_VALUE);
		Blinker blinker = new Blinker(Color.White, new Color(0.5f, 0.5f, 0.5f, 0.5f), 30);

		/// <summary>
		/// Row hit test over the right-hand strip of the window. Its hit index is used as a row
		/// number.
		/// </summary>
		TouchColliders4Row touchCollider = new TouchColliders4Row();
		/// <summary>
		/// Split into MAX_SOUND_VOLUME + 1 columns, so the column that is hit is the new volume, 0
		/// to 100.
		/// </summary>
		TouchColliders4Column bgmCollider = new TouchColliders4Column();
		TouchColliders4Column seCollider = new TouchColliders4Column();
		TouchRectCollider messageSpeedLeft = new TouchRectCollider(new SharpKmyMath.Vector2(0, 0), new SharpKmyMath.Vector2(0, 0), 0);
		TouchRectCollider messageSpeedRight = new TouchRectCollider(new SharpKmyMath.Vector2(0, 0), new SharpKmyMath.Vector2(0, 0), 0);
		TouchRectCollider cursorPosLeft = new TouchRectCollider(new SharpKmyMath.Vector2(0, 0), new SharpKmyMath.Vector2(0, 0), 0);
		TouchRectCollider cursorPosRight = new TouchRectCollider(new SharpKmyMath.Vector2(0, 0), new SharpKmyMath.Vector2(0, 0), 0);

		/// <summary>
		/// True when a volume gauge was held on the previous update. Used to play a sound when the
		/// drag ends.
		/// </summary>
		bool haveTouchedTheGaugesCurrentFrame = false;

		internal ConfigWindow()
		{
			Result = 0;
		}

		public override void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
		{
			base.Initialize(pset, x, y, maxWidth, maxHeight);

			// Load sprite.
			Guid guid = p.gs.GraphicMenuCusorSprite;
			// Falls back to the built-in cursor image when the catalog has no texture for the
			// configured sprite, so the arrow drawing and sizing below always have an image.
			cursorImageId = p.owner.Parent.owner.catalog.getItemFromGuid(guid) as Mellero.Common.Resource.Texture;
			if (cursorImageId == null)
				cursorImageId = Texture.getDefaultCommonTexture(Texture.CommonTexture.CURSOR);

            var msgSpeeds = new string[] { p.gs.glossary.message_moment, p.gs.glossary.message_fast, p.gs.glossary.message_normal, p.gs.glossary.message_slow };
            var cursorStatus = new string[] { p.gs.glossary.config_memory, p.gs.glossary.config_not_memory };
            // Indexed by ConfigValue. The volume rows are null because they are drawn as gauges
            // and never reach DrawSettingText.
            settingTexts = new string[][] { null, null, msgSpeeds, cursorStatus };

            // Needs innerWidth, so it must run after base.Initialize.
            CreateConfigDrawData();

            itemHeight = innerHeight / SETTINGS_AMOUNT; // サイズ情報もらうまでは描画できないので、ここで初期化。

			// Reads cursorImageId for the arrow sizes, so it must follow the texture lookup above.
			CreateTouchCollider();
		}

		/// <summary>
		/// Writes settingValues back to system data, casting the two index values to their enums.
		/// Keyboard left/right edits call this at once.
		/// </summary>
		internal void Apply()
		{
			p.owner.Parent.owner.data.system.bgmVolume = settingValues[(int)ConfigValue.BGM_VOLUME];
			p.owner.Parent.owner.data.system.seVolume = settingValues[(int)ConfigValue.SE_VOLUME];
			p.owner.Parent.owner.data.system.messageSpeed = (SystemData.MessageSpeed)settingValues[(int)ConfigValue.TEXT_MESSAGE_SPEED];
			p.owner.Parent.owner.data.system.cursorPosition = (SystemData.CursorPosition)settingValues[(int)ConfigValue.CURSOR_POSITION];
		}

		/// <summary>
		/// Resets system data first and then re-reads it, so the window shows the defaults. Master
		/// volume takes each value as a fraction of 100, e.g. 80 becomes 0.8.
		/// </summary>
		internal void RestoreDefaults()
		{
			p.owner.Parent.owner.data.system.restoreDefaults();
			settingValues[(int)ConfigValue.BGM_VOLUME] = p.owner.Parent.owner.data.system.bgmVolume;
			settingValues[(int)ConfigValue.SE_VOLUME] = p.owner.Parent.owner.data.system.seVolume;
			settingValues[(int)ConfigValue.TEXT_MESSAGE_SPEED] = (int)p.owner.Parent.owner.data.system.messageSpeed;
			settingValues[(int)ConfigValue.CURSOR_POSITION] = (int)p.owner.Parent.owner.data.system.cursorPosition;

			Audio.setMasterVolume(
					settingValues[(int)ConfigValue.BGM_VOLUME] / (float)MAX_SOUND_VOLUME,
					settingValues[(int)ConfigValue.SE_VOLUME] / (float)MAX_SOUND_VOLUME);
		}

		internal override void UpdateCallback()
		{
			// Input order matters. A decide or cancel read here can be overwritten later in the
			// same frame by UpdateTouch.
			ProcDecideAndCancel();

			ProcSelectSetting();

			blinker.update();

			UpdateTouch();
		}

		internal override void DrawCallback()
		{
			DrawConfig();
		}

		internal override void Show()
		{
			base.Show();

			Result = -1;

			// Only in DEFAULT_SELECT mode does reopening jump back to the first row. Otherwise the
			// last Selected is kept.
			if(p.owner.Parent.owner.data.system.cursorPosition == SystemData.CursorPosition.DEFAULT_SELECT )
			{
				Selected = 0;
			}

			// Runs on every Show, so edits that were never applied are replaced by the stored
			// values.
			Load();
		}

		private void Load()
		{
			// Get value from GameData.
            settingValues[ (int)ConfigValue.BGM_VOLUME ] = p.owner.Parent.owner.data.system.bgmVolume;
			maximumSettingValues[ (int)ConfigValue.BGM_VOLUME ] = MAX_SOUND_VOLUME;
            settingValues[ (int)ConfigValue.SE_VOLUME ] = p.owner.Parent.owner.data.system.seVolume;
			maximumSettingValues[ (int)ConfigValue.SE_VOLUME ] = MAX_SOUND_VOLUME;
            settingValues[ (int)ConfigValue.TEXT_MESSAGE_SPEED ] = (int)p.owner.Parent.owner.data.system.messageSpeed;
			maximumSettingValues[ (int)ConfigValue.TEXT_MESSAGE_SPEED ] = MESSAGE_SPEED_AMOUNT - 1;
			settingValues[ (int)ConfigValue.CURSOR_POSITION ] = (int)p.owner.Parent.owner.data.system.cursorPosition;
			maximumSettingValues[ (int)ConfigValue.CURSOR_POSITION ] = CURSOR_POSITION_AMOUNT - 1;
		}

        private void CreateConfigDrawData()
        {
            configDrawParamters.Clear();

            var configText = new string[] { p.gs.glossary.bgm, p.gs.glossary.se, p.gs.glossary.message_speed, p.gs.glossary.cursor_position, p.gs.glossary.restore_defaults };

			float textScale = SETTING_TEXT_SCALE;
			// Builds one label per row at a fixed left inset. Every row except RESTORE also gets a
			// 2-pixel gray divider across the full inner width.
			for (int i = 0; i < SETTINGS_AMOUNT; ++i)
            {
				ConfigDrawParamter drawParamter = new ConfigDrawParamter();
                
                Vector2 textPos = new Vector2(DISTANCE_FROM_FRAME_LEFT_2_TEXT_HEAD, 0);
                DrawingTextParameter textData = new DrawingTextParameter(configText[i], textPos, TextDrawer.HorizontalAlignment.Left, Color.White, textScale);
				drawParamter.Add(textData);

				// RESTORE gets only its label; break ends the loop since it is the last row.
				if ((ConfigValue)i == ConfigValue.RESTORE)
				{
					configDrawParamters.Add(drawParamter);
					break;
                }

				Vector2 fillRectPos = new Vector2(0, 0);
				DrawingFillRectParamter.RGBA gray = new DrawingFillRectParamter.RGBA(64, 64, 64, 0);
				Vector2 fillRectArea = new Vector2(innerWidth - 0, 2);
				DrawingFillRectParamter fillRectData = new DrawingFillRectParamter(gray, fillRectPos, fillRectArea);
				drawParamter.Add(fillRectData);

				configDrawParamters.Add(drawParamter);
            }
        }

		private void CreateTouchCollider()
		{
			// Treats windowPos as the window centre and subtracts half the padded size to get the
			// top-left corner, which all colliders below are built from.
			Vector2 size = maxWindowSize;
			size.X -= p.window.paddingLeft + p.window.paddingRight;
			size.Y -= p.window.paddingTop + p.window.paddingBottom;
			Vector2 sizeHalf = size / 2;
			Vector2 windowRealPos = new Vector2(windowPos.X - sizeHalf.X, windowPos.Y - sizeHalf.Y);
			SharpKmyMath.Vector2 gltouchSrpritePos = new SharpKmyMath.Vector2(windowRealPos.X, windowRealPos.Y);

			gltouchSrpritePos.x += innerWidth * DISTANCE_FROM_LEFT_SCALE;

			// Example: innerHeight 300 gives 300 / 5 + 1 = 61 per row and a 305-pixel-tall row
			// strip.
			float touchHeight = innerHeight / SETTINGS_AMOUNT + 1;
			SharpKmyMath.Vector2 touchSize_G = new SharpKmyMath.Vector2(innerWidth * 0.4f, touchHeight * SETTINGS_AMOUNT);

			touchCollider.CreateColliders(gltouchSrpritePos, touchSize_G, SETTINGS_AMOUNT);

			// BGM/SEゲージのタッチ情報を作成
			SharpKmyMath.Vector2 tempPos = new SharpKmyMath.Vector2(windowRealPos.X, windowRealPos.Y);
			tempPos.y += touchHeight * 0.1f;
			// The gauge area spans the left 60% of the inner width minus 12. It is inset by 10% of
			// a row and is 80% of a row tall, so it does not overlap the row strip on the right.
			SharpKmyMath.Vector2 touchSize_B = new SharpKmyMath.Vector2(innerWidth * DISTANCE_FROM_LEFT_SCALE - 12, touchHeight * 0.8f);
			bgmCollider.CreateColliders(tempPos, touchSize_B, MAX_SOUND_VOLUME + 1);
			tempPos.y += touchHeight;
			seCollider.CreateColliders(tempPos, touchSize_B, MAX_SOUND_VOLUME + 1);

			// 文字速度・カーソル位置のタッチ情報を初期化
			SharpKmyMath.Vector2 cursorSize = new SharpKmyMath.Vector2(Graphics.GetImageWidth(cursorImageId), Graphics.GetImageHeight(cursorImageId) - 8);

			// カーソル位置
			SharpKmyMath.Vector2 lPos = new SharpKmyMath.Vector2(windowRealPos.X, windowRealPos.Y);
			lPos.x += DISTANCE_FROM_FRAME_LEFT_2_TEXT_HEAD;
			lPos.y += touchHeight * 2;
			// Centres the arrow vertically in the row when the row is taller than the arrow plus
			// fixed margins. With no spare room the arrow stays at the row top.
			float distance = touchHeight - 2 - 12 - cursorSize.y + 8;
			if (distance > 0) lPos.y += distance / 2;
			// The cursor-position arrows sit exactly one row below the message-speed arrows.
			SharpKmyMath.Vector2 rPos = lPos;
			rPos.y += touchHeight;

			messageSpeedLeft = new TouchRectCollider(lPos, cursorSize, 0);
			cursorPosLeft = new TouchRectCollider(rPos, cursorSize, 0);

			// Moves the right arrows to end 10 pixels left of the 60% mark, mirroring the left
			// ones.
			lPos.x += innerWidth * DISTANCE_FROM_LEFT_SCALE - cursorSize.x - DISTANCE_FROM_FRAME_LEFT_2_TEXT_HEAD;
			rPos.x += innerWidth * DISTANCE_FROM_LEFT_SCALE - cursorSize.x - DISTANCE_FROM_FRAME_LEFT_2_TEXT_HEAD;

			messageSpeedRight = new TouchRectCollider(lPos, cursorSize, 0);
			cursorPosRight = new TouchRectCollider(rPos, cursorSize, 0);
		}

		private void ProcDecideAndCancel()
		{
			if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) == true)
			{
				// Decide reports the row index. A caller can compare it with RESTORE_INDEX to run
				// RestoreDefaults.
				Result = Selected;
			}
			else if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) == true)
			{
				Result = -2;

				Audio.PlaySound(p.owner.Parent.owner.se.cancel, 0, 1, 1);
			}
		}

		private void ProcSelectSetting()
		{
			// The else-if chain handles one direction per frame. REPEAT lets a held key keep
			// stepping.
			if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU) == true)
			{
				MoveUp();
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
			}
			else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU) == true)
			{
				MoveDown();
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
			}
			else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU) == true)
			{
				// On a volume row at 0, -1 clamps back to 0, nothing changes, and no sound or
				// Apply follows. On RESTORE the call returns false.
				bool valueChanged = AddSettingValue(Selected, -1);
				if (valueChanged == true)
				{
                    Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
                    Apply();
				}
			}
			else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU) == true)
			{
				bool valueChanged = AddSettingValue(Selected, 1);
				if (valueChanged == true)
				{
                    Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
                    Apply();
				}
			}
		}

		private void MoveUp()
		{
			singleColumnPageSelector.MoveUp();
		}

		private void MoveDown()
		{
			singleColumnPageSelector.MoveDown();
		}

		private bool AddSettingValue(int settingValuesIndex, int additonalValue)
		{
			// Rejects the RESTORE row (index 4), which has no slot in settingValues.
			if (settingValuesIndex > settingValues.Length - 1)
			{
				return false;
			}

			int beforeValue = settingValues[settingValuesIndex];

            settingValues[settingValuesIndex] += additonalValue;
			ClampSettingValue(settingValuesIndex);

			// Compares after clamping. For example, 100 + 1 clamps to 100 and reports no change.
			if (beforeValue == settingValues[settingValuesIndex])
				return false;
			else
				return true;
		}

		/// <summary>
		/// Keeps the value in the range 0 to its maximum. Callers ignore the returned value.
		/// </summary>
		private int ClampSettingValue(int settingValuesIndex)
		{
			settingValues[settingValuesIndex] = settingValues[settingValuesIndex] > maximumSettingValues[settingValuesIndex] ? maximumSettingValues[settingValuesIndex] : settingValues[settingValuesIndex];
			settingValues[settingValuesIndex] = settingValues[settingValuesIndex] < 0 ? 0 : settingValues[settingValuesIndex];
			return settingValues[settingValuesIndex];
		}

		#region touch
		private void UpdateTouch()
		{
			// The close, left and right touch areas belong to the owner. Left/right here step the
			// selected row like the arrow keys but do not call Apply.
			if (p.owner.IsTouchedClose())
			{
				Result = -2;
				Audio.PlaySound(p.owner.Parent.owner.se.cancel, 0, 1, 1);
			}
			if (p.owner.IsTouchedLeft())
			{
				if (AddSettingValue(Selected, -1))
				{
					Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
				}
			}
			if (p.owner.IsTouchedRight())
			{
				if (AddSettingValue(Selected, 1))
				{
					Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
				}
			}


			if (Touch.IsDown())
			{
				int prevSelected = Selected;
				// -2 means no row was hit.
				int hit = touchCollider.IsTouchingAny(Touch.GetTouchPosition(0));
				if (hit != -2)
				{
                    singleColumnPageSelector.Go2TargetRowNotClamp(hit);
					// Tapping the row that is already selected decides it. Tapping any other row
					// only moves the selection and plays a sound.
					if (Selected == prevSelected)
					{
						Result = Selected;
					}
					else
					{
                        Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
					}
				}
			}

			UpdateTouchBgmAndSeGauge();

			UpdateTouchCursor();

			// Runs every update, so a gauge drag is heard at once even though Apply is not called
			// on the touch path.
			Audio.setMasterVolume(
				settingValues[(int)ConfigValue.BGM_VOLUME] / (float)MAX_SOUND_VOLUME,
                settingValues[(int)ConfigValue.SE_VOLUME] / (float)MAX_SOUND_VOLUME);
        }

		private void UpdateTouchBgmAndSeGauge()
		{
			bool isGaugeTouchedThisFrame = false;
			// While a touch is held over a gauge, the column index becomes the volume directly and
			// that row is selected. A drag across the gauge updates the value every frame.
			int check = bgmCollider.IsTouchingAny(Touch.GetTouchPosition(0));
			// BGM
			if (Touch.IsHold() && check != -2)
			{
				settingValues[(int)ConfigValue.BGM_VOLUME] = check;
				Selected = (int)ConfigValue.BGM_VOLUME;
				isGaugeTouchedThisFrame = true;
			}
			check = seCollider.IsTouchingAny(Touch.GetTouchPosition(0));
			// SE
			if (Touch.IsHold() && check != -2)
			{
				settingValues[(int)ConfigValue.SE_VOLUME] = check;
				Selected = (int)ConfigValue.SE_VOLUME;
				isGaugeTouchedThisFrame = true;
			}

			// Plays the sound when a hold on a gauge has just ended. The else branch plays it on a
			// fresh press while a gauge was already being held.
			if(haveTouchedTheGaugesCurrentFrame && !isGaugeTouchedThisFrame)
			{
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
			}
			else if(Touch.IsDown() && haveTouchedTheGaugesCurrentFrame)
			{
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
			}


			haveTouchedTheGaugesCurrentFrame = isGaugeTouchedThisFrame;
		}

		private void UpdateTouchCursor()
		{
			// Arrow taps act only on the press frame, so holding does not repeat.
			if (Touch.IsDown() == false)
				return;

			SharpKmyMath.Vector2 touchVector2 = Touch.GetTouchPosition(0);

			// Each arrow checks its bound before changing the value, and the first match returns.
			// One tap moves at most one value by one step.
			if (messageSpeedLeft.IsTouching(touchVector2) != -2 && settingValues[(int)ConfigValue.TEXT_MESSAGE_SPEED] - 1 >= 0)
			{
				settingValues[(int)ConfigValue.TEXT_MESSAGE_SPEED]--;
				Selected = (int)ConfigValue.TEXT_MESSAGE_SPEED;
				ClampSettingValue((int)ConfigValue.TEXT_MESSAGE_SPEED);
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
				return;
			}

			// 最大値を超えないようにする.
			if (messageSpeedRight.IsTouching(touchVector2) != -2 && settingValues[(int)ConfigValue.TEXT_MESSAGE_SPEED] + 1 <= maximumSettingValues[(int)ConfigValue.TEXT_MESSAGE_SPEED])
			{
				settingValues[(int)ConfigValue.TEXT_MESSAGE_SPEED]++;
				Selected = (int)ConfigValue.TEXT_MESSAGE_SPEED;
				ClampSettingValue((int)ConfigValue.TEXT_MESSAGE_SPEED);
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
				return;
			}

			if (cursorPosLeft.IsTouching(touchVector2) != -2 && settingValues[(int)ConfigValue.CURSOR_POSITION] - 1 >= 0)
			{
				settingValues[(int)ConfigValue.CURSOR_POSITION]--;
				Selected = (int)ConfigValue.CURSOR_POSITION;
				ClampSettingValue((int)ConfigValue.CURSOR_POSITION);
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
				return;
			}

			if (cursorPosRight.IsTouching(touchVector2) != -2 && settingValues[(int)ConfigValue.CURSOR_POSITION] + 1 <= maximumSettingValues[(int)ConfigValue.CURSOR_POSITION])
			{
				settingValues[(int)ConfigValue.CURSOR_POSITION]++;
				Selected = (int)ConfigValue.CURSOR_POSITION;
				ClampSettingValue((int)ConfigValue.CURSOR_POSITION);
				Audio.PlaySound(p.owner.Parent.owner.se.select, 0, 1, 1);
				return;
			}
		}
		#endregion

		#region draw
		private void DrawConfig()
		{
			// Draws nothing while the window is opening or closing.
			if (windowState != WindowState.SHOW_WINDOW)
				return;

			// Boxes begin at 60% of the inner width, 6 pixels down. Each row is shrunk by 2 by 8
			// pixels and inset by 1 before drawing, then restored so the next row starts from the
			// same base.
			Vector2 fillRectPos = new Vector2(innerWidth * DISTANCE_FROM_LEFT_SCALE, 6);
			Vector2 fillRectBaseArea = new Vector2(innerWidth * 0.4f, itemHeight - 6);

			int itemCount = 0;
			foreach (ConfigDrawParamter item in configDrawParamters)
			{

				// 背景を描画
				fillRectPos.X += 1f;
				fillRectPos.Y += 1f;
				fillRectBaseArea.X -= 2f;
				fillRectBaseArea.Y -= 8f;
				p.unselBox.Draw(fillRectPos, fillRectBaseArea);
				// The blinking highlight is drawn over the plain box only for the selected row,
				// and not while the window is locked.
				if (Selected == itemCount && !locked)
				{
					p.selBox.Draw(fillRectPos, fillRectBaseArea, blinker.getColor());
				}

				// カーソルを描画
				fillRectPos.X -= 1;
				fillRectPos.Y -= 1;
				Vector2 cursorPos = fillRectPos;
				cursorPos.X += -innerWidth * DISTANCE_FROM_LEFT_SCALE + 8f;
				cursorPos.Y -= 7;

				DrawCursor(itemCount, cursorPos, fillRectBaseArea);

				fillRectBaseArea.X += 2f;
				fillRectBaseArea.Y += 8f;

				Vector2 FillRectParamPos = fillRectPos;
				// Shifts back to the row's left edge and down to near its bottom, where the
				// divider from CreateConfigDrawData is drawn.
				FillRectParamPos.X = FillRectParamPos.X - innerWidth * DISTANCE_FROM_LEFT_SCALE;
				FillRectParamPos.Y = FillRectParamPos.Y + fillRectBaseArea.Y - 1f;
				foreach (DrawingFillRectParamter fillParam in item.FillRectData)
				{
					DrawFillRect(fillParam, FillRectParamPos);
				}
				
				Vector2 textPos = fillRectPos;
				Vector2 textBaseSize = new Vector2(innerWidth * 0.4f, (float)itemHeight * 0.5f);
				textPos.Y += (((float)(itemHeight - 16)) * 0.2f);

				foreach (DrawingTextParameter text in item.TextData)
				{
					DrawText(text, textPos, textBaseSize);
				}

				Vector2 settingPos = fillRectPos;
				settingPos.X = settingPos.X + (-innerWidth * DISTANCE_FROM_LEFT_SCALE + 8);
				Vector2 settingSize = new Vector2(innerWidth * DISTANCE_FROM_LEFT_SCALE - GAUGE_OFFSET_X, itemHeight * 0.5f);

				// Rows 0 and 1 show a gauge and rows 2 and 3 show a text choice. RESTORE shows
				// only its label.
				if (itemCount < (int)ConfigValue.TEXT_MESSAGE_SPEED)
				{
					settingPos.Y -= DISTANCE_FROM_FRAME_LEFT_2_TEXT_HEAD;
					DrawGauge(itemCount, settingPos, settingSize);
				}
				else if (itemCount >= (int)ConfigValue.TEXT_MESSAGE_SPEED && itemCount < (int)ConfigValue.RESTORE)
				{
					settingPos.Y += (((float)(itemHeight - 16)) * 0.2f);
					DrawSettingText(itemCount, settingPos, settingSize);
				}

				// Advances to the next row. itemCount stays equal to the ConfigValue of the row.
				fillRectPos.Y += itemHeight;
				itemCount++;
			}
		}

		private void DrawFillRect(DrawingFillRectParamter fillRectData, Vector2 pos)
		{
			// Adds the offset stored with the rectangle to the row position passed in.
			pos += fillRectData.Pos;

			DrawingFillRectParamter.RGBA color = fillRectData.Rgba;
			Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)fillRectData.Area.X, (int)fillRectData.Area.Y,
				color.Red, color.Green, color.Blue, color.Alpha, 1);
		}

		private void DrawText(DrawingTextParameter textData, Vector2 pos, Vector2 size)
		{
			pos += textData.Pos;
			p.textDrawer.DrawStringSoloColor(textData.Text, pos, size, textData.HorizontalAlignment,
				TextDrawer.VerticalAlignment.Center, textData.Color, textData.Scale);
		}

		private void DrawGauge(int settingValuesIndex, Vector2 pos, Vector2 size)
		{
			p.textDrawer.DrawStringSoloColor(settingValues[settingValuesIndex].ToString(), pos, size,
				TextDrawer.HorizontalAlignment.Center, TextDrawer.VerticalAlignment.Center, Color.White, GAUGE_VALUE_TEXT_SCALE);
			// The bar sits half a row below the number, in a 16-pixel frame with a 2-pixel dark
			// inner border.
			pos.Y += (itemHeight / 2);

			// 外枠.
			size.Y = 16;
			Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y, 128, 128, 128, 128, 1);
			// 外枠中の内枠.
			pos.X += 2;
			pos.Y += 2;
			size.X -= 4;
			size.Y -= 4;
			Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y, 0, 0, 0, 128, 1);

			// メインのゲージ.
			size.X = size.X * settingValues[settingValuesIndex] / (float)MAX_SOUND_VOLUME;
			Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y, 64, 48, 192, 255, 1);
			// メインのゲージ下半分.
			size.Y /= 2;
			pos.Y += size.Y / 2;
			Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y, 32, 16, 96, 255, 1);
			// メインのゲージ一番下.
			pos.Y += size.Y / 2;
			Graphics.DrawFillRect((int)pos.X, (int)pos.Y, (int)size.X, (int)size.Y, 16, 8, 64, 255, 1);
		}

		private void DrawSettingText(int settingValuesIndex, Vector2 pos, Vector2 size)
		{
			// Uses the value as an index into the row's label array, so it must stay within the
			// bounds Load sets (0 to 3 or 0 to 1).
			p.textDrawer.DrawStringSoloColor(settingTexts[settingValuesIndex][settingValues[settingValuesIndex]], pos, size,
				TextDrawer.HorizontalAlignment.Center, TextDrawer.VerticalAlignment.Center, Color.White, SETTING_TEXT_SCALE);
		}

		private void DrawCursor(int settingValuesIndex, Vector2 pos, Vector2 size)
		{
			// Arrows are drawn only on the message-speed and cursor-position rows.
			if (settingValuesIndex < (int)ConfigValue.TEXT_MESSAGE_SPEED || settingValuesIndex > (int)ConfigValue.CURSOR_POSITION)
				return;

			int cursorWidth = Graphics.GetImageWidth(cursorImageId);
			int cursorHeight = Graphics.GetImageHeight(cursorImageId);

			float surplus = size.Y - cursorHeight;
			// Pushes the arrow down by 1.5 times any spare height between the row box and the
			// image.
			if (surplus > 0)
				pos.Y += surplus * 1.5f;// 座標を変更する

			// The right arrow reuses the same image and is anchored at the 60% mark with a
			// negative destination width.
			Rectangle destRect = new Rectangle((int)(innerWidth * DISTANCE_FROM_LEFT_SCALE), (int)pos.Y, -cursorWidth, cursorHeight);
			Rectangle srcRect = new Rectangle(0, 0, cursorWidth, cursorHeight);

			// Each arrow is drawn only when a step in its direction is possible, matching the
			// bound checks in UpdateTouchCursor.
			if (settingValues[settingValuesIndex] > 0)
				Graphics.DrawImage(cursorImageId, (int)pos.X, (int)pos.Y, 1);

			if (settingValues[settingValuesIndex] < maximumSettingValues[settingValuesIndex])
				Graphics.DrawImage(cursorImageId, destRect, srcRect, 1);
		}
		#endregion
	}
}
