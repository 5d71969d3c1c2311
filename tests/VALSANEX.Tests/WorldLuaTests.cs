using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using CrossServerBattle;
using LuaInterface;
using TiledMap;
using UnityEngine;
using VALSANEX.Core;
using Xunit;

namespace VALSANEX.Tests
{
    // From Lua: the real ScriptMgr with cs registered; the Lua text is the test's input.
    [Collection("Engine")]
    public class WorldLuaTests : IDisposable
    {
        public WorldLuaTests()
        {
            // The GUID gives each test instance a persistent directory of its own, so files
            // written by one test are not read by the next.
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(Path.GetTempPath(), "valsanex-worldlua-" + Guid.NewGuid().ToString("N")));
            Engine.Reset();
            // Unloads the bundle before ResourceMgr.Init, so a bootstrap written by an earlier
            // test cannot be found under the same name.
            ResourceMgr.UnloadTextBundle("lua.uab");
            ResourceMgr.Init(new PathProvider());
        }

        public void Dispose()
        {
            // The script manager is released before the engine reset, while the objects it
            // references still exist.
            ScriptMgr.Release();
            ResourceMgr.UnloadTextBundle("lua.uab");
            Engine.Reset();
        }

        // Boots a bootstrap named "bootstrap_world" with the given body (an entry table "entry").
        internal static ScriptMgr Boot(string body)
        {
            // The body is placed between the creation of "entry" and its return, so the body can
            // add functions to entry and the manager can call them by name.
            LuaUab.Write("bootstrap_world", "local entry = new_entry('world')\n" + body + "\nreturn entry");
            ScriptMgr mgr = ScriptMgr.Instance();
            mgr.Init("bootstrap_world");
            return mgr;
        }

        internal static void MainCamera(Vector3 pos, Vector3 lookAt)
        {
            GameObject go = new GameObject("Main Camera");
            // The "MainCamera" tag is what lets Camera.main, and so the view checks on tiles and
            // props, find this camera.
            go.tag = "MainCamera";
            go.AddComponent<Camera>();
            go.transform.position = pos;
            go.transform.rotation = Quaternion.LookRotation(lookAt - pos);
        }

