/*
 * Extends Map with older settings and helpers. It writes cell heights into the row-major
 * terrainHeight list, picks the next free place id, and resolves a battle background Guid against
 * a Catalog, falling back to a fixed default.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    // 旧バージョンのマップ設定 (DataConverter が読み書きする)
    public partial class Map
    {
        /// <summary>
        /// The fixed id of the default battle background; a map whose guId equals it reports itself
        /// as read-only.
        /// </summary>
        public static readonly Guid DEFAULT_3D_BATTLEBG = new Guid("b0000000-0000-0000-0000-000000000001");

        public enum CameraControlMode
        {
            Normal,
            FirstPerson,
        }

        public class BattleSetting
        {
            public Guid battleBg;
            public int battleBgCenterX;
            public int battleBgCenterZ;
        }

        public class RenderParams
        {
            public Guid reflection;
            public Guid lut;
        }

        public partial class Place
        {
            public enum PlaceType
            {
                Normal,
                Camera,
            }

            public int id;
            public Vector3 size;
            public PlaceType type = PlaceType.Normal;

            public Place()
            {
            }

            public Place(Map map)
            {
                // Each place built with this constructor gets a new Guid; the parameterless one
                // leaves guId unset.
                guId = Guid.NewGuid();
            }

            public void setType(PlaceType type)
            {
                this.type = type;
            }
        }

        public string category = "";
        public CameraControlMode cameraModeForConvert = CameraControlMode.Normal;
        public ThirdPersonCameraSettings tpCamera;
        public BattleSetting mapBattleSetting = new BattleSetting();
        public Guid RenderSettings;
        public RenderParams renderParams = new RenderParams();
        // 高さ 1 段あたりの細かさ (旧データは 1 か 2、今は 4)
        public int mapHeightScaleFactor = 4;

        [XmlIgnore]
        public Guid EnvEffectGuid
        {
            get
            {
                return envEffectGuid;
            }
            set
            {
                envEffectGuid = value;
            }
        }

        public void setTerrainHeight(int x, int z, int height)
        {
            // Cells outside the map are ignored silently, with no error.
            if (x < 0 || z < 0 || x >= Width || z >= Height)
                return;
            int i = z * Width + x;
            // The list grows with 1s up to the target index, matching getTerrainHeight's fallback
            // of 1. With Width 10, x 3 and z 2 the index is 23, so a list of 20 grows to 24 before
            // index 23 is set.
            while (terrainHeight.Count <= i)
                terrainHeight.Add(1);
            terrainHeight[i] = height;
        }

        public int getUniquePlaceID()
        {
            // The next id is one past the largest, not the first gap: ids 1, 2 and 5 give 6, and
            // an empty list gives 1.
            return places.Count == 0 ? 1 : places.Max(x => x.id) + 1;
        }

        public bool isReadOnly()
        {
            return guId == DEFAULT_3D_BATTLEBG;
        }

        public Guid getBattleBg(Catalog catalog, BattleSetting setting)
        {
            // A null setting is treated like a setting with no background, which falls back to the
            // default.
            return doConvertBattleBg(catalog, setting == null ? Guid.Empty : setting.battleBg);
        }

        public static Guid doConvertBattleBg(Catalog catalog, Guid battleBg)
        {
            // Falls back to DEFAULT_3D_BATTLEBG when no Guid is given or the catalog lookup yields
            // null; otherwise the given Guid comes back unchanged.
            if (battleBg == Guid.Empty || catalog.getItemFromGuid(battleBg) == null)
                return DEFAULT_3D_BATTLEBG;
            return battleBg;
        }
    }
}
