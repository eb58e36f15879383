/*
 * Supplies a control connection with a fixed host, port and login: CreateTransport opens a direct
 * TCP session from these stored values, and each message passed to OnNewMessage is forwarded to
 * NewMessage subscribers.
 */
using System;
using System.Net;
using JetBrains.Annotations;

namespace TelreRex
{
    /// <summary>
    /// 超级控制连接
    /// </summary>
    internal class SuperControlConnection : ControlConnection
    {
        public event EventHandler<TelreRexMessage> NewMessage;
        /// <summary>
        /// 主机IP
        /// </summary>
        public string Host { get; }

        /// <summary>
        /// 主机端口
        /// </summary>
        public ushort Port { get; }

        private NetworkCredential Credential { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="host">主机IP地址</param>
        /// <param name="port">主机端口</param>
        /// <param name="credential">登录信息</param>
        public SuperControlConnection([NotNull] string host, ushort port, [NotNull] NetworkCredential credential)
        {
            // A null host or credential fails here, so the stored values later handed to the
            // transport are never null; the port is not range-checked, so zero is accepted.
            Host = host ?? throw new ArgumentNullException(nameof(host));
            Port = port;
            Credential = credential ?? throw new ArgumentNullException(nameof(credential));
        }

        internal override ITransport CreateTransport()
        {
            return new DirectConnectedTcpSession(Host, Port, GetCredential());
        }

        internal override NetworkCredential GetCredential()
        {
            return Credential;
        }

        internal override void OnNewMessage(TelreRexMessage message)
        {
            // With no subscribers, the null-conditional call drops the message silently.
            NewMessage?.Invoke(this, message);
        }
    }
}
