/*
 * Game's hold on the city camera: FiefCameraControl registers itself while the fief scene is up, and
 * the Lua component exports reach it through GetFiefCameraCtrl().
 */
public partial class Game
{
    private FiefCameraControl m_fiefCameraCtrl;

    public FiefCameraControl GetFiefCameraCtrl()
    {
        return m_fiefCameraCtrl;
    }

    public void SetFiefCameraCtrl(FiefCameraControl ctrl)
    {
        m_fiefCameraCtrl = ctrl;
    }
}
