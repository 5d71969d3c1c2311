using System;
using UnityEngine;
using Xunit;

namespace VALSANEX.Tests
{
    // The AI type of each warrior's units, chosen by BattleFormationManager's rule from what Lua
    // sends (AddWarrior's is_wall and key, the militype config), and a wall acting on its own states.
    [Collection("Engine")]
    public class WarriorAiTests : IDisposable
    {
        private readonly Battlefield m_bf;

        public WarriorAiTests()
        {
            m_bf = BattleTests.OpenBattlefield();
        }

        public void Dispose()
        {
            BattleTests.CloseBattlefield(m_bf);
        }

        // Lua's battle: one militype per model (commander and unit alike), 3-slot formations, warriors of
        // the blue side at (20, 0) with 90 HP; its Update ends each frame.
        private const string WarriorLua = @"
local entry = new_entry('warrior_ai')
function entry.Update(frame, time, realTime, delta) cs.OnFrameEnd() end
function entry.militype(model) cs.AddCSVMilitypeConfig(model, model, '', 1, 1, 1, false, false, '', '', 0, false) end
function entry.init() cs.InitBattle(false, 1, 1, false, false, 0, -1, 0, 1) end
function entry.add(gid, militypes, wall, key)
    cs.AddFormation(gid, 3, 3, 3, '0,0;1,-1;-1,-1', militypes)
    cs.AddWarrior(gid, 2, 20, 0, 90, 90, gid, 1, 0, false, 1, wall, key, 1)
end
function entry.ready() return cs.IsWarriorInitialized() end
function entry.march(gid) cs.SetWarriorsAction(gid, 2) cs.SetWarriorGoTo(gid, 0, 0, 1) end
function entry.hp(gid, cur) cs.SetWarriorsHP(gid, cur, 90) end
function entry.die(gid) cs.SetWarriorsAction(gid, 17) end
return entry";

        // Lua's militypes for the models: each model its own militype; the formation's id list.
        private string Militypes(params string[] models)
        {
            string ids = string.Empty;
            foreach (string model in models)
            {
                BattleTests.Lua("militype", model);
                ids += (ids.Length == 0 ? "" : ";") + BattleTests.MilitypeID(m_bf, model);
            }
            return ids;
        }

        // Pieces of the battle scene, where the scene put them: named uniquely, at x = 5, z = 40, 41, ...
        private static string[] ScenePieces(string name, int count)
        {
            string[] names = new string[count];
            for (int i = 0; i < count; ++i)
            {
                names[i] = name + Guid.NewGuid().ToString("N");
                new GameObject(names[i]).transform.position = new Vector3(5f, 0f, 40f + i);
            }
            return names;
        }

        private void Boot()
        {
            LuaUab.Write("bootstrap_warrior_ai", WarriorLua);
            Assert.True(ScriptMgr.Instance().Init("bootstrap_warrior_ai"));
            BattleTests.Lua("init");
        }

        private Warrior Ready(int gid)
        {
            BattleTests.Frames(2);
            Assert.Equal(true, BattleTests.Lua("ready"));
            return m_bf.GetWarriors().GetWarriorByGlobalID(gid);
        }

