-- The UI-only bootstrap (LuaController_UI → ScriptMgr.Init("bootstrap_ui")): the entry table.
return new_entry("ui")
