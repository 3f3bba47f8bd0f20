/*
 * Builds collision geometry for a tile terrain. TerrainVertex buffers collect quads as xyz float
 * triples and triangle indices: one top face per tile with per-corner height offsets, and side
 * walls that run down to a neighbour's height. The builder decides where walls are needed by
 * comparing tile heights and liquid flags from the Map and the catalog's map chips. WalkableMap is
 * a bool grid with a one-cell border around a square area.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine {
    public class TerrainCollisionBuilder {
        public class WalkableMap {
            private int originX;
            private int originZ;
            private bool[,] walkableMap;

            /// <summary>
            /// The origin is shifted by one and the grid grows by two, so coordinates from
            /// originX-1 to originX+size are valid. Example: size 4, origin 10 maps x 9..14 to
            /// indices 0..5.
            /// </summary>
            public WalkableMap(int size, int originX, int originZ) {
                this.originX = originX - 1;
                this.originZ = originZ - 1;
                this.walkableMap = new bool[size + 2, size + 2];
            }

            public void set(int x, int z, bool value)
            {
                walkableMap[x - originX, z - originZ] = value;
            }

            public bool get(int x, int z)
            {
                return walkableMap[x - originX, z - originZ];
            }
        }

        /// <summary>
        /// 地形の頂点セットクラス
        /// </summary>
        public class TerrainVertex {
            /// <summary>
            /// 頂点配列。頂点は(x,y,z)の3要素
            /// </summary>
            public float[] vtx;
            /// <summary>
            /// 面を作る頂点配列
            /// </summary>
            public ushort[] idx;
            /// <summary>
            /// 頂点配列の数
            /// </summary>
            public uint numVert;
            /// <summary>
            /// 面インデックス配列の数
            /// </summary>
            public uint numIndx;

            public TerrainCollisionBuilder builder;

            /// <summary>
            /// Room for facenum quads: 4 vertices of 3 floats (12 floats) and 6 indices each.
            /// Adding more faces throws IndexOutOfRangeException.
            /// </summary>
            public TerrainVertex(int facenum, TerrainCollisionBuilder b) {
                this.vtx = new float[12 * facenum];
                this.idx = new ushort[6 * facenum];

                numVert = 0;
                numIndx = 0;

                this.builder = b;
            }

            //0--1
            //|  |
            //3--2
            public void addVert(float x, float y, float z) {
                // numVert counts vertices, not floats, so each vertex starts at numVert*3.
                vtx[numVert * 3]     = x;
                vtx[numVert * 3 + 1] = y;
                vtx[numVert * 3 + 2] = z;

                numVert++;
            }

            public void addIdx(uint i) {
                // Indices are stored as ushort, so a buffer must stay below 65536 vertices.
                idx[numIndx++] = (ushort)i;
            }


            /// <summary>
            /// Must be called before the quad's four addVert calls, because it uses the current
            /// numVert as the base. It emits triangles 0-1-2 and 2-3-0.
            /// </summary>
            public void addQuadIndex() {
                uint i = numVert;
                addIdx(i);     // 0
                addIdx(i + 1); // 1
                addIdx(i + 2); // 2
                addIdx(i + 2); // 2
                addIdx(i + 3); // 3
                addIdx(i);     // 0
            }

            /// <summary>
            /// Splits the quad along the other diagonal: triangles 1-2-3 and 3-0-1.
            /// </summary>
            public void addQuadIndex2() {
                uint i = numVert;
                addIdx(i + 1);
                addIdx(i + 2);
                addIdx(i + 3);
                addIdx(i + 3);
                addIdx(i);
                addIdx(i + 1);
            }

            /// <summary>
            /// The four offsets are divided by scale and added to y at corners (x,z), (x,z+1),
            /// (x+1,z+1) and (x+1,z), in that vertex order. quadflg chooses which diagonal splits
            /// the quad.
            /// </summary>
            public void createTopFace(int x, float y, int z,
                float nxnz, float nxpz, float pxpz, float pxnz,
                bool quadflg, float scale)
            {
                if(quadflg)
                    addQuadIndex();
                else
                    addQuadIndex2();

                addVert(x, y + nxnz / scale, z);
                addVert(x, y + nxpz / scale, z + 1);
                addVert(x + 1, y + pxpz / scale, z + 1);
                addVert(x + 1, y + pxnz / scale, z);
            }

            /// <summary>
            /// The wall's edge at y is used as passed, while the neighbour's height is divided by
            /// scale. A liquid neighbour is lowered by 0.1 before scaling, so the wall reaches just
            /// under the surface. The other three sides follow the same pattern toward their
            /// neighbour.
            /// </summary>
            public void createSideFaceNegativeZ(int x, float y, int z, Map map, float scale)
            {
                addQuadIndex();
                float yy = map.getTerrainHeight(x, z - 1, MAX_Y);
                if (builder.isLiquid(x, z - 1))
                    yy -= 0.1f;
                yy = yy / scale;

                addVert(x + 1, y, z);
                addVert(x + 1, yy, z);
                addVert(x, yy, z);
                addVert(x, y, z);
            }

            public void createSideFacePositiveZ(int x, float y, int z, Map map, float scale)
            {
                addQuadIndex();
                float yy = map.getTerrainHeight(x, z + 1, MAX_Y);
                if (builder.isLiquid(x, z + 1))
                    yy -= 0.1f;
                yy = yy / scale;

                addVert(x, y, z + 1);
                addVert(x, yy, z + 1);
                addVert(x + 1, yy, z + 1);
                addVert(x + 1, y, z + 1);
            }
            
            public void createSideFaceNegativeX(int x, float y, int z, Map map, float scale)
            {
                addQuadIndex();
                float yy = map.getTerrainHeight(x - 1, z, MAX_Y);
                if (builder.isLiquid(x - 1, z))
                    yy -= 0.1f;
                yy = yy / scale;

                addVert(x, y, z);
                addVert(x, yy, z);
                addVert(x, yy, z + 1);
                addVert(x, y, z + 1);
            }

            public void createSideFacePositiveX(int x, float y, int z, Map map, float scale)
            {
                addQuadIndex();
                float yy = map.getTerrainHeight(x + 1, z, MAX_Y);
                if (builder.isLiquid(x + 1, z))
                    yy -= 0.1f;
                yy = yy / scale;

                addVert(x + 1, y, z + 1);
                addVert(x + 1, yy, z + 1);
                addVert(x + 1, yy, z);
                addVert(x + 1, y, z);
            }
        }

        public List<TerrainVertex> verts = new List<TerrainVertex>();

        /// <summary>
        /// Passed as the third argument of getTerrainHeight when walls are built.
        /// </summary>
        private const int MAX_Y = 100;

        MapData mapData;
        Map map;
        WalkableMap walkableMap;

        public TerrainCollisionBuilder() { }

        /// <summary>
        /// その方向に側面をもつか返す
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <param name="offx"></param>
        /// <param name="offz"></param>
        /// <returns></returns>
        private bool needWall(int x, int z, int offx, int offz) {
            // Neighbours outside the map never get a wall. Otherwise a wall is needed when the
            // neighbour is lower, or when both are at the same height and only this tile is
            // liquid. Example: h1 3, h2 2 gives true; a higher neighbour gives false.
            if (x + offx < 0 || x + offx >= map.Width) {
                return false;
            }
            if (z + offz < 0 || z + offz >= map.Height) {
                return false;
            }

            int h1 = map.getTerrainHeight(x, z);
            int h2 = map.getTerrainHeight(x + offx, z + offz);

            bool l1 = isLiquid(x, z);
            bool l2 = isLiquid(x + offx, z + offz);

            if (h2 < h1) {
                return true;            // 段差で低い方にかべや
            }
            else if (h1 == h2 && (l1 && !l2) ) {
                return true;            // 高さが等しいが片方が液体
            }
            return false;
        }

        /// <summary>
        /// Turns a chip index into a MapChip through the map's chip list and the global catalog; an
        /// index missing from the list gives null.
        /// </summary>
        public MapChip getAttr(int index) {
            if (!map.getChipList().ContainsKey(index)) {
                return null;
            }
            Guid guid = map.getChipList()[index];
            MapChip attr = Catalog.sInstance.getItemFromGuid<MapChip>(guid);
            return attr;
        }

        public bool  isLiquid(int x, int z) {
            // Liquid is decided from the upward-facing attribute only; an unknown chip counts as
            // solid.
            int attrib = map.getTerrainAttrib(x, z, Map.AttribDir.eAttribUp);
            MapChip chip = getAttr(attrib);
            if (chip == null) {
                return false;
            }
            return chip.liquid;
        }
    }
}
