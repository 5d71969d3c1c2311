-- The hook UIScript runs on each UI table it loads (its m_kUIScriptHook, "ui_base" unless set):
-- the table falls back to ui_base for what it does not define itself.
local ui_base = {}

function ui_base.Hook(ui)
    setmetatable(ui, { __index = ui_base })
end

return ui_base
