/*
 * Builds flat top-face vertices for one square block of terrain cells, and sizes blank chip
 * textures and map bitmaps. MapClusterBuilder keeps one vertex list per cell of its block.
 * updateGeometry rebuilds the whole block only when dirty, which is true at first and again after
 * geomInvalidate. mergeFBX and exportFBX copy whatever lists exist at that moment. ChipSetInfo
 * creates textures one unit wide and one unit tall per chip and stair, and bitmaps with one pixel
 * per map cell.
 */
using System;
using System.Collections.Generic;
using Mellero.Common.Rom;
using SharpKmyGfx;
using SharpKmyMath;

namespace Mellero.Engine
{
    // 地形の一区画 (clusterSize 四方): マスごとの上面の頂点を作る (描画は SharpKmyGfx に任せる)
    public class MapClusterBuilder : IDisposable
    {
        public Geometry geomCluster = new Geometry();
        public GeometryInstance geometryInstance;
        public List<VertexPositionNormalMapTexture2Color>[,] op_vlist;

        int clusterX;
        int clusterZ;
        uint size;
        Map map;
        bool dirty = true;

        public MapClusterBuilder(int x, int z, MapData owner, Map map, bool topViewOnly, uint size, SharpKmyPhysics.PhysicsBase physics)
        {
            clusterX = x;
            clusterZ = z;
            this.size = size;
            this.map = map;
            // Indexed [xo, zo], each from 0 to size-1 and local to this block.
            op_vlist = new List<VertexPositionNormalMapTexture2Color>[size, size];
            for (int i = 0; i < size; i++)
                for (int j = 0; j < size; j++)
                    op_vlist[i, j] = new List<VertexPositionNormalMapTexture2Color>();
        }

        // 区画内の1マスの上面 (4頂点)
        public void buildCore(int xo, int zo)
        {
            // Converts local to world cells. With size 16, block (2, 1) and local (3, 4) give cell
            // (35, 20).
            int x = clusterX * (int)size + xo;
            int z = clusterZ * (int)size + zo;
            var list = op_vlist[xo, zo];
            // Cleared first, so a cell outside the map data ends up with no vertices rather than
            // stale ones.
            list.Clear();
            if (!map.InnerOfData(x, z))
                return;
            // One height for the whole cell, so the face is flat and no side faces are made
            // between cells.
            float y = map.getTerrainHeight(x, z);
            // Corners go (0,0), (0,1), (1,1), (1,0) around the cell. tc spans 0..1 across the
            // cell, while tc2 spans the world at 1/512 per cell, so x 256 gives tc2.x 0.5.
            foreach (var c in new[] { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 1, 1 }, new[] { 1, 0 } })
            {
                list.Add(new VertexPositionNormalMapTexture2Color
                {
                    pos = new Vector3(x + c[0], y, z + c[1]),
                    normal = new Vector3(0, 1, 0),
                    tc = new Vector2(c[0], c[1]),
                    tc2 = new Vector2((x + c[0]) / 512f, (z + c[1]) / 512f),
                    color = 0xffffffff,
                });
            }
        }

        public void geomInvalidate()
        {
            dirty = true;
        }

        public void updateGeometry()
        {
            if (!dirty)
                return;
            // Rebuilds every cell of the block at once; nothing tracks single cells.
            for (int i = 0; i < size; i++)
                for (int j = 0; j < size; j++)
                    buildCore(i, j);
            dirty = false;
        }

        public void afterUpdate()
        {
        }

        public void exportFBX(string outName, string textureName)
        {
            var list = new List<FBXExporter.VertexPositionNormalTexture2Color>();
            mergeFBX(list);
            FBXExporter.FBXConv.Export(list, outName, textureName);
        }

        public void mergeFBX(List<FBXExporter.VertexPositionNormalTexture2Color> list)
        {
            // Walks every cell's list; cells outside the map have empty lists and add nothing.
            foreach (var cell in op_vlist)
            {
                foreach (var v in cell)
                    list.Add(new FBXExporter.VertexPositionNormalTexture2Color { pos = v.pos, normal = v.normal, tc = v.tc, tc2 = v.tc2, color = v.color });
            }
        }

        public void Dispose()
        {
        }
    }

    // マップが使うチップのテクスチャを並べる (画像は無いので大きさだけ)
    public class ChipSetInfo
    {
        /// <summary>
        /// Texture width and per-slot height in pixels. It stays 64 until setUnit changes it.
        /// </summary>
        int unit = 64;

        public void setUnit(int unit)
        {
            this.unit = unit;
        }

        public bool build(Map map, out SharpKmyGfx.Texture col, out SharpKmyGfx.Texture nrm, out SharpKmyGfx.Texture msk, bool animate = true)
        {
            // At least one slot, so the textures are never zero tall. Three chips and two stairs
            // at unit 64 give 64×320.
            int count = Math.Max(1, map.getChipList().Count + map.getStairList().Count);
            col = new SharpKmyGfx.Texture();
            nrm = new SharpKmyGfx.Texture();
            msk = new SharpKmyGfx.Texture();
            col.create(unit, unit * count, false, 0);
            nrm.create(unit, unit * count, false, 0);
            msk.create(unit, unit * count, false, 0);
            return true;
        }

        public void animateOne(int height, SharpKmyGfx.Texture col, SharpKmyGfx.Texture nrm, SharpKmyGfx.Texture msk)
        {
        }

        public void Reset()
        {
        }

        // 地図の縮小図の色 (チップの絵がないので灰色)
        public Microsoft.Xna.Framework.Color getTerrainReplesentativeColor(Guid chip)
        {
            return Microsoft.Xna.Framework.Color.Gray;
        }

        public System.Drawing.Bitmap exportMapTexture(Map map)
        {
            return getMapTexture(map);
        }

        public System.Drawing.Bitmap getMapTexture(Map map)
        {
            // One pixel per cell, and at least 1×1.
            return new System.Drawing.Bitmap(Math.Max(1, map.Width), Math.Max(1, map.Height));
        }
    }
}
