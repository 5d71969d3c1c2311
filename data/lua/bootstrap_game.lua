-- The game's bootstrap (GameSystemInitializer → ScriptMgr.Init("bootstrap_game")): the entry table.
-- Like the game's own scripts, its start spans frames: Init reports 0%, the first Update 100% and
-- ends it, so every start shows the login view's init-system step, which then enables login.
local entry = new_entry("game")
local starting = false
function entry.Init()
    log("game", "Init")
    cs.SetLuaInitProgress(0)
    starting = true
end
function entry.Update(frame, time, realTime, delta)
    if starting then
        starting = false
        cs.SetLuaInitProgress(100)
        cs.SetLuaInitOver()
    end
end
return entry
