/// <summary>
/// Internal enum separating a normal login from manual and automatic reconnection.
/// </summary>
enum LoginType
{
    ELT_Normal = 0,
    ELT_Reconnection = 1,
    ELT_AutoReconnection = 2,
}
