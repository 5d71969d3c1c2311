/*
 * The client's phases as RemoteCtrl compares them with the init state: Login is the init state in which
 * the login view is usable.
 */
public enum GameState
{
    Login = VALSANEX.Game.CLIENT_INIT_STATE.Login,
}
