/*
 * Pairs asynchronous responses with waiting requests by a transaction id, taken from each message
 * through the trxRequest and trxResponse delegates, which must be set before use. Wait registers a
 * ResponseHolder and Result queues responses. Flush delivers queued responses to their holders and
 * drops purged ones.
 */
using System.Collections.Generic;
using System.Threading;
using Google.Protobuf;

namespace ZalmeNo.Internal
{
    public class AxTcpClientRequestCollection<RQ, RS>
        where RQ : IMessage<RQ>
        where RS : IMessage<RS>, new()
    {
        public delegate ByteString DTrxRequest(RQ request);

        public DTrxRequest trxRequest;

        public delegate ByteString DTrxResponse(RS response);

        public DTrxResponse trxResponse;

        /// <summary>
        /// Keyed by ByteString, which compares by content, so equal ids from different message
        /// instances match.
        /// </summary>
        private readonly Dictionary<ByteString, ResponseHolder> _responseWaiter =
            new Dictionary<ByteString, ResponseHolder>();

        private Queue<ByteString> _purgeQueue = new Queue<ByteString>();
        private Queue<RS> _responseQueue = new Queue<RS>();

        public ResponseHolder Wait(RQ request)
        {
            ByteString trx = trxRequest(request);
            // A second Wait for the same id returns the existing holder instead of adding a
            // duplicate.
            if (_responseWaiter.TryGetValue(trx, out var wControl))
            {
                return wControl;
            }

            ResponseHolder nControl = new ResponseHolder(trx);
            _responseWaiter.Add(trx, nControl);

            return nControl;
        }

        public void Result(RS response)
        {
            trxResponse(response);
            _responseQueue.Enqueue(response);
        }

        public void Remove(ResponseHolder holder)
        {
            holder.Unlock();
            _purgeQueue.Enqueue(holder.Trx);
        }

        public void Flush()
        {
            while (_responseQueue.Count > 0)
            {
                RS res = _responseQueue.Dequeue();
                ByteString trxId = trxResponse(res);
                // Responses with no waiter, or whose waiter was removed, are discarded.
                if (!_responseWaiter.ContainsKey(trxId) || _purgeQueue.Contains(trxId))
                {
                    continue;
                }

                _responseWaiter[trxId].SetResponse(res);
                _responseWaiter.Remove(trxId);
            }

            // Purged ids are removed only after the response pass, so a removed holder cannot
            // receive a late response in the same Flush.
            while (_purgeQueue.Count > 0)
            {
                ByteString trxId = _purgeQueue.Dequeue();
                _responseWaiter.Remove(trxId);
            }
        }

        public class ResponseHolder
        {
            public ByteString Trx { get; }

            public RS Response { get; private set; }

            public object lockObject = new object();

            public ResponseHolder(ByteString trx)
            {
                Trx = trx;
                // The constructing thread holds the monitor. Because Monitor.Exit succeeds only on
                // the thread that entered, SetResponse and Remove must run on that same thread.
                Lock();
            }

            public void SetResponse(RS response)
            {
                Response = response;
                Unlock();
            }

            public void Lock()
            {
                Monitor.Enter(lockObject);
            }

            public void Unlock()
            {
                Monitor.Exit(lockObject);
            }
        }
    }
}
