/*
 * Drives battle-effect code under the shared Engine frame loop and checks what it leaves in the
 * scene: the deployment grid's index maths, the battle camera shake and the standalone shake
 * component, shared and pooled buff effects, pooled chain lightning, and bullets and scene
 * lighting set from Lua through the cs table. Each test builds its own scene objects and registers
 * prefab factories with Resources under the names the code loads. It then calls Engine.Step(0.02f)
 * repeatedly, so time advances in fixed 20 ms frames and effects can start, move and expire. The
 * constructor and Dispose both reset the engine, so objects and time do not carry over between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using LuaInterface;
using UnityEngine;
using VALSANEX.Core;
using Xunit;

namespace VALSANEX.Tests
{
    // The battle camera, battle effects and effect exports: first-commit code under Engine frames,
    // with the real Game, Battlefield and ScriptMgr where the code reaches them.
    [Collection("Engine")]
    public class EffectsTests : IDisposable
    {
        public EffectsTests()
        {
            // Resetting on entry as well as in Dispose gives each test an empty engine, even if
            // something outside this class left state behind.
            Engine.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Compares within a millimetre rather than exactly, since positions come out of float
            // rotations and sums.
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void DeploymentGridIndicesMapToCellsAndBack()
        {
            // 4 columns (x) of 3 cells (z), 2 m apart, from (10, 20); index = x * 3 + z.
            Grid grid = new Grid(1, 4, 3, 10f, 20f, 2f, 2f, 0f, Color.white);
            // 4 columns of 3 cells give 12 indices, 0 to 11.
            Assert.Equal(12, grid.GetGridCount());
            // Index 5 is x = 5 / 3 = 1 and z = 5 % 3 = 2, so the cell sits at (10 + 1 × 2, 0, 20 +
            // 2 × 2) = (12, 0, 24).
            Near(new Vector3(12, 0, 24), grid.GetGridPos(5));
            // A point half a metre past the cell position still maps back to index 5.
            Assert.Equal(5, grid.FindGridItemIndex(12.5f, 24.5f));
            Assert.Equal(11, grid.FindGridItemIndex(100f, 100f));   // clamped to the last cell

            // Turned a quarter round: positions turn with it and still find their cell.
            Grid turned = new Grid(2, 4, 3, 10f, 20f, 2f, 2f, 90f, Color.white);
            // With the 90° turn, the offset (2, 0, 4) of cell 5 becomes (4, 0, -2), giving (14, 0,
            // 18).
            Near(new Vector3(14, 0, 18), turned.GetGridPos(5));
            // The reverse lookup undoes the turn, so the turned position still finds index 5.
            Assert.Equal(5, turned.FindGridItemIndex(14f, 18f));

            Assert.True(grid.IsNeighborGrid(4, 8));     // (1,1) and (2,2)
            Assert.False(grid.IsNeighborGrid(4, 10));   // (1,1) and (3,1)
            Assert.False(grid.IsNeighborGrid(2, 3));    // (0,2) and (1,0): next index, other end of the column

            Assert.False(grid.IsGridValid(0));          // a 2x2 block must keep off the first row and column
            Assert.True(grid.IsGridValid(4));
            Assert.True(grid.IsGridValid(11));
            // Index 9 is (3, 0), in the first row, so it is invalid like index 0.
            Assert.False(grid.IsGridValid(9));
        }
        /// <summary>
        /// Creates a camera with the MainCamera tag, so code that looks up the main camera by tag
        /// finds this one.
        /// </summary>
        private static Camera MainCamera()
        {
            GameObject go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            return go.AddComponent<Camera>();
        }

        // Largest of the values from index a (inclusive) to b (exclusive).
        private static float Max(List<float> values, int a, int b)
        {
            // Starting from 0 makes an empty range give 0; that is sound here because the values
            // are distances and never negative.
            float m = 0f;
            for (int i = a; i < b; i++)
            {
                m = Mathf.Max(m, values[i]);
            }
            return m;
        }

        [Fact]
        public void BattleCameraShakeFadesOutOverItsDuration()
        {
            Camera cam = MainCamera();
            // Built without a running Game; the per-frame position changes below show that it
            // moves this main camera.
            BfCameraController ctrl = new BfCameraController(false, 0, 1, ESIDE.SIDE_RED);
            Engine.Step(0.02f);
            // Starts a 1 s shake with the Slow attenuation.
            ctrl.StartShake(CameraAttenType.Slow, 1f, Vector3.one, new Vector3(45, 45, 45), Vector3.zero,
                            Vector3.zero, new Vector3(45, 45, 45), Vector3.zero);
            // Each entry is how far the camera moved in one 20 ms frame, so 60 frames cover 1.2 s,
            // past the 1 s shake.
            List<float> steps = new List<float>();
            for (int i = 0; i < 60; i++)
            {
                Vector3 before = cam.transform.position;
                Engine.Step(0.02f);
                ctrl.UpdateCameraShake();
                steps.Add((cam.transform.position - before).magnitude);
            }
            // Frames 0 to 9 are the first 0.2 s, where the shake is strongest.
            Assert.True(Max(steps, 0, 10) > 0.5f);
            // Frames 40 to 49, 0.8 s to 1 s in, must have faded to under a fifth of that peak.
            Assert.True(Max(steps, 40, 50) < Max(steps, 0, 10) * 0.2f);
            Assert.Equal(0f, Max(steps, 52, 60));     // over: the camera is left alone

            // The shake component with no Game running shakes the main camera around where it stood.
            cam.transform.position = new Vector3(0, 10, 0);
            // Adding the component is the only call; from then on the shake runs from the engine's
            // frame updates alone.
            CameraShake shake = new GameObject("shake").AddComponent<CameraShake>();
            List<float> offsets = new List<float>();
            for (int i = 0; i < 60; i++)
            {
                Engine.Step(0.02f);
                offsets.Add((cam.transform.position - new Vector3(0, 10, 0)).magnitude);
            }
            Assert.True(Max(offsets, 0, 10) > 0.5f);
            // The last frame, 1.2 s in, must be within a fifth of the early peak offset.
            Assert.True(offsets[59] < 0.2f * Max(offsets, 0, 10));
        }

        [Fact]
        public void BuffEffectsAreSharedCountedAndPooled()
        {
            // The factory gives each loaded copy a BattleFxTime with start time 0.4, which AddBuff
            // hands back.
            Resources.Register("Fx/buff", () =>
            {
                GameObject prefab = new GameObject("buff");
                prefab.AddComponent<BattleFxTime>().m_kStart = 0.4f;
                return prefab;
            });
            FxManager fx = new GameObject("Battlefield").AddComponent<FxManager>();
            Vector3 at = new Vector3(3, 0, 4);
            // Two adds of the same name at the same place both return 0.4; the asserts below show
            // one object shown and counted twice.
            Assert.Equal(0.4f, fx.AddBuff("Fx/buff", 0f, false, at));
            Assert.Equal(0.4f, fx.AddBuff("Fx/buff", 0f, false, at));
            Engine.Step(0.02f);
            BattleFxTime[] shown = UnityEngine.Object.FindObjectsOfType<BattleFxTime>();
            // Finds the shown copy by activeSelf, since other BattleFxTime objects may exist in
            // the scene.
            GameObject buff = Array.Find(shown, b => b.gameObject.activeSelf).gameObject;
            Assert.Equal(at, buff.transform.position);

            fx.Remove("Fx/buff", 0, false);           // one user left: still shown
            Engine.Step(0.02f);
            Assert.True(buff.activeSelf);
            fx.Remove("Fx/buff", 0, false);           // last user gone: hidden and pooled
            Engine.Step(0.02f);
            Assert.False(buff.activeSelf);

            // A duration of 0.1 s makes the buff hide itself without a Remove, and the same object
            // reappearing shows it came from the pool.
            fx.AddBuff("Fx/buff", 0.1f, false, Vector3.zero);   // the pooled one again, for 0.1 s
            Engine.Step(0.02f);
            Assert.True(buff.activeSelf);
            // Ten more frames are 0.2 s, past the 0.1 s duration.
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(0.02f);
            }
            Assert.False(buff.activeSelf);
        }
        [Fact]
        public void ChainLightningIsPooledAndDrawnAlongItsPath()
        {
            MainCamera();
            Resources.Register("Fx/chain", () =>
            {
                GameObject root = new GameObject("chain");
                GameObject bolt = new GameObject("bolt");
                bolt.transform.parent = root.transform;
                bolt.AddComponent<LineRenderer>();
                // The bolt is a child of the loaded root, and its ChainLighting dies after 0.3 s.
                bolt.AddComponent<ChainLighting>().lifeTime = 0.3f;
                return root;
            });
            new GameObject("Game").AddComponent<global::Game>();
            Battlefield battlefield = new GameObject("Battlefield").AddComponent<Battlefield>();
            battlefield.InitBattle(false, 0, 1, false, false, 0f, -1f, 0f);
            ChainManager chains = battlefield.GetChainManager();

            // Hands out a free chain under id 7; SetPath then gives it a path from the origin to x
            // = 10.
            chains.get_free_chain(7, "Fx/chain", 0.1f, 1f, 0f, 2f, 0.05f, 0f, 1f, false);
            chains.SetPath(7, 0f, 0f, 10f, 0f);
            ChainLighting drawn = null;
            // Polls up to 10 frames for the first active bolt with drawn points, because the
            // points only appear after frame updates.
            for (int i = 0; i < 10 && drawn == null; i++)
            {
                Engine.Step(0.02f);
                drawn = Array.Find(UnityEngine.Object.FindObjectsOfType<ChainLighting>(), c => c.gameObject.activeInHierarchy && c.Points.Count > 0);
            }
            Assert.NotNull(drawn);
            Near(Vector3.zero, drawn.Points[0]);
            Near(new Vector3(10, 0, 0), drawn.Points[drawn.Points.Count - 1]);
            Assert.True(drawn.Points.Count > 2);    // jagged, not a straight segment

            // 30 frames are 0.6 s, twice the bolt's 0.3 s life.
            for (int i = 0; i < 30; i++)
            {
                Engine.Step(0.02f);
            }
            // Two parents up from the bolt: first the loaded root, then the ChainControl object
            // that holds it.
            ChainControl chain = drawn.transform.parent.parent.GetComponent<ChainControl>();
            Assert.False(chain.gameObject.activeSelf);   // the bolt has died out and the chain is free

            chains.get_free_chain(8, "Fx/chain", 0.1f, 1f, 0f, 2f, 0.05f, 0f, 1f, false);
            // The freed chain is handed out again under the new id 8, rather than a fresh one
            // being loaded.
            Assert.Equal(8, chain.GetID());              // the same pooled chain, handed out again
        }
        [Fact]
        public void LuaFiresBulletsAndSetsTheSceneLightThroughCs()
        {
            // A fresh temp folder as the persistent path keeps the Lua bundle written below apart
            // from other runs.
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(Path.GetTempPath(), "valsanex-fx-" + Guid.NewGuid().ToString("N")));
            // Unloading first drops any lua.uab text bundle still cached from an earlier test, so
            // ResourceMgr reads the script written below.
            ResourceMgr.UnloadTextBundle("lua.uab");
            ResourceMgr.Init(new PathProvider());
            LuaUab.Write("bootstrap_fx", @"
local entry = new_entry('fx')
function entry.light() cs.SetAmbientLight(255, 51, 0); cs.SetFog(true); cs.SetFogDistance(5, 50) end
function entry.shoot() return cs.AddBullet('bolt', 0, 0, 0, 10, 0, 0, 20, 1, '', 'Fx/arrow', 'Fx/hit', true, 0) end
return entry");
            Resources.Register("Fx/arrow", () => new GameObject("arrow"));
            Resources.Register("Fx/hit", () => new GameObject("hit"));
            // The ambient light is a global setting, so it is saved here and put back in finally.
            Color ambient = RenderSettings.ambientLight;
            try
            {
                ScriptMgr mgr = ScriptMgr.Instance();
                mgr.Init("bootstrap_fx");
                mgr.CallLua("light");
                // The Lua values are on a 0 to 255 scale: 255 / 255 = 1 and 51 / 255 = 0.2.
                Assert.Equal(new Color(1f, 0.2f, 0f), RenderSettings.ambientLight);
                Assert.True(RenderSettings.fog);
                // The fog end is the second value given to SetFogDistance(5, 50).
                Assert.Equal(50f, RenderSettings.fogEndDistance);

                // 10 m at 20 m/s: an arc over the line for half a second, then the bullet is gone.
                GameObject bullet = (GameObject)mgr.CallLua("shoot");
                float top = 0f;
                // Thirty frames are 0.6 s, enough for the 0.5 s flight of 10 m at 20 m/s; the loop
                // stops early once the bullet is destroyed, since Unity's == null is true for a
                // destroyed object.
                for (int i = 0; i < 30 && bullet != null; i++)
                {
                    Engine.Step(0.02f);
                    if (bullet != null)
                    {
                        top = Mathf.Max(top, bullet.transform.position.y);
                        // The bullet must never leave the span from x = 0 to x = 10.
                        Assert.InRange(bullet.transform.position.x, 0f, 10f);
                    }
                }
                Assert.True(bullet == null);
                Assert.InRange(top, 2f, 2.5f);          // the peak: heightScale x a quarter of the distance
                // The hit effect may be named with or without the (Clone) suffix that Instantiate
                // adds, so both names are tried.
                GameObject hit = GameObject.Find("hit(Clone)") ?? GameObject.Find("hit");
                Near(new Vector3(10, 0, 0), hit.transform.position);
                // 160 frames give the hit effect 3.2 s to finish.
                for (int i = 0; i < 160; i++)
                {
                    Engine.Step(0.02f);
                }
                Assert.True(hit == null);               // the hit effect plays out and goes
            }
            finally
            {
                // These run even when an assert fails, because RenderSettings, the ScriptMgr
                // singleton, the fail action and the cached lua.uab are shared by the tests in the
                // collection.
                RenderSettings.ambientLight = ambient;
                RenderSettings.fog = false;
                ScriptMgr.Release();
                LuaStatic.customerFailAction = null;
                ResourceMgr.UnloadTextBundle("lua.uab");
            }
        }
    }
}
