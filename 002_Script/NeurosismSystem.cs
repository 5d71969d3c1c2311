/*
 * The card-pairing mini game the login view offers during long downloads. Only its running flag is
 * here: Escape ends the game, and the login view passes Escape to it while it runs.
 */
public static class NeurosismSystem
{
    public static bool _startGame;

    public static void Escape()
    {
        _startGame = false;
    }
}
