/*
 * Game's hold on the battle in progress: Battlefield registers itself while it is up, and the Lua
 * battle exports reach it through GetBattlefield().
 */
public partial class Game
{
    private Battlefield m_battlefield;

    public Battlefield GetBattlefield()
    {
        return m_battlefield;
    }

    public void SetBattlefield(Battlefield battlefield)
    {
        m_battlefield = battlefield;
    }
}
