-- The game's bootstrap (GameSystemInitializer → ScriptMgr.Init("bootstrap_game")): the entry table.
return new_entry("game")
