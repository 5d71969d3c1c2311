public enum EServerState
{
    SERVER_STATE_GOOD = 0, // 流畅
    SERVER_STATE_NORMAL, // 火爆
    SERVER_STATE_MANTAINANCE, // 维护
}