        // Map blocks and buildings occupy tiles; buildings in view load, report to Lua and take clicks.
        [Fact]
        public void TiledMapOccupancyLoadsBuildingsInViewAndForwardsClicks()
        {
            TiledData map = Resources.Load<TiledData>("WildCity/chunk");
            map.m_kTiledItems = new TiledItem[0];
            map.m_kTileProps = new TileProp[0];
            // Replaces the loaded chunk with an empty grid of TILE_X_COUNT * TILE_Z_COUNT nodes,
            // so only this test's blocks and props occupy anything.
            map.m_kTiledNodes = new TiledNode[TiledData.TILE_X_COUNT * TiledData.TILE_Z_COUNT];
            for (int i = 0; i < map.m_kTiledNodes.Length; i++)
            {
                map.m_kTiledNodes[i] = new TiledNode { m_nTiledItemIndex = new List<int>() };
            }
            // This is the node that the first IsAreaOccupied(3, 4, 0) query in entry.query reports
            // as occupied.
            map.m_kTiledNodes[3 * TiledData.TILE_X_COUNT + 4].m_UnReplacable = true;
            Resources.Register("WildCity/city_lv1", typeof(UIWildCityKingdomController));
            // The camera looks down over the area around (41, 0, 41), where prop 1001 stands, so
            // that prop counts as in view.
            MainCamera(new Vector3(41, 30, 20), new Vector3(41, 0, 41));

            ScriptMgr mgr = Boot(@"
local loaded, clicked = {}, ''
function entry.CallSystem(system, fn, unitType, id) loaded[#loaded + 1] = system .. '.' .. fn .. ':' .. unitType .. ':' .. tostring(id) end
function entry.setup()
    cs.SetTileManager(true)
    cs.SetTiledCallback('world_map', 'on_prop_loaded')
    cs.SetUserPropClickFunc(function(go, name) clicked = name end)
    cs.AddUserPropResMap(11, 'WildCity/city_lv1')
    cs.LoadTileScene('WildCity/chunk', 'WildCity/chunk', 'WildCity/chunk', 'WildCity/chunk')
    cs.AddUserProps(1001, 5, 20, 20, 'fort', 11, 1, true, 2, 0, true, 1, false, 0)
end
function entry.query()
    local occupied, x, z = cs.IsPositionOccupiedByUserProp(0, 42.5, 41, 0)
    return table.concat({ tostring(cs.IsAreaOccupied(3, 4, 0)), tostring(cs.IsAreaOccupied(21, 21, 0)),
        tostring(cs.IsAreaOccupied(25, 25, 0)), tostring(occupied), x .. ',' .. z }, ' ')
end
function entry.Update() cs.UpdateTileScene() end
function entry.building() return cs.GetUserPropGameObject(1001) end
function entry.report() return table.concat(loaded, ' ') .. ' clicked=' .. clicked end
function entry.finish() cs.SetTileManager(false) end");

            mgr.CallLua("setup");
            // The first value comes from the unreplaceable node. The next two show that prop 1001
            // covers (21, 21) but not (25, 25). The position query returns true and the point
            // 42.0,40.0.
            Assert.Equal("true true false true 42.0,40.0", mgr.CallLua("query"));
            // No building exists yet: props are created only when entry.Update runs
            // UpdateTileScene.
            Assert.Null(mgr.CallLua("building"));

            // Runs one Lua Update, which calls cs.UpdateTileScene and loads the prop that is in
            // view.
            mgr.Update(1, 0f, 0f, 0.02f);
            GameObject building = (GameObject)mgr.CallLua("building");
            // The name combines the prop's second argument (5) and its id (1001). It is also the
            // name passed to the click function and the values passed to CallSystem.
            Assert.Equal("5_ID_1001", building.name);
            Assert.Equal(2, building.GetComponent<UIWildCityKingdomController>().KingdomIndex);
            Assert.Equal(new Vector3(42, 0, 42), building.transform.position);
            building.SendMessage("OnClick");
            // Shows that loading called entry.CallSystem with the names set by SetTiledCallback
            // and the prop's 5 and 1001, and that the click reached the Lua click function.
            Assert.Equal("world_map.on_prop_loaded:5:1001 clicked=5_ID_1001", mgr.CallLua("report"));

            // The current instance is kept so the test can check that turning the tile manager off
            // replaces it.
            TiledManager manager = TiledManager.Instance();
            mgr.CallLua("finish");
            // A step is needed before these checks; the teardown of Dynamic_Root is only asserted
            // after it.
            Engine.Step(0.02f);
            Assert.Null(GameObject.Find("Dynamic_Root"));
            Assert.NotSame(manager, TiledManager.Instance());
        }

        [Fact]
        public void APropWithAnUnregisteredResourceDoesNotStopTheOnesAfterItLoading()
        {
            // Only resource type 11 is mapped. Prop 1002 uses type 99, which has no resource, and
            // is added before prop 1001.
            Resources.Register("WildCity/city_lv1", typeof(UIWildCityKingdomController));
            MainCamera(new Vector3(41, 30, 20), new Vector3(41, 0, 41));
            ScriptMgr mgr = Boot(@"
function entry.setup()
    cs.SetTileManager(true)
    cs.AddUserPropResMap(11, 'WildCity/city_lv1')
    cs.LoadTileScene('WildCity/chunk', 'WildCity/chunk', 'WildCity/chunk', 'WildCity/chunk')
    cs.AddUserProps(1002, 5, 19, 20, 'bad', 99, 1, true, 2, 0, false, 1, false, 0)
    cs.AddUserProps(1001, 5, 21, 20, 'fort', 11, 1, true, 2, 0, false, 1, false, 0)
end
function entry.Update() cs.UpdateTileScene() end
function entry.building() return cs.GetUserPropGameObject(1001) end");

            mgr.CallLua("setup");
            mgr.Update(1, 0f, 0f, 0.02f);
            // Prop 1001 still loads in the same update after prop 1002 failed to find its
            // resource.
            Assert.NotNull(mgr.CallLua("building"));
        }

        // Roads between the scene's cities; a troop made, set off and followed from Lua.
        [Fact]
        public void CrossServerPathsAndTroopsFromLua()
        {
            // The cities form the chain 1–2–3. The road 1→2 is 10 units along x and 2→3 is 10
            // units along z.
            int[][] links = { new[] { 2 }, new[] { 1, 3 }, new[] { 2 } };
            Vector3[] at = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10) };
            for (int i = 0; i < 3; i++)
            {
                City city = new GameObject("city" + (i + 1)).AddComponent<City>();
                city.cityId = i + 1;
                city.linkedCities = links[i];
                city.transform.position = at[i];
            }
            Resources.Register("CrossServer/troop", () => new GameObject("troop"));

            ScriptMgr mgr = Boot(@"
function entry.setup()
    cs.BuildNavMesh()
    cs.CreateCharacterPool('CrossServer/troop', 'npc_', 16, 2)
    local go = cs.CreateCharacter(7)
    cs.SetCharacterAttributes(7, 1, 0, { 3, 4 }, 0, 1, 2, 'hero', 1, 0, 0, 5, 0, 1, nil)
    cs.ResetCharacterSpeed(7, 1, 3)
    return go
end
function entry.pos(progress) return cs.GetCharacterPosByMoveProgress(progress, { 1, 2, 3 }) end
function entry.exit() cs.ClearCharacter(7) cs.CrossServerBattleExit() end");

            GameObject troop = (GameObject)mgr.CallLua("setup");
            Assert.Equal("npc_7", troop.name);
            // The route 1,2,3 is 20 units long, so progress 0.75 is 15 units: the whole first road
            // and 5 units up the second, which gives (10, 0, 5).
            Assert.Equal(new Vector3(10, 0, 5), (Vector3)mgr.CallLua("pos", 0.75));
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(0.1f);
            }
            // The troop is 5 units along the first road after ten steps of 0.1 s (one second).
            Assert.True(Vector3.Distance(new Vector3(5, 0, 0), troop.transform.position) < 0.01f);
            // The Lua table {3, 4} arrives on the character as its effectIds list.
            Assert.Equal(new List<int> { 3, 4 }, VALSANEX.Singleton<CharacterManager>.Instance().GetCharacter(7).effectIds);

            mgr.CallLua("exit");
            Assert.Null(VALSANEX.Singleton<CharacterManager>.Instance().GetCharacter(7));
            // After the exit, the same position query returns nil to the test.
            Assert.Null(mgr.CallLua("pos", 0.5));
        }

        // Scene objects made and placed from Lua; the city camera switched to its close view and back.
        [Fact]
        public void SceneObjectsAndTheFiefCameraFromLua()
        {
            // Adds the Game component that the fief camera code runs with.
            new GameObject("Game").AddComponent<global::Game>();
            MainCamera(new Vector3(0, 50, 0), new Vector3(50, 0, 0));
            GameObject camera = Camera.main.gameObject;
            camera.AddComponent<Vignetting>();
            camera.AddComponent<FiefCameraControl>();

            ScriptMgr mgr = Boot(@"
function entry.build()
    local root = cs.CreateGameObject('root')
    local child = cs.CreateGameObject('child')
    cs.SetParent(child, root)
    cs.SetPosition(root, 1, 2, 3)
    cs.AddComponent(child, 'UICheckbox')
    local x, y, z = cs.GetPosition(child)
    return x .. ',' .. y .. ',' .. z
end
function entry.mode() return cs.GetFiefCameraMode() end
function entry.close() return cs.ActiveFiefCloseMode(10, 20, 30, true, 0) end
function entry.distant() return cs.ActiveFiefDistantMode() end");

            // This one step, taken before any Lua call, gives the components just added a frame.
            Engine.Step(0.02f);
            // The child was never moved itself. Its world position follows the root's (1, 2, 3)
            // through the parent set just before. Lua writes these floats with a ".0" suffix.
            Assert.Equal("1.0,2.0,3.0", mgr.CallLua("build"));
            Assert.NotNull(GameObject.Find("child").GetComponent<UICheckbox>());
            Assert.Equal(GameObject.Find("root").transform, GameObject.Find("child").transform.parent);

            Assert.Equal((long)EFiefCamMode.FCM_DISTANTVIEW, Convert.ToInt64(mgr.CallLua("mode")));
            // The close-mode call returns how long the move lasts. The camera reports FCM_MOVING
            // until that time has passed.
            double time = Convert.ToDouble(mgr.CallLua("close"));
            Assert.True(time > 0.4);
            Assert.Equal((long)EFiefCamMode.FCM_MOVING, Convert.ToInt64(mgr.CallLua("mode")));
            // Steps 0.2 s past the returned duration, so the move has finished before the mode is
            // read again.
            for (float t = 0f; t <= time + 0.2f; t += 0.05f)
            {
                Engine.Step(0.05f);
            }
            Assert.Equal((long)EFiefCamMode.FCM_CLOSEVIEW, Convert.ToInt64(mgr.CallLua("mode")));
            // The close view sets the vignetting intensity to 6.
            Assert.Equal(6f, camera.GetComponent<Vignetting>().intensity);
            Assert.True(Convert.ToDouble(mgr.CallLua("distant")) > 0.0);
            // The distant move is waited out over the same span as the close move.
            for (float t = 0f; t <= time + 0.2f; t += 0.05f)
            {
                Engine.Step(0.05f);
            }
            Assert.Equal((long)EFiefCamMode.FCM_DISTANTVIEW, Convert.ToInt64(mgr.CallLua("mode")));
        }
    }
}
