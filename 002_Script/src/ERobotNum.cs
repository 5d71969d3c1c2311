public enum ERobotNum
{
    ERN_Max = 15,	// 机器人空间数
}
