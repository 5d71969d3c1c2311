/*
 * Sets up the scene the Player's SetUpScene gives, adds a Game and a main camera 10 m up tilted 45
 * degrees, and boots Lua from a generated bootstrap_scene entry. Input reaches the game as
 * Host.Command strings: mouse, touch with one or two points, release, and click with an optional
 * count. The tests check a fade on the UI camera's overlay, PNG captures of the screen and of a
 * region, mouse picking of a texture widget, objects dropped on scene load, one-finger pan,
 * two-finger pinch, and clicking the nth active object of a name. Dispose releases input and steps
 * one frame before the base cleanup.
 */
extern alias Player;

using System;
using System.IO;
using UnityEngine;
using VALSANEX.Core;
using Xunit;
using Host = Player::Program;

namespace VALSANEX.Tests
{
    // What every scene holds (the Player's SetUpScene) as Lua reaches it, and the Player's input commands.
    [Collection("Engine")]
    public class SceneInputTests : LuaTestBase
    {
        public override void Dispose()
        {
            // Lifts any touch or button a test left down, and the frame stepped next processes it,
            // before base.Dispose runs.
            Host.Command("release");
            Engine.Step(0.02f);
            base.Dispose();
        }

        // The first scene as the Player gives it, with the Game and a main camera 10 m up looking down
        // at 45 degrees; Lua booted with the given entry body.
        private static ScriptMgr Boot(string body)
        {
            Host.SetUpScene();
            new GameObject("Game").AddComponent<global::Game>();
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 10, -10);
            cam.transform.rotation = Quaternion.Euler(45, 0, 0);
            // The body sits between new_entry('scene') and return entry, so only functions defined
            // as entry.<name> can be reached through CallLua.
            LuaUab.Write("bootstrap_scene", "local entry = new_entry('scene')\n" + body + "\nreturn entry");
            ScriptMgr mgr = ScriptMgr.Instance();
            // Init's result is asserted so a Lua text that fails to boot stops the test here and
            // not at a later call.
            Assert.True(mgr.Init("bootstrap_scene"));
            return mgr;
        }

        [Fact]
        public void LuaFadeEffectFadesTheSceneUiCamerasOverlay()
        {
            ScriptMgr mgr = Boot("function entry.fade() return cs.AddFadeEffect(1, 2, 0, 0) end");
            Assert.Equal(true, mgr.CallLua("fade"));
            Engine.Step(0.02f);
            ScreenOverlay overlay = global::Game.Instance().UiCamera.GetComponent<ScreenOverlay>();
            Assert.NotNull(overlay);
            for (int i = 0; i < 25; i++)
            {
                Engine.Step(0.02f);
            }
            // Trace: one step plus 25 steps of 0.02 s is 0.52 s. Reading 1 as the fade's length in
            // seconds and 2 and 0 as its ends, the intensity is near 1 at that point; the range
            // leaves 0.1 of slack.
            Assert.InRange(overlay.intensity, 0.9f, 1.1f);     // halfway from 2 to 0
            for (int i = 0; i < 30; i++)
            {
                // 30 more steps bring the total to 1.12 s, past the end of the fade.
                Engine.Step(0.02f);
            }
            // The comparison uses == null because Unity's overloaded equality reports a destroyed
            // component as null, which Assert.Null would not see.
            Assert.True(overlay == null);                     // done: the overlay it added is gone
        }

