using System;
using UnityEngine;
using Xunit;

namespace VALSANEX.Tests
{
    // The tiled world map from the map data the project ships (data/Resources/WildCity/chunk.json: one building, on tile 4,4).
    [Collection("Engine")]
    public class MapDataTests : IDisposable
    {
        // The world tests' set-up (engine, persistent folder, ResourceMgr) and clean-up.
        private readonly WorldLuaTests _world = new WorldLuaTests();

        public void Dispose()
        {
            _world.Dispose();
        }

        // The building's tile is occupied and its neighbour free, a grid view over both marks them so,
        // and the building shows where the map puts it once the camera looks there.
        [Fact]
        public void ShippedChunkOccupiesTheBuildingTileAndShowsTheBuildingInView()
        {
            WorldLuaTests.MainCamera(new Vector3(9, 20, -6), new Vector3(9, 0, 9));
            ScriptMgr mgr = WorldLuaTests.Boot(@"
function entry.setup()
    cs.SetTileManager(true)
    cs.LoadTileScene('WildCity/chunk', 'WildCity/chunk', 'WildCity/chunk', 'WildCity/chunk')
    cs.AddGridView(1, 0, 2, 1, 2)
    cs.SetGridViewPos(1, 8, 0, 8)
    local on, x, z = cs.IsPositionOccupied(9, 9, 0)
    return table.concat({ tostring(on), x .. ',' .. z, tostring((cs.IsPositionOccupied(11, 9, 0))) }, ' ')
end
function entry.Update() cs.UpdateTileScene() end
function entry.finish() cs.SetTileManager(false) end");

            Assert.Equal("true 8.0,8.0 false", mgr.CallLua("setup"));
            Transform grids = GameObject.Find("TileSelGrids").transform;
            Assert.Equal("Battlefield/Buzhen/shade_tex", grids.GetChild(0).GetComponent<Renderer>().sharedMaterial.mainTexture.name);
            Assert.Equal("Battlefield/Buzhen/shade_01_tex", grids.GetChild(1).GetComponent<Renderer>().sharedMaterial.mainTexture.name);
            Assert.Null(GameObject.Find("house(Clone)"));

            mgr.Update(1, 0f, 0f, 0.02f);
            Assert.Equal(new Vector3(9, 0, 9), GameObject.Find("house(Clone)").transform.position);
            mgr.CallLua("finish");
        }
    }
}
