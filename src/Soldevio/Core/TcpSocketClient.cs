namespace Soldevio.Core
{
    /// <summary>
    /// The game's TCP connection.
    /// </summary>
    public class TcpSocketClient
    {
        public enum ConnectState
        {
            OffLine,
            Connecting,
            Connected,
            ConnectFail,
            Disconnect,
        }

        // TODO(issue 8): every member below.
        public string strSocketName;
        public OnLuaSocketMessage onMessage;
        public ConnectState connectState = ConnectState.OffLine;

        public bool bConnected
        {
            get { return connectState == ConnectState.Connected; }
        }

        public void SendConnect(string ip, int port) { }
        public void DoDisconnect() { }
        public void Update(float curTime, float tick) { }
        public void SendMessage(ushort cmd, byte[] bytes) { }
    }
}
