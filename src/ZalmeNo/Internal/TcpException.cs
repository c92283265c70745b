/*
 * Exception types for the TCP layer: one with an ETcpExceptionType, one with a fixed message for
 * disconnects, one keeping a PResult and its inner cause, and one keeping a game status.
 */
using System;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace ZalmeNo.Internal
{
    public enum ETcpExceptionType
    {
        Connect,
        RequestIsNull,
        ResponseIsNull,
        Timeout
    }

    public class TcpException : Exception
    {
        public ETcpExceptionType Type { get; }

        /// <summary>
        /// This constructor leaves Type at its default, the first member, Connect.
        /// </summary>
        public TcpException(string message) : base(message)
        {
        }

        public TcpException(ETcpExceptionType type, string message) : base(message)
        {
            Type = type;
        }
    }

    public class DisconnectException : Exception
    {
        public DisconnectException() : base("Disconnected")
        {
        }
    }

    public class ConnectionException : Exception
    {
        public PResult Result { get; }

        /// <summary>
        /// The message holds the PResult as text and the cause is kept as InnerException.
        /// </summary>
        public ConnectionException(PResult result, Exception inner) : base($"Connection {result}", inner)
        {
            Result = result;
        }
    }

    public class GameTcpException<TStatus> : Exception
    {
        public TStatus Status { get; }

        /// <summary>
        /// The status is put before the description, so status A with description "b" gives the
        /// message "A: b".
        /// </summary>
        public GameTcpException(TStatus status, string description) : base($"{status}: {description}")
        {
            Status = status;
        }
    }
}
