// Stand-in for the platform (channel) SDK behind Game.GetSdk(): no account screen, no shop; it keeps what the game sets and sends it nowhere.
using System;
using System.Collections.Generic;

namespace VALSANEX.Game
{
    public class PlatformSdk : SdkInterfaceBase
    {
        // Every call by name, with its arguments, oldest first; and the last order and player info given.
        public readonly List<object[]> Calls = new List<object[]>();
        public object[] LastOrder;
        public object[] PlayerInfo;

        public override void InitSdk()
        {
            Data.IsSdkInited = true;
        }

        // Not logged in until the login flow asks for the account screen: this one signs in the
        // device's own account at once.
        public override void ShowLoginView()
        {
            Data.IsSdkLogined = true;
            Data.SdkUId = DataSDK.LocalId;
            Data.SdkSessionId = Guid.NewGuid().ToString("N");
            Data.SdkUname = "player";
            Data.SdkIpv4 = "127.0.0.1";
            Data.SdkIsNewUser = "unknown";
        }

        public override void Logout()
        {
            Data.IsSdkLogined = false;
            Data.SdkUId = null;
            Data.SdkSessionId = null;
        }

        // No logout or exit screens of its own.
        public override bool HasLogout()
        {
            return false;
        }

        public override bool HasExit()
        {
            return false;
        }

        public override bool ShouldUseDefaultUpgradingDialog()
        {
            return true;
        }

        // Kept, never paid: no payment result comes back.
        public override void OrderGoods(string goodsId, double price, string goodsName, int quantity, string description, string roleId)
        {
            LastOrder = new object[] { goodsId, price, goodsName, quantity, description, roleId };
        }

        public override void SubmitPlayerInfo(string zone, string zoneId, string roleId, string roleName, string guild, string guildId,
            string createTime, string offlineTime, string onlineTime, string levelupTime, int vipLevel, int roleLevel, int gold, int gameCash)
        {
            PlayerInfo = new object[] { zone, zoneId, roleId, roleName, guild, guildId, createTime, offlineTime, onlineTime, levelupTime, vipLevel, roleLevel, gold, gameCash };
        }

        public override void CallSdkMethod(string method, params object[] args)
        {
            Calls.Add(new object[] { method, args });
        }

        // No sub-channel.
        public override int CallSdkMethodReturnInt(string method, params object[] args)
        {
            CallSdkMethod(method, args);
            return 0;
        }

        public override bool CallSdkMethodReturnBool(string method, params object[] args)
        {
            CallSdkMethod(method, args);
            return false;
        }

        // The device id, and no device info beyond what the game gathers itself.
        public override string CallSdkMethodReturnString(string method, params object[] args)
        {
            CallSdkMethod(method, args);
            if (method == SdkExtensionMethod.GetUniqueDeviceId.ToString())
            {
                return DataSDK.LocalId;
            }
            return method == SdkExtensionMethod.GetDeviceInfo.ToString() ? "{}" : string.Empty;
        }
    }
}