        [Fact]
        public void CaptureCameraAddedFromLuaWritesTheUiCamerasPicture()
        {
            // The capture reports through the entry's CallSystem, and this version keeps only the
            // path argument for entry.path to return.
            ScriptMgr mgr = Boot(@"
function entry.add() return cs.AddComponent(cs.CreateGameObject('capture'), 'UT_CaptureCamera') end
function entry.CallSystem(system, name, key, path) entry.captured = path end
function entry.path() return entry.captured end");
            UT_CaptureCamera capture = (UT_CaptureCamera)mgr.CallLua("add");
            capture.CaptureFullScreen("shot.png", -1, "shot", null);
            Engine.Step(0.02f);
            string path = (string)mgr.CallLua("path");
            // GetFullPath normalises the reported path, so a relative form or one with different
            // separators still matches the file in the persistent folder.
            Assert.Equal(Path.Combine(Application.persistentDataPath, "shot.png"), Path.GetFullPath(path));
            byte[] png = File.ReadAllBytes(path);
            // 0x89 followed by "PNG" opens the PNG signature, so the file is a real PNG and not
            // some other dump.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            // The IHDR chunk stores width big-endian in bytes 16 to 19 and height in bytes 20 to
            // 23; only the low two bytes are read, which holds for sizes under 65536. Example: a
            // width of 1280 is 0x0500, so png[18] is 5 and png[19] is 0.
            Assert.Equal(new[] { Screen.width, Screen.height }, new[] { (png[18] << 8) | png[19], (png[22] << 8) | png[23] });
        }

        // A 200 x 100 texture widget with a collider under the scene's UI root, 200 x 100 pixels at the screen's centre.
        private const string TextureWidget = @"
function entry.widget()
  local go = cs.CreateGameObject('Tex_Hit')
  cs.SetParent(go, cs.GameObject_Find('UI Root'))
  local tex = cs.AddComponent(go, 'UITexture')
  tex.width = 200
  tex.height = 100
  tex.mainTexture = cs.LoadTexture('UI/Texture/Tex_Hit')
  cs.AddBoxCollider(go, 200, 100, 1, 0, 0, 0)
  return go
end";

        [Fact]
        public void MouseOverATextureWidgetUnderTheUiRootHitsIt()
        {
            ScriptMgr mgr = Boot(TextureWidget + "\nfunction entry.hit() return cs.GetHitGameObjectByMouse(0) end");
            GameObject widget = (GameObject)mgr.CallLua("widget");
            Engine.Step(0.02f);
            // Taking the centre as 640, 360, as the touch tests do, the 200 x 100 widget spans x
            // 540 to 740 and y 310 to 410. So 700, 380 lies inside it, and 760, 360 lies 20 pixels
            // past its right edge.
            Host.Command("mouse 700 380");
            Assert.Same(widget, mgr.CallLua("hit"));
            Host.Command("mouse 760 360");
            Assert.Null(mgr.CallLua("hit"));
        }

        [Fact]
        public void RegionCaptureAroundAWidgetWritesItsSizeOnScreen()
        {
            ScriptMgr mgr = Boot(TextureWidget + @"
function entry.add() return cs.AddComponent(cs.CreateGameObject('capture'), 'UT_CaptureCamera') end
function entry.CallSystem(system, name, key, path) entry.captured = name .. ' ' .. key end
function entry.done() return entry.captured end");
            GameObject widget = (GameObject)mgr.CallLua("widget");
            UT_CaptureCamera capture = (UT_CaptureCamera)mgr.CallLua("add");
            Engine.Step(0.02f);
            // The requested 200 x 100 size, not the screen's size, is what the PNG header check
            // below expects.
            capture.CaptureCamera(widget, new Vector2(200, 100), "region.png", -1, "region");
            Engine.Step(0.02f);
            // This version of CallSystem joins the name and key arguments, so success shows as the
            // success name followed by the "region" key passed to CaptureCamera.
            Assert.Equal("capture_camera_success region", mgr.CallLua("done"));
            byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "region.png"));
            Assert.Equal(new[] { 200, 100 }, new[] { (png[18] << 8) | png[19], (png[22] << 8) | png[23] });
        }

