// Stand-in for UniRx (Reactive Extensions for Unity): the operators FruitSlots calls, built on System.Reactive and FrameLoop.
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        // Runs on the thread pool at once; late subscribers get the cached result.
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function);

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);

        // Each notification is handed to the frame loop's thread.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            Rx.Create<T>(observer => source.Subscribe(
                value => FrameLoop.Post(() => observer.OnNext(value)),
                error => FrameLoop.Post(() => observer.OnError(error)),
                () => FrameLoop.Post(observer.OnCompleted)));

        // On a TException: onError(ex) (a throw from it ends the sequence), then resubscribe after delay, at most retryCount times; then the error goes on.
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount, TimeSpan delay)
            where TException : Exception =>
            Rx.Defer(() =>
            {
                int retries = 0;
                IObservable<T> self = null;
                self = Rx.Catch(source, (TException ex) =>
                {
                    onError(ex);
                    return retries++ < retryCount ? Rx.DelaySubscription(self, delay) : Rx.Throw<T>(ex);
                });
                return self;
            });

        // The coroutine runs on the frame loop; disposing cancels its token and stops it.
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine) =>
            Rx.Create<T>(observer =>
            {
                var cancel = new CancellationTokenSource();
                Coroutine running = null;
                // The coroutine starts at the next FrameLoop.Step, not at Subscribe, as UniRx does
                // when already on the main thread.
                FrameLoop.Post(() =>
                {
                    if (!cancel.IsCancellationRequested)
                        running = FrameLoop.StartCoroutine(coroutine(observer, cancel.Token));
                });
                return () =>
                {
                    cancel.Cancel();
                    if (running != null)
                        running.stopped = true;
                };
            });
    }
}
