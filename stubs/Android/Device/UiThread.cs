// Part of the Android stand-in's device runtime: the main (UI) thread of Android's Looper, as one thread with a
// SynchronizationContext, so callbacks, input, await continuations, RunOnUiThread and View.Post all run on it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AndroidDevice
{
	/// <summary>The app's main thread: runs queued work one item at a time and knows when it has none.</summary>
	public sealed class UiThread : SynchronizationContext
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly Thread thread;
		int pending;
		int operations;
		long posts;

		public UiThread()
		{
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public bool IsCurrent => Thread.CurrentThread == thread;

		/// <summary>Nothing queued or running, and no async void method of the app still in flight.</summary>
		internal bool Quiet => Volatile.Read(ref pending) == 0 && Volatile.Read(ref operations) == 0;

		internal long Posts => Interlocked.Read(ref posts);

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
					// A layout the work asked for runs before the next message, as Android's traversal does.
					Device.LayoutPass();
				}
				catch (Exception e)
				{
					Device.Crash(e);
				}
				finally
				{
					Interlocked.Decrement(ref pending);
				}
			}
		}

		/// <summary>Queues work for the main thread (Handler.post).</summary>
		public void Enqueue(Action action)
		{
			Interlocked.Increment(ref pending);
			Interlocked.Increment(ref posts);
			try
			{
				queue.Add(action);
			}
			catch (InvalidOperationException)
			{
				Interlocked.Decrement(ref pending);
			}
		}

		/// <summary>Runs work on the main thread and waits for it; its exception is thrown here.</summary>
		public void Invoke(Action action) => Invoke(action, Timeout.InfiniteTimeSpan);

		/// <summary>As Invoke, but false when the main thread did not get to it in time (it stays queued).</summary>
		public bool Invoke(Action action, TimeSpan timeout)
		{
			if (IsCurrent)
			{
				action();
				return true;
			}
			Exception error = null;
			var done = new ManualResetEventSlim();
			Enqueue(() =>
			{
				try { action(); }
				catch (Exception e) { error = e; }
				finally { done.Set(); }
			});
			if (!done.Wait(timeout))
				return false;
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			return true;
		}

		public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

		public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

		public override void OperationStarted() => Interlocked.Increment(ref operations);

		public override void OperationCompleted() => Interlocked.Decrement(ref operations);

		public override SynchronizationContext CreateCopy() => this;

		internal void Stop() => queue.CompleteAdding();
	}
}
