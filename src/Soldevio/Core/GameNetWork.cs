/*
 * Holds the single game TCP connection and routes its traffic to and from Lua. ConnectGame creates
 * a TcpSocketClient whose onMessage is set to OnMessage, or reconnects the existing client.
 * OnMessage passes each incoming command and its ByteReader straight to the Lua delegate
 * onSocketMessage. SendMessage hands outgoing bytes to the socket, and Update passes the caller's
 * time values on to the socket's own Update. Disconnect drops the client entirely, so the next
 * ConnectGame builds a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
namespace Soldevio.Core
{
    /// <summary>
    /// Entry for one command number, holding its parameters and the Lua handlers registered for it.
    /// </summary>
    public class SocketProtoHandlerData
    {
        public ushort m_cmd;                                          // 协议号
        public object m_parms;                                        // 协议参数体
        public List<OnLuaSocketMessage> m_onLuaMessage;               // lua

        public SocketProtoHandlerData(ushort cmd, object parms = null)
        {
            m_cmd = cmd;
            m_parms = parms;
            m_onLuaMessage = new List<OnLuaSocketMessage>();
        }
    }

    public class GameNetWork : Singleton<GameNetWork>
    {
        /// <summary>
        /// Shared zero-length payload for commands with no body, so a send with only a command
        /// number allocates nothing.
        /// </summary>
        public static byte[] emptyBytes=new byte[0];

        private class SocketData
        {
            public ushort cmd;
            public ByteReader buffer;

            public SocketData(ushort cmd, ByteReader buffer)
            {
                this.cmd = cmd;
                this.buffer = buffer;
            }
        }

        /// <summary>
        /// 缓存的c#协议
        /// </summary>
        private class CProtoCacheData
        {
            public ushort cmd;
            public byte[] bytes;

            public CProtoCacheData(ushort cmd, byte[] bytes)
            {
                this.cmd = cmd;
                this.bytes = bytes;
            }
        }

        public OnLuaSocketMessage onSocketMessage;                      // LUA协议的监听

        private TcpSocketClient m_gameSocket = null;                    // game socket
        
        /// <summary>
        /// Keyed by command number; RemoveLuaProto looks up entries here.
        /// </summary>
        private Dictionary<ushort, SocketProtoHandlerData> m_protoHandlers;  // 协议与处理集合 

        private List<SocketData> m_listMeassge;

        private List<CProtoCacheData> m_listGameCProtoCache = new List<CProtoCacheData>();    // socket还未创建之前的协议

        public GameNetWork()
        {
            m_listMeassge = new List<SocketData>();
            m_protoHandlers = new Dictionary<ushort, SocketProtoHandlerData>();
        }

        #region public function

        /// <summary>
        /// 是否为联网中
        /// </summary>
        public bool bConnected
        {
            get
            {
                // With no socket the game counts as not connected, so callers need not null-check
                // gameSocket.
                return m_gameSocket == null ? false : m_gameSocket.bConnected;
            }
        }

        /// <summary>
        /// gameSocket
        /// </summary>
        public TcpSocketClient gameSocket
        {
            get { return m_gameSocket; }
        }

        /// <summary>
        /// Shutdown: closes the connection and forgets the Lua listener, whose VM closes with the
        /// modules.
        /// </summary>
        [NoToLua]
        public void Clear()
        {
            Disconnect();
            onSocketMessage = null;
        }

        public void ConnectGame(string ip, int port)
        {
           
            // First call: creates the client, routes its messages to OnMessage and starts
            // connecting.
            if (m_gameSocket == null)
            {
                m_gameSocket = new TcpSocketClient();
                m_gameSocket.strSocketName = ScoketType.Game;
                m_gameSocket.onMessage = OnMessage;
                m_gameSocket.SendConnect(ip, port);
                return;
            }
            else if(m_gameSocket.connectState == TcpSocketClient.ConnectState.OffLine ||
                m_gameSocket.connectState == TcpSocketClient.ConnectState.ConnectFail
                || m_gameSocket.connectState == TcpSocketClient.ConnectState.Disconnect)
            {
                // The old link is torn down and reopened on the same client only from the offline,
                // failed or disconnected states; in any other state, such as a connect in
                // progress, the call is ignored.
                m_gameSocket.DoDisconnect();
                m_gameSocket.SendConnect(ip, port);
                return;
            }
        }

        public void Disconnect()
        {
            if (m_gameSocket != null)
            {
                m_gameSocket.DoDisconnect();
                // Clearing the field makes bConnected false and sends later SendMessage calls to
                // the log branch until ConnectGame runs again.
                m_gameSocket = null;
            }
        }

        #region lua

        public void RemoveLuaProto(ushort cmd, OnLuaSocketMessage handler)
        {
            if (m_protoHandlers.ContainsKey(cmd))
            {
                // An unknown command or a handler not in the list is ignored; List.Remove drops
                // only the first matching delegate, so a handler added twice needs two calls.
                m_protoHandlers[cmd].m_onLuaMessage.Remove(handler);
            }
        }
        #endregion

        public void Update(float curTime, float tick)
        {
            if (m_gameSocket != null)
            {
                // Does nothing while no socket exists.
                m_gameSocket.Update(curTime,tick);
            }
        }

        public void SendMessage(ushort cmd)
        {
            SendMessage(cmd, emptyBytes);
        }

        /// <summary>
        /// 通用发送协议
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="bytes"></param>
        public void SendMessage(ushort cmd, byte[] bytes)
        {
            if (m_gameSocket != null)
            {
                m_gameSocket.SendMessage(cmd, bytes);
            }
            else
            {
                // Without a socket the message is logged with its command number and dropped, not
                // queued.
                Debug.Log("socket is null : " + cmd);
            }
            return;
        }

        #region private 

        private void OnMessage(ushort cmd, ByteReader buffer)
        {
            // With no Lua listener set, incoming messages are discarded.
            if (onSocketMessage != null) onSocketMessage(cmd, buffer);
        }
        #endregion

        #endregion            
    }
}
