/*
 * Contract for a TCP request client: setup and connection, sending through ObservableSend and
 * Flush, and a callback for received responses.
 */
using System;

namespace ZalmeNo.Internal
{
    public interface ITcpClient<RQ, RS>
    {
        Action<RS> OnReceiveEvent { get; set; }

        bool Connected { get; }

        void Init(TcpConfig config, int timeoutMs, log4net.ILog log);

        void CreateClient();

        void Connect();

        void Disconnect();

        void Flush();

        IObservable<RS> ObservableSend(RQ request);
    }
}
