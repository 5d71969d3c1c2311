/*
 * The game's face of the platform (channel) SDK, as Game.GetSdk() hands it out: the account state the
 * SDK reports (Data), and the calls the game makes into it. A platform's SDK class derives from it.
 */
namespace VALSANEX.Game
{
    public abstract class SdkInterfaceBase
    {
        public class SdkData
        {
            public int ChannelType;
            public string ZoneId;
            public bool IsSdkInited;
            public bool IsSdkLogined;
            public string SdkUId;
            public string SdkSessionId;
            public string SdkUname;
            public string SdkIpv4;
            public string SdkIsNewUser;
        }

        public SdkData Data = new SdkData();

        public bool IsLogined()
        {
            return Data.IsSdkLogined;
        }

        public abstract void InitSdk();

        // The SDK's own account screen; its result comes back into Data.
        public abstract void ShowLoginView();

        public abstract void Logout();

        public abstract bool HasLogout();

        public abstract bool HasExit();

        // Whether the game shows its own upgrade dialog when the package is too old.
        public abstract bool ShouldUseDefaultUpgradingDialog();

        public abstract void OrderGoods(string goodsId, double price, string goodsName, int quantity, string description, string roleId);

        public abstract void SubmitPlayerInfo(string zone, string zoneId, string roleId, string roleName, string guild, string guildId,
            string createTime, string offlineTime, string onlineTime, string levelupTime, int vipLevel, int roleLevel, int gold, int gameCash);

        // Calls by name (SdkExtensionMethod) for what the base does not name.
        public abstract void CallSdkMethod(string method, params object[] args);

        public abstract int CallSdkMethodReturnInt(string method, params object[] args);

        public abstract bool CallSdkMethodReturnBool(string method, params object[] args);

        public abstract string CallSdkMethodReturnString(string method, params object[] args);
    }
}
