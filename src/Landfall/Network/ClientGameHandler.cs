/*
 * Holds one GameUIHandler and forwards each game-state call to it, doing nothing when none is set.
 */
namespace Landfall.Network
{
    // Passes the server's game-state events on to the HUD.
    public static class ClientGameHandler
    {
        private static GameUIHandler m_GameUIHandler;

        private static GameUIHandler HUD
        {
            // A destroyed Unity object compares equal to null but isn't a null reference;
            // returning a real null lets ?. skip the call.
            get { return m_GameUIHandler ? m_GameUIHandler : null; }
        }

        public static void AssignGameUIHandler(GameUIHandler handler) => m_GameUIHandler = handler;
        public static void WaitingForPlayers() => HUD?.OnWaitingForPlayers();
        public static void CountdownStart(float seconds) => HUD?.OnCountdownStart(seconds);
        public static void CountdownTick(float seconds) => HUD?.OnCountdownTick(seconds);
        public static void CountdownStop() => HUD?.OnCountdownStop();
        public static void ConnectionProblem() => HUD?.OnConnectionProblem();
        public static void ConnectionProblemSolved() => HUD?.OnConnectionProblemSolved();
    }
}
