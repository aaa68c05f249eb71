// Stands in for the game's server (not rebuilt): keeps the client's requests and hands it the host's events.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class ServerConnection
    {
        public readonly List<KeyValuePair<byte, object[]>> Requests = new List<KeyValuePair<byte, object[]>>();

        public event Action<byte, object[]> EventReceived;

        public void SendRequest(byte code, params object[] values)
        {
            Requests.Add(new KeyValuePair<byte, object[]>(code, values));
        }

        public void GiveEvent(byte code, params object[] values)
        {
            EventReceived?.Invoke(code, values);
        }
    }
}
