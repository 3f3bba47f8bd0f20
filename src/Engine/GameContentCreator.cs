/*
 * Fills a RenderContent with the pictures a screen needs for party members, reserve members,
 * items, equipment and conditions. Each Set method looks up resources by guid in the catalog and
 * records either a texture, which it passes to Graphics.LoadImage, or a Thumbnail built from a
 * graphic resource as a fallback. It returns true when one of the two was obtained. Cast-based
 * lookups use the catalog field, while the save-data variant reads gameMain.catalog and gameMain's
 * menu window state.
 */
using Mellero.Common; using Resource = Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
	internal partial class GameContentCreator
	{
		/// <summary>
		/// シーンの種類
		/// </summary>
		internal int ContentIndex { get; set; }

		/// <summary>
		/// 表示ページ
		/// </summary>
		internal int ContentPage { get; set; }

		/// <summary>
		/// About of one page content amount
		/// </summary>
		internal int OnePageContenAmount { get; set; }

		private const int EQUIP_ICON_AMOUNT = 6;

		private bool isPreview;
		private GameMain gameMain;
		private Catalog catalog;

		// コード上で文字を描く
		private SpecialTextRenderer specialTextRenderer;

		/// <summary>
		/// Sets defaults only; the public constructor chains here first and then overwrites every
		/// one of these fields.
		/// </summary>
		private GameContentCreator()
		{
			gameMain = null;
			catalog = null;
			ContentIndex = 0;
			ContentPage = 0;
			specialTextRenderer = null;
			isPreview = false;
		}

		/// <summary>
		/// 初期化。
		/// </summary>
		internal GameContentCreator(GameMain gameMain, Catalog catalog, int contentIndex, int page, SpecialTextRenderer specialTextRenderer, bool isPreview) : this()
		{
			this.gameMain = gameMain;
			this.catalog = catalog;
			ContentIndex = contentIndex;
			ContentPage = page;
			this.specialTextRenderer = specialTextRenderer;
			this.isPreview = isPreview;
		}

		/// <summary>
		/// パーティー画像の取得。
		/// プレイヤーの顔画像があるならそれを使う。
		/// なかった場合はImageInstanceから最初の１つを使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetPartyThumbnail(GameContentCreator.RenderContent inResult, GameDataManager savedata)
		{
			var party = gameMain.data.party;
			var prevPartychars = gameMain.mapScene?.menuWindow?.Res?.partyChars;
			// The chars built from the save data's party are kept only in this local and are used
			// for the image when there is no trainer.
			var previewPartchars = gameMain.mapScene?.menuWindow?.RefreshPartyChr(savedata.party, gameMain.mapScene?.menuWindow?.Res.partyChars);
			// Res is checked before assigning, since the whole chain above may yield null when
			// there is no map scene or menu window.
			if (gameMain.mapScene?.menuWindow?.Res != null)
			{
				gameMain.mapScene.menuWindow.Res.partyChars = gameMain.mapScene?.menuWindow?.RefreshPartyChr(party, prevPartychars);
			}
			var player = gameMain.data.party.Trainer;
			// With no trainer, the image comes from the first save-data preview char; otherwise it
			// comes from the face set of save-data member 0.
			if (player == null)
			{
				inResult.PartyImageId = previewPartchars?[0].image;
			}
			else
			{
				var imageset = gameMain.catalog.getItemFromGuid(savedata.party.getMemberFace(0)) as Resource.SliceAnimationSet;
				if (imageset != null)
				{
					// Uses the texture of the first slice in the face set.
					inResult.PartyImageId = imageset.items[0].texture.getResource() as Resource.Texture;
				}
			}

			// No texture was found, so it falls back to a thumbnail of member 0's graphic, taken
			// from the same source as the texture attempt.
			if (inResult.PartyImageId == null)
			{
				if (player == null)
				{
					inResult.PartyThumbnail = Thumbnail.create(previewPartchars?[0].graphic);
				}
				else
				{
					inResult.PartyThumbnail = Thumbnail.create(gameMain.catalog.getItemFromGuid<Resource.GfxResourceBase>(savedata.party.getMemberGraphic(0)));
				}
				return inResult.PartyThumbnail != null;
			}

			Graphics.LoadImage(inResult.PartyImageId);
			return true;
		}

		/// <summary>
		/// パーティー画像の取得。
		/// ImageInstanceから指定のインデックスを使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetPartyThumbnail(GameContentCreator.RenderContent inResult, int inImageInstanceIndex)
		{
			var partyChars = gameMain.mapScene?.menuWindow?.Res?.partyChars;
			// An index outside partyChars, or a missing array, returns false without touching
			// inResult.
			if (partyChars != null
			&& 0 <= inImageInstanceIndex
			&& inImageInstanceIndex < partyChars.Length)
			{
				inResult.PartyImageId = partyChars[inImageInstanceIndex].image;

				// A char without an image falls back to a thumbnail of its graphic; success then
				// depends only on whether the thumbnail was created.
				if (inResult.PartyImageId == null)
				{
					inResult.PartyThumbnail = Thumbnail.create(partyChars[inImageInstanceIndex].graphic);
					return inResult.PartyThumbnail != null;
				}

				Graphics.LoadImage(inResult.PartyImageId);
				return true;
			}
			return false;
		}

		/// <summary>
		/// パーティー画像の取得。
		/// Castの設定を使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetPartyThumbnail(GameContentCreator.RenderContent inResult, Cast inCast)
		{
			if (inCast == null)
			{
				return false;
			}
			// The face guid must resolve to a SliceAnimationSet; any other resource type leaves
			// PartyImageId as it was.
			var imageset = catalog.getItemFromGuid(inCast.face) as Resource.SliceAnimationSet;

			if (imageset != null)
			{
				inResult.PartyImageId = imageset.items[0].texture.getResource() as Resource.Texture;
			}

			// When no face texture is available, a thumbnail of the cast's Graphic is used
			// instead.
			if (inResult.PartyImageId == null)
			{
				inResult.PartyThumbnail = Thumbnail.create(catalog.getItemFromGuid<Resource.GfxResourceBase>(inCast.Graphic));
				return inResult.PartyThumbnail != null;
			}

			Graphics.LoadImage(inResult.PartyImageId);
			return true;
		}

		/// <summary>
		/// パーティーアイコン画像の取得
		/// Castの設定を使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetPartyIconThumbnail(GameContentCreator.RenderContent inResult, Cast inCast)
		{
			if (inCast == null)
			{
				return false;
			}

			// The icon is stored even when its guid does not resolve to a Texture, and in that
			// case the cast's Graphic thumbnail is used.
			inResult.PartyImageIcon = inCast.icon;
			inResult.PartyIconImageId = catalog.getItemFromGuid(inResult.PartyImageIcon.guId) as Resource.Texture;

			if (inResult.PartyIconImageId == null)
			{
				inResult.PartyIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<Resource.GfxResourceBase>(inCast.Graphic));
				return inResult.PartyIconThumbnail != null;
			}

			Graphics.LoadImage(inResult.PartyIconImageId);
			return true;
		}

		/// <summary>
		/// アイテムアイコン画像の取得
		/// アイテムの設定を使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetItemIconThumbnail(GameContentCreator.RenderContent inResult, NItem inItem)
		{
			if (inItem == null)
			{
				return false;
			}

			// The order here is the reverse of the cast methods: the model thumbnail comes first,
			// and the icon texture is tried only when it is null.
			inResult.ItemIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<Resource.GfxResourceBase>(inItem.model));

			if(inResult.ItemIconThumbnail == null)
			{
				inResult.ItemIcon = inItem.Icon;
				inResult.ItemIconImageId = catalog.getItemFromGuid(inResult.ItemIcon.guId) as Resource.Texture;

				if (inResult.ItemIconImageId != null)
				{
					Graphics.LoadImage(inResult.ItemIconImageId);
					// Returns true with ItemIconThumbnail still null; callers should check
					// ItemIconImageId as well.
					return true;
				}
			}
			// Reached when the model thumbnail exists (true) or when neither the thumbnail nor the
			// icon texture was found (false).
			return inResult.ItemIconThumbnail != null;
		}

		/// <summary>
		/// 装備アイテムアイコン画像の取得
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetEquipmentItemIconThumbnail(GameContentCreator.RenderContent inResult, NItem inEquipment)
		{
			if (inEquipment == null)
			{
				return false;
			}

			// Same order as for items: the model thumbnail first, then the icon texture.
			inResult.EquipmentItemIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<Resource.GfxResourceBase>(inEquipment.model));
			if (inResult.EquipmentItemIconThumbnail == null)
			{
				inResult.EquipmentItemIcon = inEquipment.Icon;
				inResult.EquipmentItemIconImageId = catalog.getItemFromGuid(inResult.EquipmentItemIcon.guId) as Resource.Texture;
				if (inResult.EquipmentItemIconImageId != null)
				{
					Graphics.LoadImage(inResult.EquipmentItemIconImageId);
					// Success through the icon texture leaves EquipmentItemIconThumbnail null.
					return true;
				}
			}
			return inResult.EquipmentItemIconThumbnail != null;
		}

		/// <summary>
		/// 状態異常アイコン画像の取得
		/// 状態異常の設定を使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetConditionIconThumbnail(GameContentCreator.RenderContent inResult, Condition inCondition)
		{
			if (inCondition == null)
			{
				return false;
			}

			// Same order as for items: the condition model thumbnail first, then its icon texture.
			inResult.ConditionIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<Resource.GfxResourceBase>(inCondition.model));

			if (inResult.ConditionIconThumbnail == null)
			{
				inResult.ConditionIcon = inCondition.icon;
				inResult.ConditionIconImageId = catalog.getItemFromGuid(inResult.ConditionIcon.guId) as Resource.Texture;

				if (inResult.ConditionIconImageId != null)
				{
					Graphics.LoadImage(inResult.ConditionIconImageId);
					return true;
				}
			}
			// False only when both the model thumbnail and the icon texture failed.
			return inResult.ConditionIconThumbnail != null;
		}

		/// <summary>
		/// 予約メンバー画像の取得です。
		/// ImageInstanceから指定のインデックスを使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetReserveThumbnail(GameContentCreator.RenderContent inResult, int inImageInstanceIndex)
		{
			var reserveChars = gameMain.mapScene?.menuWindow?.Res?.reserveChars;
			// This mirrors the party index overload but reads reserveChars and writes only Reserve
			// fields; a bad index returns false.
			if (reserveChars != null
			&& 0 <= inImageInstanceIndex
			&& inImageInstanceIndex < reserveChars.Length)
			{
				inResult.ReserveImageId = reserveChars[inImageInstanceIndex].image;

				if (inResult.ReserveImageId == null)
				{
					inResult.ReserveThumbnail = Thumbnail.create(reserveChars[inImageInstanceIndex].graphic);
					return inResult.ReserveThumbnail != null;
				}

				Graphics.LoadImage(inResult.ReserveImageId);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 予約メンバー画像の取得です。
		/// Castの設定を使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetReserveThumbnail(GameContentCreator.RenderContent inResult, Cast inCast)
		{
			if (inCast == null)
			{
				return false;
			}

			// This mirrors the party Cast overload: the first slice of the face set, or else a
			// thumbnail of the cast's Graphic.
			var imageset = catalog.getItemFromGuid(inCast.face) as Resource.SliceAnimationSet;

			if (imageset != null)
			{
				inResult.ReserveImageId = imageset.items[0].texture.getResource() as Resource.Texture;
			}

			if (inResult.ReserveImageId == null)
			{
				inResult.ReserveThumbnail = Thumbnail.create(catalog.getItemFromGuid<Resource.GfxResourceBase>(inCast.Graphic));
				return inResult.ReserveThumbnail != null;
			}

			Graphics.LoadImage(inResult.ReserveImageId);
			return true;
		}

		/// <summary>
		/// 予約メンバーアイコン画像の取得
		/// Castの設定を使う
		/// </summary>
		/// <returns>成功か。</returns>
		private bool SetReserveIconThumbnail(GameContentCreator.RenderContent inResult, Cast inCast)
		{
			if (inCast == null)
			{
				return false;
			}

			// This mirrors SetPartyIconThumbnail but fills the Reserve icon fields.
			inResult.ReserveImageIcon = inCast.icon;
			inResult.ReserveIconImageId = catalog.getItemFromGuid(inResult.ReserveImageIcon.guId) as Resource.Texture;

			if (inResult.ReserveIconImageId == null)
			{
				inResult.ReserveIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<Resource.GfxResourceBase>(inCast.Graphic));
				return inResult.ReserveIconThumbnail != null;
			}

			Graphics.LoadImage(inResult.ReserveIconImageId);
			return true;
		}
	}
}
