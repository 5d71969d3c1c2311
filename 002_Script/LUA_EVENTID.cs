/*
 * Event ids that C# passes to Lua's event_dispatch.
 */
public enum LUA_EVENTID
{
    LUAEVENT_CHANGESKILLEFFECT = 1,
}
