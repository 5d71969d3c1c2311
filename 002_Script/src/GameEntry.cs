/*
 * Drives the first screens as a per-frame state machine. Awake makes sure the Game and RemoteCtrl
 * objects exist, Start reads whether the logo is skipped, and Update moves from Start to ShowLogo
 * to Loading. The logo and a hidden login view are loaded together; once the logo's time runs out
 * it is destroyed, Game is flagged as started and the login view is shown.
 */
using UnityEngine;
using VALSANEX;
using UMS.DataModel;

public class GameEntry : MonoBehaviour
{   
    private UILoginViewNew m_kPlaneLoginView = null;
    
    // debug use.
    private bool _SkipShowLogo = false;

    private EUILoginState m_eStat = EUILoginState.LoginState_Start;

    GameObject _logo = null;
    float _logoDuration = 0;

    void Awake()
    {
        // Each object is created only when missing, so a second GameEntry adds no duplicate.
        if (Game.Instance() == null)
        {
            GameObject Go = new GameObject("Game");
            Go.AddComponent<Game>();
        }
        if (RemoteCtrl.Instance == null)
        {
            GameObject Go = new GameObject("RemoteCtrl");
            Go.AddComponent<RemoteCtrl>();
        }
    }

    void Start()
    {
        m_eStat = EUILoginState.LoginState_Start;
        _SkipShowLogo = Game.Instance().Data.DontShowLogo; 
    }

    void Update()
    {
        // Error and ShowDisclaimer stop all work here; Loading has no case below either, so once
        // the login view is shown Update does nothing more.
        if (m_eStat == EUILoginState.LoginState_Error)
        {
            return;
        }

		if(m_eStat == EUILoginState.LoginState_ShowDisclaimer )
		{
			return;
		}


        switch (m_eStat)
        {
            case EUILoginState.LoginState_Start:
                {
                    // Set before loading so this case runs only once; a failed login view load
                    // replaces it with Error.
                    m_eStat = EUILoginState.LoginState_ShowLogo;

                    // Create logo. (InitStartFlag)
                    if (!_SkipShowLogo && _logo == null)
                    {
                        _logo = ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Logo_Prefab", true, false);
                        CP_LogoCtrl logoCtrl = _logo.GetComponent<CP_LogoCtrl>();

                        if (logoCtrl != null)
                        {
                            _logoDuration = logoCtrl._logoShowDuration;
                        }
                        else
                        {
                            // Without CP_LogoCtrl the duration is 0, so ShowLogo removes the logo
                            // on its first frame.
                            _logoDuration = 0;
                        }
                    }

                    // Create login view.
					GameObject Go = ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Login_View", true, false);
                    if (Go == null)
                    {
                        m_eStat = EUILoginState.LoginState_Error;
                        return;
                    }

                    Go.SetActive(false);
                    m_kPlaneLoginView = Go.GetComponent<UILoginViewNew>();
                }
                break;

            case EUILoginState.LoginState_ShowLogo:
                {
                    _logoDuration -= Time.deltaTime;
                    // Example: a duration of 2 at 60 fps waits about 120 frames. When the logo is
                    // skipped this never waits.
                    if (!_SkipShowLogo && _logoDuration > 0)
                    {
                        // Wait a few seconds for logo displaying.
                        return;
                    }

                    // Delete logo.
                    if (_logo != null)
                    {
                        GameObject.DestroyObject(_logo);
                        _logo = null;
                    }

                    Game.Instance().InitStartFlag = true;

                    // Show login view.
                    m_kPlaneLoginView.gameObject.SetActive(true);

					if (Game.Instance().IsInitialized)
					{
						Game.Instance().UpdateServerInfoAgain();
					}

                    m_eStat = EUILoginState.LoginState_Loading;
                }
                break;
        }
    }
}
