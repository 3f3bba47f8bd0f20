using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // マップ1枚分の実体: 地形の高さと部品から歩ける場所のビットを作り、部品・空・環境効果を置く
    public class MapData
    {
        internal Map mapRom;
        internal uint displayID;
        internal object progressListener;
        internal SharpKmyPhysics.PhysicsBase physics = new SharpKmyPhysics.PhysicsBase();
        internal MapCollisionsDepotWithBit collisionMap;
        internal List<MapObjectInstance> mapObjects = new List<MapObjectInstance>();
        internal SharpKmyPhysics.PhysicsObject mapObjectPhysics = new SharpKmyPhysics.PhysicsObject();
        internal SkyDrawer skyDrawer;
        internal EnvironmentEffect envEffect;
        internal Terrain terrain;

        internal MapData(Map rom)
        {
            mapRom = rom;
            collisionMap = buildCollisionMap(rom, Catalog.sInstance);
            foreach (var mor in rom.mapObjects)
            {
                addMapObject(mor);
            }
            terrain = new Terrain(this);
            terrain.setRom(rom, displayID, false);
            terrain.setPhysics(physics);
            terrain.init();
            terrain.update();
            skyDrawer = new SkyDrawer(this);
            envEffect = new EnvironmentEffect(this);
        }

        // 地形はその高さより下の段を、部品はその上に高さ分の段をふさぐ。歩けないチップの上は歩けない地形にする
        internal static MapCollisionsDepotWithBit buildCollisionMap(Map rom, Catalog catalog)
        {
            var bits = new MapCollisionsDepotWithBit(rom.Width, rom.Height, rom.maxHeight);
            var blocked = new MapCollisionBit.MovableStatus(MapCollisionBit.BitContent.MovableStatus.CantMoveOverTheMapObjectCheckedStandble);
            var chips = rom.getChipList();
            for (int x = 0; x < rom.Width; x++)
            {
                for (int z = 0; z < rom.Height; z++)
                {
                    int h = System.Math.Min(rom.getTerrainHeight(x, z), rom.maxHeight);
                    for (int y = 0; y < h; y++)
                        bits.ChangeMovableStatus(x, z, y, blocked);
                    System.Guid chipGuid;
                    var chip = chips.TryGetValue(rom.getTerrainAttrib(x, z), out chipGuid) ? catalog?.getItemFromGuid(chipGuid) as MapChip : null;
                    if (chip != null && !chip.walkable)
                        bits.ChangeWalkableTerrain(x, z, h, new MapCollisionBit.WalkableTerrain(false));
                }
            }
            foreach (var mor in rom.mapObjects)
            {
                int h = rom.getTerrainHeight(mor.x, mor.z);
                for (int y = h; y < h + mor.height && y < rom.maxHeight; y++)
                    bits.ChangeMovableStatus(mor.x, mor.z, y, blocked);
            }
            return bits;
        }

        void addMapObject(Map.MapObjectRef mor)
        {
            var inst = new MapObjectInstance();
            inst.info = mor;
            inst.mo = Catalog.sInstance.getItemFromGuid(mor.guId) as GfxResourceBase;
            inst.pos = new SharpKmyMath.Vector3(mor.x + 0.5f, mapRom.getTerrainHeight(mor.x, mor.z), mor.z + 0.5f);
            inst.rotate = new SharpKmyMath.Vector3(0, mor.rotate, 0);
            inst.scale = SharpKmyMath.Vector3.one;
            if (inst.mo != null)
            {
                MapObjectCollisionBuilder.createDatailed(physics, inst.mo, inst.scale, mapObjectPhysics, inst,
                    SharpKmyMath.Matrix4.translate(inst.pos.x, inst.pos.y, inst.pos.z) * SharpKmyMath.Matrix4.rotateY(mor.rotate * (float)System.Math.PI / 180));
            }
            mapObjects.Add(inst);
        }

        internal void callUpdateGeometry(MapClusterBuilder cluster)
        {
            cluster.geomInvalidate();
            cluster.updateGeometry();
        }

        internal void reportMaxProgress(int max)
        {
        }

        internal void reportProgress(string what)
        {
        }

        internal void Update()
        {
            terrain.update(GameMain.getElapsedTime());
        }

        internal void Draw(SharpKmyGfx.Render scn, SharpKmyMath.Vector3 heroPos)
        {
            skyDrawer.setPlayerOffset(heroPos);
            skyDrawer.Draw(scn);
            envEffect.Draw(scn, heroPos);
        }
    }
}
