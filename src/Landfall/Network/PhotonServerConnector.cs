using GameServer;

namespace Landfall.Network
{
    // Connects to the game's server and holds the connection.
    public static class PhotonServerConnector
    {
        public static ServerConnection Connection { get; private set; }

        public static bool IsNetworkMatch => Connection != null;

        public static void Connect(ServerConnection connection) => Connection = connection;
        public static void Disconnect() => Connection = null;
    }
}
