/*
 * Decides whether a character may step from one cell to a neighbour, using the map's terrain
 * heights, its collision bits and where other characters stand. canMove holds the rules.
 * checkMoveVector applies them to a free movement vector and zeroes it when a point one radius
 * ahead would enter a cell that canMove refuses.
 */
using System;

namespace Mellero.Engine
{
    // 歩けるかどうかの判定 (歩けるビットとキャラクターの居場所から)
    public class MapEngine
    {
        internal MapScene owner;
        internal MapData mapData;

        internal MapEngine(MapScene owner, MapData mapData)
        {
            this.owner = owner;
            this.mapData = mapData;
        }

        // 立っている段 (その場所をふさぐ一番上の段の上)
        internal int getStandHeight(int x, int z)
        {
            return mapData.collisionMap.GetMapObjectHeight(x, z) + 1;
        }

        // 隣のマスへ移れるか: 今の段がふさがっておらず、一段より深く落ちず、歩ける地形で、他のキャラクターがいない
        internal bool canMove(int fromX, int fromZ, int toX, int toZ, MapCharacter self)
        {
            var map = mapData.mapRom;
            // Cells outside the map data are always refused.
            if (!map.InnerOfData(toX, toZ))
                return false;
            var bits = mapData.collisionMap;
            int h = map.getTerrainHeight(fromX, fromZ);
            int h2 = map.getTerrainHeight(toX, toZ);
            // A drop of one level passes, but more does not: from height 3, moving to 2 is allowed
            // and to 1 is refused. Upward steps are limited only by the collision bits.
            if (!bits.CanMove(toX, toZ, h) || h2 < h - 1 || !bits.IsWalkableTerrain(toX, toZ, h2))
                return false;
            if (owner != null)
            {
                foreach (var chr in owner.getCharacters())
                {
                    // Only characters that take part in player collision and block the cell stop
                    // the move. self is skipped, so a character never blocks itself.
                    if (chr != self && chr.collisionStatus.playerCollidable && chr.cellX == toX && chr.cellZ == toZ && chr.isBlocking())
                        return false;
                }
            }
            return true;
        }

        // 進もうとする先 (半径ぶん先) が移れないマスなら動かない
        internal static SharpKmyMath.Vector3 checkMoveVector(SharpKmyMath.Vector3 dir, MapCharacter chr, float radius)
        {
            var engine = chr.owner?.mapEngine;
            if (engine == null || dir.length() == 0)
                return dir;
            var n = SharpKmyMath.Vector3.normalize(dir);
            // Probes one radius past the moved position. At x 2.6, moving +0.1 with radius 0.25,
            // the probe is 2.95, still cell 2, so the move passes untested.
            int toX = (int)Math.Floor(chr.pos.X + dir.x + n.x * radius);
            int toZ = (int)Math.Floor(chr.pos.Z + dir.z + n.z * radius);
            if (toX == chr.cellX && toZ == chr.cellZ)
                return dir;
            if (engine.canMove(chr.cellX, chr.cellZ, toX, toZ, chr))
                return dir;
            // A refused move is dropped entirely, not slid along the blocking edge.
            return SharpKmyMath.Vector3.zero;
        }
    }
}