        [Fact]
        public void ObjectHandedToDestroyObjectGoesWithTheScene()
        {
            ScriptMgr mgr = Boot(@"
function entry.drop() entry.junk = cs.CreateGameObject('junk'); cs.DontDestroyOnLoad(entry.junk); cs.DestroyObject(entry.junk); return entry.junk end
function entry.load() cs.LoadScene('01Main', true) end");
            GameObject junk = (GameObject)mgr.CallLua("drop");
            Engine.Step(0.02f);
            Assert.True(junk != null);                        // kept by the collector while the scene lasts
            mgr.CallLua("load");
            Engine.Step(0.02f);
            // Unity's overloaded == is what reports the destroyed object as null here.
            Assert.True(junk == null);
        }

        [Fact]
        public void TouchDragPansTheFixedRotCameraAddedFromLua()
        {
            ScriptMgr mgr = Boot("function entry.add() cs.AddFixedRotCameraCtrl(cs.GameObject_Find('Main Camera'), 9) end");
            mgr.CallLua("add");
            Transform cam = Camera.main.transform;
            // The finger lands at 640, 360, then moves left 20 pixels a frame down to 440: ten
            // moves and 200 pixels in all.
            Host.Command("touch 640 360");
            Engine.Step(0.02f);
            for (int x = 620; x >= 440; x -= 20)
            {
                Host.Command("touch " + x + " 360");      // the finger moves left: the view goes right
                Engine.Step(0.02f);
            }
            Host.Command("release");
            // Fifty frames, 1 s, after the release let the camera ease toward the drag's target
            // before its x is checked.
            for (int i = 0; i < 50; i++)
            {
                Engine.Step(0.02f);
            }
            Assert.True(cam.position.x > 0.2f, "camera at " + cam.position);    // easing towards where the drag took it
        }

        // The focal distance comes from the ray to the ground, so a pinch moves the camera within its range.
        [Fact]
        public void TwoFingerPinchZoomsTheCrossServerCameraOverTheGround()
        {
            GameObject ground = new GameObject("ground");
            // A 200 x 1 x 200 box centred at y -0.5 puts the ground's top face at y 0, under every
            // point the camera can look at.
            ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            ground.transform.position = new Vector3(0, -0.5f, 0);
            ScriptMgr mgr = Boot(@"
function entry.add() entry.ctrl = cs.AddCrossServerBattleCameraCtrl(cs.GameObject_Find('Main Camera'), 20, 5, 30); cs.SetFixedRotCameraFocalPos(entry.ctrl, 1, 10, 10) end");
            mgr.CallLua("add");
            Transform cam = Camera.main.transform;
            float before = cam.position.y;
            // The two fingers start 80 pixels apart at 600 and 680. The loop then spreads them
            // evenly about x 640, with d going 60, 100 up to 300, so the gap grows from 120 to 600
            // pixels over seven frames.
            Host.Command("touch 600 360 680 360");
            Engine.Step(0.02f);
            for (int d = 60; d <= 300; d += 40)
            {
                Host.Command("touch " + (640 - d) + " 360 " + (640 + d) + " 360");
                Engine.Step(0.02f);
            }
            for (int i = 0; i < 50; i++)
            {
                Engine.Step(0.02f);
            }
            RaycastHit hit;
            Assert.True(Physics.Raycast(cam.position, cam.forward, out hit));
            // The ray along the camera's view must hit the ground within the 5 to 30 range, with
            // 0.01 of slack at each end.
            Assert.InRange(hit.distance, 5f - 0.01f, 30f + 0.01f);
            Assert.True(Mathf.Abs(hit.point.x - 10f) < 0.5f && Mathf.Abs(hit.point.z - 10f) < 0.5f, "looks at " + hit.point);   // still the focal point
            // The height must have moved by more than 0.5, so the pinch did something, and stay
            // above 1, so the camera never reaches the ground.
            Assert.True(Mathf.Abs(cam.position.y - before) > 0.5f && cam.position.y > 1f, "camera at " + cam.position + ", from y " + before);
        }

        [Fact]
        public void ClickWithACountReachesTheNthActiveObjectOfThatName()
        {
            string clicked = null;
            for (int i = 1; i <= 3; i++)
            {
                GameObject tab = new GameObject("Label_Title");
                string which = "tab " + i;
                // which is declared inside the loop, so each handler captures its own tab's text
                // and not the last one.
                UIEventListener.Get(tab).onClick += go => clicked = which;
                tab.SetActive(i != 2);
            }
            // The count selects among active objects only: with the second tab inactive, the
            // second active object is the third one created.
            Host.Command("click Label_Title 2");
            Assert.Equal("tab 3", clicked);                   // the second one is inactive
            Host.Command("click Label_Title");
            Assert.Equal("tab 1", clicked);
        }
    }
}
