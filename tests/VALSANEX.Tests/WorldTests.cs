/*
 * Tests the world systems by calling their C# APIs directly, with no Lua: the common config table
 * and cost calculators, the cross-server road network and the troops that march it, several scene
 * components, and a patrolling NPC. Each test builds its scene from new GameObjects and resources
 * registered in Resources. It then advances time with Engine.Step and asserts positions, active
 * flags and values. The constructor and Dispose reset the engine, and each instance gets its own
 * persistent directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CrossServerBattle;
using Games;
using UnityEngine;
using Xunit;

namespace VALSANEX.Tests
{
    // The world map, the cross-server map, config tables and scene components.
    [Collection("Engine")]
    public class WorldTests : IDisposable
    {
        public WorldTests()
        {
            // A unique temp directory per instance keeps persistent data from leaking between
            // tests.
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(Path.GetTempPath(), "valsanex-world-" + Guid.NewGuid().ToString("N")));
            Engine.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        // GlobalRes reads the common table ("type;value" records) once; cost calculators; typed prefs.
        [Fact]
        public void ConfigTablesCostCalculatorsAndTypedPrefs()
        {
            // GlobalRes.Get reads the common table. GlobalConfigManager then returns values by
            // type from it.
            GlobalRes res = GlobalRes.Get();
            Assert.Equal(100, GlobalConfigManager.Instance.GetCommonCsvConfigByType(COMMON_CSV_TYPE.ENM_COMMON_CSV_JIN_CARD_TIAN_YUN).mValue);
            Assert.Equal(15, GlobalConfigManager.Instance.GetCommonCsvConfigByType(COMMON_CSV_TYPE.ENM_COMMON_CSV_TEN_LOTT_TIAN_YUM).mValue);
            Assert.NotNull(res.CommonCsvConfig);
            // A second Get returns the same CommonCsvConfig object, so the table is not read
            // again.
            Assert.Same(res.CommonCsvConfig, GlobalRes.Get().CommonCsvConfig);

            GlobalCostCalculatorManager costs = GlobalCostCalculatorManager.Instance();
            costs.RegisterCostCalculator((int)STATE_COST_TYPE.SCT_ARENA_RESET, level => 10 * level);
            costs.RegisterCostCalculatorEx((int)STATE_COST_TYPE.SCT_FIEF_SEARCH, (level, go) => go == null ? -1 : level);
            // The registered lambda gives 10 * 3 = 30.
            Assert.Equal(30, costs.TryGetCost((int)STATE_COST_TYPE.SCT_ARENA_RESET, 3));
            // SCT_DUNGEON_RETRY has no calculator, so the cost is 0.
            Assert.Equal(0, costs.TryGetCost((int)STATE_COST_TYPE.SCT_DUNGEON_RETRY, 3));
            // Without a GameObject the extended calculator gets null and returns -1. With "probe"
            // it returns the level, 4.
            Assert.Equal(-1, costs.TryGetCostEx((int)STATE_COST_TYPE.SCT_FIEF_SEARCH, 4));
            Assert.Equal(4, costs.TryGetCostEx((int)STATE_COST_TYPE.SCT_FIEF_SEARCH, 4, new GameObject("probe")));

            ConfigSystem config = new ConfigSystem();
            config.SetInt(ConfigSystem.ConfigType.Account_GameServerID, 12);
            // The setter for the wrong type does not replace the stored int, so GetInt still
            // returns 12.
            config.SetString(ConfigSystem.ConfigType.Account_GameServerID, "wrong type");
            Assert.Equal(12, config.GetInt(ConfigSystem.ConfigType.Account_GameServerID));
        }

        // The roads between the scene's cities, and a troop marching them at its speed.
        [Fact]
        public void CrossServerTroopMarchesAlongTheRoadsBetweenCities()
        {
            AddCity(1, new Vector3(0, 0, 0), 2);
            AddCity(2, new Vector3(10, 0, 0), 1, 3);
            AddCity(3, new Vector3(10, 0, 10), 2);
            // City 4 has no links, so there is no path to it from city 1.
            AddCity(4, new Vector3(50, 0, 50));
            PathManager paths = VALSANEX.Singleton<PathManager>.Instance();
            paths.BuildNavMesh();
            Assert.Equal(new List<int> { 1, 2, 3 }, paths.GetPath(1, 3));
            Assert.Empty(paths.GetPath(1, 4));
            // The path 1→2→3 is 20 units long. 0.75 of it is 15 units: 10 along x, then 5 along z,
            // which gives (10, 0, 5).
            Assert.Equal(new Vector3(10, 0, 5), paths.GetPosByProgress(0.75f, new List<int> { 1, 2, 3 }));

            Resources.Register("CrossServer/troop", () => new GameObject("troop"));
            CharacterManager troops = VALSANEX.Singleton<CharacterManager>.Instance();
            troops.Initialize("CrossServer/troop", "npc_", 16, 2);
            GameObject go = troops.CreateCharacter(7);
            Assert.Equal("npc_7", go.name);
            troops.SetCharacterAttributes(7, 1, 0, new List<int> { 3 }, 0, 1, 2, Color.white, 1, Vector3.zero, 5f, 0, 1f, null);
            troops.ResetCharacterSpeed(7, 1, 3);
            // One second of steps brings the troop 5 units along the first road, which matches the
            // 5 passed in SetCharacterAttributes.
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(0.1f);
            }
            Assert.True(Vector3.Distance(new Vector3(5, 0, 0), go.transform.position) < 0.01f);
            // Three more seconds bring the total to four. That covers the full 20 units and ends
            // at city 3.
            for (int i = 0; i < 30; i++)
            {
                Engine.Step(0.1f);
            }
            Assert.True(Vector3.Distance(new Vector3(10, 0, 10), go.transform.position) < 0.01f);
            // The last road runs from (10,0,0) to (10,0,10), so the troop ends facing +z.
            Assert.True(Vector3.Distance(Vector3.forward, troops.GetCharacter(7).GetFinalForward()) < 0.01f);

            troops.ClearCharacter(7);
            troops.DeleteCharacter(7);
            Assert.Null(troops.GetCharacter(7));
            // The deleted troop's GameObject is left inactive, not destroyed.
            Assert.False(go.activeSelf);
            // Both singletons are cleared at the end, so their troops and roads do not carry into
            // other tests.
            troops.Clear();
            paths.Clear();
        }

        // A checkbox clicked, quality groups, a delayed prefab loader, render queues, power saving.
        [Fact]
        public void CheckboxQualityGroupsDelayedPrefabLoadAndRenderQueue()
        {
            GameObject box = new GameObject("box");
            GameObject mark = new GameObject("mark");
            mark.transform.parent = box.transform;
            box.AddComponent<UICheckbox>().m_kCheckMark = mark;

            // At Medium quality the Low group is shown and the High group is hidden.
            VALSANEX.Singleton<QualityManager>.Instance().CurrentQualityLevel = QualityLevel.Medium;
            GameObject low = new GameObject("low");
            GameObject high = new GameObject("high");
            QualityLevelSetter setter = new GameObject("quality").AddComponent<QualityLevelSetter>();
            setter.qualitySetters = new[]
            {
                new QualityItem { quality = QualityLevel.Low, gameobjects = new[] { low } },
                new QualityItem { quality = QualityLevel.High, gameobjects = new[] { high } }
            };

            Resources.Register("Scene/tree", () => new GameObject("tree"));
            CP_PrefabLoader loader = new GameObject("loader").AddComponent<CP_PrefabLoader>();
            // With delay loading on, the loader creates one prefab per step: one child after the
            // first step and two after the second.
            loader.m_delay_load = true;
            loader.m_resources = new[]
            {
                new PrefabResouce { PrefabPath = "Scene/tree", Position = new Vector3(1, 0, 0) },
                new PrefabResouce { PrefabPath = "Scene/tree", Position = new Vector3(2, 0, 0) }
            };

            GameObject drawn = new GameObject("drawn");
            drawn.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            SetRenderQueue queue = drawn.AddComponent<SetRenderQueue>();
            // The expected 3005 is 3000 plus this value of 5.
            queue.mRendererQueue = 5;

            Engine.Step(0.1f);
            // The mark starts active, and one click turns it off.
            Assert.True(mark.activeSelf);
            box.SendMessage("OnClick");
            Assert.False(mark.activeSelf);
            Assert.True(low.activeSelf);
            Assert.False(high.activeSelf);
            Assert.Equal(1, loader.transform.childCount);
            Assert.Equal(3005, drawn.GetComponent<MeshRenderer>().sharedMaterial.renderQueue);

            // The frame rate is saved first, so the test can check it is restored when
            // UIPowerSaving is destroyed.
            int frameRate = Application.targetFrameRate;
            GameObject saving = new GameObject("saving");
            saving.AddComponent<UIPowerSaving>();
            Engine.Step(0.1f);
            Assert.Equal(2, loader.transform.childCount);
            // While UIPowerSaving exists, the target frame rate is 15.
            Assert.Equal(15, Application.targetFrameRate);
            UnityEngine.Object.Destroy(saving);
            Engine.Step(0.1f);
            Assert.Equal(frameRate, Application.targetFrameRate);
            // The second tree keeps the local position from its entry in m_resources.
            Assert.Equal(new Vector3(2, 0, 0), loader.transform.GetChild(1).localPosition);
        }

        // A patrolling NPC loads near the camera, walks its path, hides for the interval, comes back.
        [Fact]
        public void PatrolNpcWalksItsPathAndHidesBetweenLaps()
        {
            VALSANEX.Singleton<QualityManager>.Instance().CurrentQualityLevel = QualityLevel.Medium;
            Resources.Register("npc/guard", () =>
            {
                GameObject g = new GameObject("guard");
                g.AddComponent<MeshRenderer>();
                return g;
            });
            // The patrol path is a spline with two nodes at local x 0 and 10.
            Resources.Register("npc/guard_path", () =>
            {
                GameObject path = new GameObject("path");
                Spline spline = path.AddComponent<Spline>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject node = new GameObject("node" + i);
                    node.transform.parent = path.transform;
                    node.transform.localPosition = new Vector3(10 * i, 0, 0);
                    spline.splineNodesArray.Add(node.AddComponent<SplineNode>());
                }
                return path;
            });
            // The camera sits at the origin, near the path, so the NPC is close enough to load.
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            DynamicPatrolNPC npc = new GameObject("patrol").AddComponent<DynamicPatrolNPC>();
            npc.npcResource = "npc/guard";
            npc.npcPatrolPathResource = "npc/guard_path";
            npc.patrolSpeed = 0.5f;
            npc.patrolInterval = 1f;
            npc.hasCollider = false;

            // After one second at patrolSpeed 0.5, the guard is about halfway along the 10-unit
            // path. Hence the range 4 to 5.5 around x = 5.
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(0.1f);
            }
            GameObject guard = npc.transform.Find("guard(Clone)").gameObject;
            Assert.InRange(guard.transform.position.x, 4f, 5.5f);
            Assert.True(guard.GetComponent<MeshRenderer>().enabled);
            // At 2.5 s the guard has finished its lap and its renderer is disabled for the 1 s
            // patrolInterval.
            for (int i = 0; i < 15; i++)
            {
                Engine.Step(0.1f);
            }
            Assert.False(guard.GetComponent<MeshRenderer>().enabled);
            // At 3.5 s the interval has passed and the guard is shown again.
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(0.1f);
            }
            Assert.True(guard.GetComponent<MeshRenderer>().enabled);
        }

        /// <summary>
        /// Adds a city with the given id at pos. Its linked ids are the cities it has a road to.
        /// </summary>
        private static City AddCity(int id, Vector3 pos, params int[] linked)
        {
            City city = new GameObject("city" + id).AddComponent<City>();
            city.cityId = id;
            city.linkedCities = linked;
            city.transform.position = pos;
            return city;
        }
    }
}
