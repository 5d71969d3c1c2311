-- The first chunk ScriptMgr runs in a new state, before the bootstrap: what every bootstrap shares.

-- Logs its arguments after a tag naming where they came from (print goes to the engine's log).
function log(tag, ...)
    print("[lua:" .. tostring(tag) .. "]", ...)
end

-- The entry table ScriptMgr reads from a bootstrap: the functions it calls, each logging what it
-- gets (or nothing) until the bootstrap replaces it; Init ends Lua's start with cs.SetLuaInitOver.
function new_entry(name)
    local entry = {}
    function entry.Init()
        log(name, "Init")
        cs.SetLuaInitOver()
    end
    function entry.Update(frame, time, realTime, delta)
    end
    function entry.pollMessage(msgType, msgData)
        log(name, "pollMessage", msgType, msgData and #msgData or 0)
    end
    function entry.processMsg_BattleServer(msgType, msgData)
        log(name, "processMsg_BattleServer", msgType, msgData and #msgData or 0)
    end
    function entry.show_banned_messagebox(endTime)
        log(name, "show_banned_messagebox", endTime)
    end
    function entry.confirm_quit()
        log(name, "confirm_quit")
    end
    function entry.stackTrace()
        return debug.traceback()
    end
    function entry.on_ui_event_listener(key, code, ...)
        log(name, "ui event", key, code, ...)
    end
    function entry.unreg_event_listener(key)
    end
    return entry
end
