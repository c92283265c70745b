/*
 * Answers game requests in the same process instead of over a socket. A request is queued only
 * when someone subscribes to ObservableSend, and it gets its answer only when Flush runs. Flush
 * hands each request to the round logic with the current game time in milliseconds, completes its
 * observer, and then lets the logic emit one unsolicited push through OnReceiveEvent. Init must
 * run before Flush, since it creates the logic.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using UnityEngine;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace SolreTec.Common.Internal.LocalServer
{
    // The game server in-process (GameClient's _enableDebugLogicServer): answers with FruitSlotsServerLogic on the frame loop's clock,
    // requests and rounds alike on Flush().
    public class GameTcpClientLocal : ITcpClient<PClientRequest, PClientResponse>
    {
        /// <summary>
        /// Each request is paired with the observer that subscribed for it; the concurrent queue
        /// lets subscriptions enqueue from any thread while Flush drains it.
        /// </summary>
        private readonly ConcurrentQueue<(PClientRequest, IObserver<PClientResponse>)> _requests =
            new ConcurrentQueue<(PClientRequest, IObserver<PClientResponse>)>();
        private FruitSlotsServerLogic _logic;

        public Action<PClientResponse> OnReceiveEvent { get; set; }

        public bool Connected { get; private set; }

        /// <summary>
        /// Game time in whole milliseconds: Time.time 2.5 s gives 2500.
        /// </summary>
        private static long Now => (long)(Time.time * 1000);

        public void Init(TcpConfig config, int timeoutMs, log4net.ILog log)
        {
            // The config, timeout and log are ignored; the round length goes in as milliseconds,
            // seconds × 1000 as a long.
            _logic = new FruitSlotsServerLogic(Cfg.RoundSeconds * 1000L, Cfg.StartBalance);
        }

        public void CreateClient()
        {
        }

        public void Connect()
        {
            Connected = true;
        }

        public void Disconnect()
        {
            Connected = false;
        }

        public IObservable<PClientResponse> ObservableSend(PClientRequest request)
        {
            // Cold: nothing is queued until a subscription, and each subscription queues the
            // request again. Disposing the subscription leaves the entry queued, so the observer
            // is still called.
            return Observable.Create<PClientResponse>(observer =>
            {
                _requests.Enqueue((request, observer));
                return Disposable.Empty;
            });
        }

        public void Flush()
        {
            while (_requests.TryDequeue(out var item))
            {
                // Requests are answered in arrival order, one response and then completion per
                // observer.
                item.Item2.OnNext(_logic.Handle(item.Item1, Now));
                item.Item2.OnCompleted();
            }

            // Checked once per Flush, after the requests; null means there is nothing to push.
            PClientResponse push = _logic.Update(Now);
            if (push != null)
            {
                OnReceiveEvent?.Invoke(push);
            }
        }
    }
}
