/// <summary>
/// Login flow states numbered 0 to 7; ShowDisclaimer and Error are numbered after Finish.
/// </summary>
enum EUILoginState
{
    LoginState_ShowSplash = 0,
    LoginState_Start,
    LoginState_ShowLogo,
    LoginState_Loading,
    LoginState_ShowLoginView,
    LoginState_Finish,
    LoginState_ShowDisclaimer,
    LoginState_Error
}
