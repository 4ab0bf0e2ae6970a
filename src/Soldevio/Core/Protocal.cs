/*
 * Fixed command numbers 101 to 104 for connection events: connect, abnormal drop, normal
 * disconnect and connect timeout.
 */
using System;
namespace Soldevio.Core
{
    public class Protocal
    {
        public const ushort Connect = 101;     //连接服务器
        public const ushort Exception = 102;     //异常掉线
        public const ushort Disconnect = 103;     //正常DisConnect
        public const ushort ConnectTimeOut = 104;     //连接服务器超时
    }
}
