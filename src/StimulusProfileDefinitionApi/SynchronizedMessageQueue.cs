using System;
using System.Collections.Generic;
using System.Threading;

namespace NationalInstruments.VeriStand.StimulusProfileDefinitionApi
{
	/// <summary>
	/// Implements a thread-safe message queue.
	/// </summary>
	/// <typeparam name="T">The type of object being enqueued.</typeparam>
	internal class SynchronizedMessageQueue<T>
	{
		private Queue<T> messageQueue; // A queue of messages.
		/// <summary>
		/// Messages are read from here first; the constructor's collection is served before
		/// anything posted.
		/// </summary>
		private Queue<T> waitQueue; // A queue for preloading messages for waiting threads.
		private EventWaitHandle notifier; // Used to signal to waiting threads that a message is available.
		private object syncRoot; // Used to lock critical sections to e.g. prevent races.

		/// <summary>
		/// Default constructor.
		/// </summary>
		internal SynchronizedMessageQueue()
		{
			messageQueue = new Queue<T>();
			waitQueue = new Queue<T>();
			// Manual reset: the event stays set until a reader drains messageQueue, so one Set
			// serves all messages posted up to that point.
			notifier = new EventWaitHandle(false, EventResetMode.ManualReset);
			syncRoot = new object();
		}

		/// <summary>
		/// Parameterized constructor.
		/// </summary>
		/// <param name="collection">Preloads messages to be read by waiting threads.</param>
		internal SynchronizedMessageQueue(IEnumerable<T> collection) : this()
		{
			waitQueue = new Queue<T>(collection);
		}

		/// <summary>
		/// Posts a message to the queue.
		/// </summary>
		/// <param name="Message">The message to be posted.</param>
		internal void PostMessage(T Message)
		{
			lock (syncRoot)
			{
				messageQueue.Enqueue(Message);
				notifier.Set();
			}
		}

		/// <summary>
		/// Reads a message from the queue.
		/// </summary>
		/// <param name="Timeout">Time to wait until a message is available, in milliseconds.</param>
		/// <param name="Message">Receives the next message.</param>
		/// <returns>Whether a time-out occurred while waiting for a message.</returns>
		internal bool ReadMessage(int Timeout, out T Message)
		{
			bool timedout; // Did we time out waiting for a message?

			lock (syncRoot)
			{
				// Messages already moved here are returned without waiting.
				if (waitQueue.Count > 0)
				{
					Message = waitQueue.Dequeue();
					return false;
				}
			}

			// Several readers can wake on one signal; the one that gets the lock second may find
			// both queues empty, and then waits for the next message.
			if (!(timedout = !notifier.WaitOne(Timeout)))
			{
				bool taken;
				// One of the threads was signalled that a message is available.
				lock (syncRoot)
				{
					// Stream from the message queue to the wait queue.
					while (messageQueue.Count > 0) waitQueue.Enqueue(messageQueue.Dequeue());
					taken = waitQueue.Count > 0;
					Message = taken ? waitQueue.Dequeue() : default(T);
					// Reset happens inside the lock after draining, so a post made during the
					// drain is picked up in this batch.
					notifier.Reset();
				}
				if (!taken)
					return ReadMessage(Timeout, out Message);
			}
			else
				// Timed out while waiting for a message.
				throw new TimeoutException();
			return timedout;
		}

		/// <summary>
		/// Overload for blocking message queue reads.
		/// </summary>
		/// <param name="Message">The next message.</param>
		internal void ReadMessage(out T Message)
		{
			// -1 means wait with no time limit.
			ReadMessage(-1, out Message);
		}

		/// <summary>
		/// Resets the message queue to empty.
		/// </summary>
		internal void Reset()
		{
			lock (syncRoot)
			{
				waitQueue.Clear();
				messageQueue.Clear();
				notifier.Reset();
			}
		}

		/// <summary>
		/// Closes the message queue, releasing any system resources held.
		/// </summary>
		internal void Close()
		{
			// Later reads or posts use the closed handle and throw.
			notifier.Close();
		}
	}
}
