/*
 * Adds ObserveOnDispatcher overloads that move an observable's notifications onto the dispatcher
 * from DispatcherScheduler.Current. Either overload may be given a priority. The dispatcher is
 * wrapped in a DispatcherSynchronizationContext and passed to Rx's synchronization-context
 * ObserveOn.
 */
using System;
using System.Reactive.Concurrency;
using System.Windows.Threading;

namespace FenbeDor.IVUS.Client.Extensions.Reactive
{
	public static class DispatcherObservableExtension
	{
		private static IObservable<TSource> ObserveOn_<TSource>(IObservable<TSource> source, Dispatcher dispatcher, DispatcherPriority priority)
		{
			// The priority goes to the context and sets how each notification is queued on the
			// dispatcher.
			return System.Reactive.Concurrency.Synchronization.ObserveOn(source, new DispatcherSynchronizationContext(dispatcher, priority));
		}
		private static IObservable<TSource> ObserveOn_<TSource>(IObservable<TSource> source, Dispatcher dispatcher)
		{
			return System.Reactive.Concurrency.Synchronization.ObserveOn(source, new DispatcherSynchronizationContext(dispatcher));
		}
		public static IObservable<TSource> ObserveOnDispatcher<TSource>(this IObservable<TSource> source)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			// The current dispatcher is captured when this is called, so call it on the thread
			// whose dispatcher should receive the notifications.
			return ObserveOn_<TSource>(source, DispatcherScheduler.Current.Dispatcher);
		}
		public static IObservable<TSource> ObserveOnDispatcher<TSource>(this IObservable<TSource> source, DispatcherPriority priority)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			return ObserveOn_<TSource>(source, DispatcherScheduler.Current.Dispatcher, priority);
		}
	}
}
