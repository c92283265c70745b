/*
 * Turns each subscription to ObservableSend into a queued request that a later Flush sends, tracks
 * by its trx and ends with the matching response or a timeout error. _pendingTrx and _collection
 * are shared with OnReceive and touched only under _lock, while _queue is filled without it.
 * Responses and timeouts are only noticed while Flush runs, so it has to be called repeatedly, and
 * Init must come first because it creates the collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Google.Protobuf;

namespace ZalmeNo.Internal
{
    // Requests go out and are matched with their responses by trx on the thread that calls Flush()
    // (ResponseHolder's Monitor must be entered and exited on one thread); the reader thread only hands responses over.
    public abstract class AxTcpClientRequester<RQ, RS> : AxTcpClient<RQ, RS>
        where RQ : IMessage<RQ>
        where RS : IMessage<RS>, new()
    {
        private class Pending
        {
            public RQ Request;
            public IObserver<RS> Observer;
            public AxTcpClientRequestCollection<RQ, RS>.ResponseHolder Holder;
            public ByteString Trx;
            public long Deadline;
        }

        private readonly ConcurrentQueue<Pending> _queue = new ConcurrentQueue<Pending>();
        private readonly List<Pending> _pending = new List<Pending>();
        /// <summary>
        /// Trx ids that may still be answered; OnReceive and Drop each remove an id, and whichever
        /// does so first decides where the response ends up.
        /// </summary>
        private readonly HashSet<ByteString> _pendingTrx = new HashSet<ByteString>();
        private readonly object _lock = new object();
        private AxTcpClientRequestCollection<RQ, RS> _collection;
        private int _timeoutMs;

        public Action<RS> OnReceiveEvent { get; set; }

        protected abstract AxTcpClientRequestCollection<RQ, RS> CreateRequestCollection();

        protected abstract ByteString GetTrx(RS response);

        protected abstract ByteString GetTrx(RQ request);

        protected abstract void SetTrx(RQ request, ByteString trx);

        public void Init(TcpConfig config, int timeoutMs, log4net.ILog logger)
        {
            Init(config);
            _timeoutMs = timeoutMs;
            log = logger ?? log;
            _collection = CreateRequestCollection();
        }

        protected void CheckAndInsertTrx(RQ request)
        {
            SetTrx(request, InternalUtils.CheckAndGetTrx(GetTrx(request)));
        }

        public IObservable<RS> ObservableSend(RQ request)
        {
            return Observable.Create<RS>(observer =>
            {
                // Nothing is sent here: the request waits for the next Flush, and disposing the
                // subscription does not take it off the queue.
                _queue.Enqueue(new Pending { Request = request, Observer = observer });
                return Disposable.Empty;
            });
        }

        public void Flush()
        {
            var failed = new List<(Pending, Exception)>();
            lock (_lock)
            {
                _collection.Flush(); //purges the holders dropped before, so a resent trx gets a new one
            }

            while (_queue.TryDequeue(out Pending p))
            {
                CheckAndInsertTrx(p.Request);
                p.Trx = GetTrx(p.Request);
                // Example: TickCount64 at 10000 and a 5000 ms timeout give deadline 15000, so a
                // Flush at 15001 with no response fails it; the clock starts at dequeue, not at
                // subscription.
                p.Deadline = Environment.TickCount64 + _timeoutMs;
                p.Holder = _collection.Wait(p.Request);
                lock (_lock)
                {
                    // The trx is registered before Send so that a response which arrives on the
                    // reader thread before Send returns is matched, not handed to OnReceiveEvent.
                    _pendingTrx.Add(p.Trx);
                }

                try
                {
                    Send(p.Request);
                    _pending.Add(p);
                }
                catch (Exception e)
                {
                    // A request that failed to send never enters _pending; its trx and holder are
                    // released and its error is reported after the loop.
                    Drop(p);
                    failed.Add((p, e));
                }
            }

            var done = new List<Pending>();
            lock (_lock)
            {
                _collection.Flush();
                foreach (Pending p in _pending)
                {
                    if (p.Holder.Response != null)
                    {
                        done.Add(p);
                    }
                    else if (Environment.TickCount64 > p.Deadline)
                    {
                        Drop(p);
                        failed.Add((p, new TcpException(ETcpExceptionType.Timeout, $"Request timeout {p.Trx.ToKeyString()}")));
                    }
                }
            }

            _pending.RemoveAll(p => done.Contains(p) || failed.Exists(f => f.Item1 == p));
            // Observers are called only after the lock is released, so OnReceive on the reader
            // thread never waits on their callbacks.
            foreach (Pending p in done)
            {
                p.Observer.OnNext(p.Holder.Response);
                p.Observer.OnCompleted();
            }

            foreach ((Pending p, Exception e) in failed)
            {
                p.Observer.OnError(e);
            }
        }

        private void Drop(Pending p)
        {
            lock (_lock)
            {
                // The holder is removed only if the trx was still pending; if OnReceive took it
                // first, the response already went to the collection.
                if (_pendingTrx.Remove(p.Trx))
                {
                    _collection.Remove(p.Holder);
                }
            }
        }

        protected override void OnReceive(RS response) //Subthread
        {
            lock (_lock)
            {
                ByteString trx = GetTrx(response);
                // A null trx, an unknown one, one dropped by timeout or a second response with the
                // same trx all fall through to OnReceiveEvent.
                if (trx != null && _pendingTrx.Remove(trx))
                {
                    _collection.Result(response);
                    return;
                }
            }

            OnReceiveEvent?.Invoke(response);
        }
    }
}
