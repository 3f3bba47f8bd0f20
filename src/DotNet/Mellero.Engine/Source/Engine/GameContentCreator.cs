/*
 * Builds the content a layout menu item draws. Thumbnail wraps a graphic resource and requests a
 * scaled thumbnail from ThumbnailManager once for each size. RenderContent bundles the text,
 * textures, icons, thumbnails and map renderer one item may draw. CreateUpdateItem fills DrawText
 * by expanding \map, \time and \money tags in a string. RenderContent.Release frees the textures,
 * thumbnails and map renderer it holds, and Thumbnail.Release frees each thumbnail that GetTexture
 * requested.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common.GameData;
using Mellero.Common.Rom;
using Mellero.Common.Resource;
using Mellero.Engine.common;
using System.Text.RegularExpressions;

namespace Mellero.Engine
{
	internal partial class GameContentCreator
	{
		internal class Thumbnail
		{
			/// <summary>
			/// Source graphic whose guId keys every thumbnail request; it is non-null for any
			/// instance made through create.
			/// </summary>
			private GfxResourceBase graphic;
			private bool isAnimation;
			/// <summary>
			/// Thumbnails already requested, keyed by pixel size as a Vector2; the dictionary
			/// exists only when graphic is non-null.
			/// </summary>
			private Dictionary<Vector2, ThumbnailManager.ThumbnailInfo> thumbnailInfoDic;

			/// <summary>
			/// Returns the thumbnail texture for a size, or null while it isn't ready. The first
			/// call for a size only asks the manager to create it and returns null, and later calls
			/// return null until the stored info reports IsCreated. E.g. asking for 64x64 three
			/// times may give null, null, then the texture.
			/// </summary>
			internal Texture GetTexture(Vector2 inSize)
			{
				if (thumbnailInfoDic != null)
				{
					if (thumbnailInfoDic.ContainsKey(inSize))
					{
						ThumbnailManager.ThumbnailInfo info = thumbnailInfoDic[inSize];
						if (!info.IsCreated)
						{
							return null;
						}
						return info.GetTexture();
					}
					else
					{
						// The size is truncated to int for the request, so 63.9 becomes 63, while
						// the dictionary key keeps the float size.
						thumbnailInfoDic.Add(inSize, ThumbnailManager.CreateThumbnail((int)(inSize.X), (int)(inSize.Y), graphic.guId, isAnimation));
					}
				}

				return null;
			}

			internal Texture GetTexture(int inWidth, int inHeight)
			{
				return GetTexture(new Vector2(inWidth, inHeight));
			}

			private Thumbnail(GfxResourceBase inGraphic, bool inIsAnimation)
			{
				graphic = inGraphic;
				isAnimation = inIsAnimation;
				if (graphic != null)
				{
					thumbnailInfoDic = new Dictionary<Vector2, ThumbnailManager.ThumbnailInfo>();
				}
			}

			/// <summary>
			/// Releases each thumbnail requested through GetTexture; the dictionary entries
			/// themselves stay in place.
			/// </summary>
			public void Release()
			{
				foreach (KeyValuePair<Vector2, ThumbnailManager.ThumbnailInfo> keyValue in thumbnailInfoDic)
				{
					ThumbnailManager.ReleaseThumbnail(keyValue.Value);
				}
			}

			/// <summary>
			/// Gives Guid.Empty when there is no graphic.
			/// </summary>
			public Guid GetGraphicGuid()
			{
				Guid ret = Guid.Empty;
				if (graphic != null)
				{
					ret = graphic.guId;
				}
				return ret;
			}

			/// <summary>
			/// Returns null for a null graphic, so a null Thumbnail field stands for no graphic.
			/// </summary>
			public static Thumbnail create(GfxResourceBase inGraphic, bool inIsAnimation = false)
			{
				if (inGraphic != null)
				{
					return new Thumbnail(inGraphic, inIsAnimation);
				}
				return null;
			}

		}

		/// <summary>
		/// Everything one layout item can draw. Texture and Thumbnail fields hold resources that
		/// Release frees; Icon.Ref fields are only references and are just cleared.
		/// </summary>
		internal class RenderContent
		{
			internal string DrawText;
			internal Texture PartyImageId;
			internal Thumbnail PartyThumbnail;
			internal Icon.Ref PartyImageIcon;
			internal Texture PartyIconImageId;
			internal Thumbnail PartyIconThumbnail;
			internal Icon.Ref ItemIcon;
			internal Texture ItemIconImageId;
			internal Thumbnail ItemIconThumbnail;
			internal Icon.Ref SkillIcon;
			internal Texture SkillIconImageId;
			internal Icon.Ref EquipmentIcon;
			internal Texture EquipmentIconImageId;
			internal Icon.Ref EquipmentItemIcon;
			internal Texture EquipmentItemIconImageId;
			internal Thumbnail EquipmentItemIconThumbnail;
			internal Icon.Ref ConditionIcon;
			internal Texture ConditionIconImageId;
			internal Thumbnail ConditionIconThumbnail;
			internal MapRenderer MapRenderer;
			internal Texture ReserveImageId;
			internal Thumbnail ReserveThumbnail;
			internal Icon.Ref ReserveImageIcon;
			internal Texture ReserveIconImageId;
			internal Thumbnail ReserveIconThumbnail;

			internal RenderContent()
			{
				DrawText = null;
				PartyImageId = null;
				PartyImageIcon = null;
				PartyIconImageId = null;
				ItemIcon = null;
				ItemIconImageId = null;
				SkillIcon = null;
				SkillIconImageId = null;
				EquipmentIcon = null;
				EquipmentIconImageId = null;
				EquipmentItemIcon = null;
				EquipmentItemIconImageId = null;
				ConditionIcon = null;
				ConditionIconImageId = null;
				MapRenderer = null;
				ReserveImageId = null;
				ReserveImageIcon = null;
				ReserveIconImageId = null;
			}

			/// <summary>
			/// Unloads each non-null texture through Graphics, releases the map renderer and each
			/// thumbnail, and sets the text, icon, renderer and thumbnail fields to null.
			/// </summary>
			internal void Release()
			{
				DrawText = null;
				if (PartyImageId != null)
				{
					Graphics.UnloadImage(PartyImageId);
				}
				PartyImageIcon = null;
				if (PartyIconImageId != null)
				{
					Graphics.UnloadImage(PartyIconImageId);
				}
				ItemIcon = null;
				if (ItemIconImageId != null)
				{
					Graphics.UnloadImage(ItemIconImageId);
				}
				SkillIcon = null;
				if (SkillIconImageId != null)
				{
					Graphics.UnloadImage(SkillIconImageId);
				}
				EquipmentIcon = null;
				if (EquipmentIconImageId != null)
				{
					Graphics.UnloadImage(EquipmentIconImageId);
				}
				EquipmentItemIcon = null;
				if (EquipmentItemIconImageId != null)
				{
					Graphics.UnloadImage(EquipmentItemIconImageId);
				}
				ConditionIcon = null;
				if (ConditionIconImageId != null)
				{
					Graphics.UnloadImage(ConditionIconImageId);
				}
				MapRenderer?.Release();
				MapRenderer = null;
				if (ReserveImageId != null)
				{
					Graphics.UnloadImage(ReserveImageId);
				}
				ReserveImageIcon = null;
				if (ReserveIconImageId != null)
				{
					Graphics.UnloadImage(ReserveIconImageId);
				}
				PartyThumbnail?.Release();
				PartyThumbnail = null;
				PartyIconThumbnail?.Release();
				PartyIconThumbnail = null;
				ItemIconThumbnail?.Release();
				ItemIconThumbnail = null;
				EquipmentItemIconThumbnail?.Release();
				EquipmentItemIconThumbnail = null;
				ConditionIconThumbnail?.Release();
				ConditionIconThumbnail = null;
				ReserveThumbnail?.Release();
				ReserveThumbnail = null;
				ReserveIconThumbnail?.Release();
				ReserveIconThumbnail = null;
			}

			/// <summary>
			/// True when any text, texture, thumbnail or map renderer is set. Icon.Ref fields alone
			/// don't count, so an item holding only an icon reference reports no content.
			/// </summary>
			internal bool IsContentIncluded()
			{
				bool ret = false;
				if (DrawText != null)
				{
					ret = true;
				}
				if (PartyImageId != null)
				{
					ret = true;
				}
				if (PartyThumbnail != null)
				{
					ret = true;
				}
				if (PartyIconImageId != null)
				{
					ret = true;
				}
				if (PartyIconThumbnail != null)
				{
					ret = true;
				}
				if (ItemIconImageId != null)
				{
					ret = true;
				}
				if (ItemIconThumbnail != null)
				{
					ret = true;
				}
				if (SkillIconImageId != null)
				{
					ret = true;
				}
				if (EquipmentIconImageId != null)
				{
					ret = true;
				}
				if (EquipmentItemIconImageId != null)
				{
					ret = true;
				}
				if (EquipmentItemIconThumbnail != null)
				{
					ret = true;
				}
				if (ConditionIconImageId != null)
				{
					ret = true;
				}
				if (ConditionIconThumbnail != null)
				{
					ret = true;
				}
				if (MapRenderer != null)
				{
					ret = true;
				}
				if (ReserveImageId != null)
				{
					ret = true;
				}
				if (ReserveThumbnail != null)
				{
					ret = true;
				}
				if (ReserveIconImageId != null)
				{
					ret = true;
				}
				if (ReserveIconThumbnail != null)
				{
					ret = true;
				}
				return ret;
			}

			/// <summary>
			/// True when any of the seven Thumbnail fields is set.
			/// </summary>
			internal bool IsIncludedThumbnail()
			{
				bool ret = false;
				if (PartyThumbnail != null)
				{
					ret = true;
				}
				if (PartyIconThumbnail != null)
				{
					ret = true;
				}
				if (ItemIconThumbnail != null)
				{
					ret = true;
				}
				if (EquipmentItemIconThumbnail != null)
				{
					ret = true;
				}
				if (ConditionIconThumbnail != null)
				{
					ret = true;
				}
				if (ReserveThumbnail != null)
				{
					ret = true;
				}
				if (ReserveIconThumbnail != null)
				{
					ret = true;
				}
				return ret;
			}

			/// <summary>
			/// Checks the thumbnails in field order and keeps the last non-null one, so when
			/// several are set ReserveIconThumbnail wins over ReserveThumbnail, and so on. Gives
			/// Guid.Empty when none is set.
			/// </summary>
			internal Guid GetThumbnailGuid()
			{
				Guid ret = Guid.Empty;
				if (PartyThumbnail != null)
				{
					ret = PartyThumbnail.GetGraphicGuid();
				}
				if (PartyIconThumbnail != null)
				{
					ret = PartyIconThumbnail.GetGraphicGuid();
				}
				if (ItemIconThumbnail != null)
				{
					ret = ItemIconThumbnail.GetGraphicGuid();
				}
				if (EquipmentItemIconThumbnail != null)
				{
					ret = EquipmentItemIconThumbnail.GetGraphicGuid();
				}
				if (ConditionIconThumbnail != null)
				{
					ret = ConditionIconThumbnail.GetGraphicGuid();
				}
				if (ReserveThumbnail != null)
				{
					ret = ReserveThumbnail.GetGraphicGuid();
				}
				if (ReserveIconThumbnail != null)
				{
					ret = ReserveIconThumbnail.GetGraphicGuid();
				}
				return ret;
			}
		}

		/// <summary>
		/// Expands tags in text into the DrawText of a new RenderContent. The result has no
		/// DrawText for null text, in preview mode, for \mappreview, or when no tag changed the
		/// text, and IsContentIncluded then reports nothing to draw.
		/// </summary>
		internal RenderContent CreateUpdateItem(string text, AbstractRenderObject.GameContent gameContent)
		{
			RenderContent ret = new RenderContent();

			if (text == null || isPreview)
			{
				return ret;
			}

			string convText = text;

			// マップ名置換
			if (Regex.IsMatch(convText, @"\\mappreview", RegexOptions.IgnoreCase))
			{
				// This is checked before \map because the \map pattern also matches inside
				// \mappreview.
				return ret;
			}
			else if (Regex.IsMatch(convText, @"\\map", RegexOptions.IgnoreCase))
			{
				// Falls back to the literal "Map Name" when no map scene or map is loaded.
				string mapName = gameMain?.mapScene?.map?.name ?? "Map Name";
				// The match ignores case and replaces every occurrence, so both \map and \MAP are
				// expanded.
				convText = Regex.Replace(convText, @"\\map", mapName, RegexOptions.IgnoreCase);
			}

			// プレーイング置換
			if (Regex.IsMatch(convText, @"\\time", RegexOptions.IgnoreCase))
			{
				// A missing gameMain gives an empty string, so the tag is removed rather than left
				// in the text.
				string playTime = gameMain?.data.system.GetPlayTime() ?? "";
				convText = Regex.Replace(convText, @"\\time", playTime, RegexOptions.IgnoreCase);
			}

			// 所持金置換
			if (Regex.IsMatch(convText, @"\\money", RegexOptions.IgnoreCase))
			{
				// E.g. "Gold: \money" with 120 in the party becomes "Gold: 120".
				string money = gameMain?.data.party.GetMoney().ToString() ?? "";
				convText = Regex.Replace(convText, @"\\money", money, RegexOptions.IgnoreCase);
			}

			// Comparing with the original text means plain text without tags leaves DrawText null.
			if (convText != text)
			{
				ret.DrawText = convText;
			}

			return ret;
		}
	}
}
