/*
 * The platform SDK's calls by name (SdkInterfaceBase.CallSdkMethod*(method.ToString(), ...)).
 */
public enum SdkExtensionMethod
{
    GetUniqueDeviceId,
    GetSubChannelId,
    GetDeviceInfo,
    SetEnv,
    LoginAlternative,
    VALSANEXPay,
    PurchaseSuccess,
}