        [Fact]
        public void AWallFromLuaIsMadeOfTheScenesStaticWallsThatStayPutFallWithHPAndNeverLeave()
        {
            Boot();
            string[] pieces = ScenePieces("CityWall", 3);
            BattleTests.Lua("add", 1, Militypes(pieces), true, "");
            Warrior w = Ready(1);
            Assert.True(w.IsWall);
            Assert.Equal(3, w.GetUnitCount());
            for (int i = 0; i < 3; ++i)
            {
                Assert.IsType<StaticWall>(w.GetUnitAt(i));
                Assert.Equal(pieces[i], w.GetUnitAt(i).GetGameObject().name);
                Assert.Equal(new Vector3(5f, 0f, 40f + i), w.GetUnitAt(i).GetPos());
            }

            // Ordered to march, the wall holds.
            BattleTests.Lua("march", 1);
            BattleTests.Frames(10);
            Assert.Equal(new Vector3(5f, 0f, 40f), w.GetCommander().GetPos());
            Assert.Equal(StateID.UNIT_SID_IDLE, w.GetCommander().GetCurrentStateID());

            // 30 of 90 HP: two pieces fall, but a wall has no death state: they stand idle where they are.
            BattleTests.Lua("hp", 1, 30f);
            Assert.Equal(1, w.GetAliveCount());
            BattleTests.Frames(1);
            Assert.True(w.GetUnitAt(2).GetDeath());
            Assert.Equal(StateID.UNIT_SID_IDLE, w.GetUnitAt(2).GetCurrentStateID());
            Assert.Equal(new Vector3(5f, 0f, 42f), w.GetUnitAt(2).GetPos());

            // Dead, it is never hidden nor released, as a troop is 5 s after its commander falls.
            BattleTests.Lua("die", 1);
            Assert.Equal(0, w.GetAliveCount());
            BattleTests.Frames(60);
            Assert.Same(w, m_bf.GetWarriors().GetWarriorByGlobalID(1));
            Assert.Equal(StateID.UNIT_SID_IDLE, w.GetCommander().GetCurrentStateID());
            Assert.Equal(new Vector3(5f, 0f, 40f), w.GetCommander().GetPos());
        }

        [Fact]
        public void TheWarriorsKeyAndWallFlagReachEachAiType()
        {
            // A thrower's model holds its BulletThrow (inactive until it throws).
            string thrower = "Soldier/Thrower" + Guid.NewGuid().ToString("N");
            Resources.Register(thrower, () =>
            {
                GameObject go = new GameObject("Thrower");
                GameObject bullet = new GameObject("Bullet");
                bullet.SetActive(false);
                bullet.AddComponent<BulletThrow>();
                bullet.transform.parent = go.transform;
                return go;
            });
            Boot();
            string[] door = ScenePieces("Door", 3);
            string[] towers = ScenePieces("Tower", 3);
            BattleTests.Lua("add", 1, Militypes(door), true, "DOOR");
            BattleTests.Lua("add", 2, Militypes(towers), true, "NonAnimNPC");
            string soldier = Militypes("Soldier/Fixed" + Guid.NewGuid().ToString("N"));
            BattleTests.Lua("add", 3, soldier, false, "NonAnimNPC");
            BattleTests.Lua("add", 4, soldier, false, "AnimNPC");
            BattleTests.Lua("add", 5, soldier, false, "WALL");
            BattleTests.Lua("add", 6, Militypes(thrower), false, "Throw");
            Ready(6);
            Func<int, int, Unit> unit = (gid, i) => m_bf.GetWarriors().GetWarriorByGlobalID(gid).GetUnitAt(i);

            // The wall's door and towers are the scene's pieces, where the scene put them; the towers'
            // commander is the boss whose long-distance attack they follow.
            Assert.IsType<StaticDoor>(unit(1, 0));
            Assert.IsType<StaticDoor>(unit(1, 2));
            Assert.Equal(new Vector3(5f, 0f, 42f), unit(1, 2).GetPos());
            Assert.IsType<BOSS>(unit(2, 0));
            Assert.IsType<StaticArrowNPC>(unit(2, 1));
            Assert.Equal(towers[1], unit(2, 1).GetGameObject().name);
            Assert.Equal(new Vector3(5f, 0f, 41f), unit(2, 1).GetPos());
            // Loaded models of a troop are placed in its formation at (20, 0).
            Assert.IsType<BOSS>(unit(3, 0));
            Assert.IsType<StaticArrowNPC>(unit(3, 1));
            Assert.Equal(21f, unit(3, 1).GetPos().x);
            Assert.IsType<StaticNPC>(unit(4, 2));
            Assert.IsType<StaticWall>(unit(5, 0));
            Assert.Equal(new Vector3(20f, 0f, 0f), unit(5, 0).GetPos());
            Assert.IsType<BOSS>(unit(6, 0));
            Assert.IsType<NPC>(unit(6, 1));
            Assert.NotNull(unit(6, 0).m_kThrow);
            Assert.NotNull(unit(6, 1).m_kThrow);
        }
    }
}
