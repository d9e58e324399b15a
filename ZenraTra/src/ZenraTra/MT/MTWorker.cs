using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace ZenraTra.MT
{
	/// <summary>
	/// Base of an item waiting to be processed by an MTWorker.
	/// </summary>
	public class MTDelegatedPendingItem
	{
	}

	/// <summary>
	/// Base of an item that an MTWorker has processed.
	/// </summary>
	public class MTDelegatedDoneItem
	{
	}

	/// <summary>
	/// The delegates that process an item and take the processed result.
	/// </summary>
	public class MTDelegator<P, D>
		where P : MTDelegatedPendingItem
		where D : MTDelegatedDoneItem
	{
		/// <summary>turns a pending item into a done item (or null)</summary>
		public delegate D DelegatedItemProcessor(P itemPending);
		/// <summary>takes a done item</summary>
		public delegate void DelegatedItemDone(D itemDone);
	}

	/// <summary>
	/// Threads that take pending items, process them and hand the results on.
	/// </summary>
	public class MTWorker<P, D> : MTDelegator<P, D>
		where P : MTDelegatedPendingItem
		where D : MTDelegatedDoneItem
	{
		/// <summary>
		/// Every field below that threads share is guarded by locking qPending, except cExceptions,
		/// which Interlocked updates.
		/// </summary>
		private DelegatedItemProcessor ipr;
		private DelegatedItemDone dpr;
		private int cThread;
		private Control ctrl;
		private Queue<P> qPending = new Queue<P>();
		private int cInProcess;
		private int cExceptions;
		private int iGeneration;
		private string sName = "MTWorker";

		/// <param name="ipr">processor run on a worker thread</param>
		/// <param name="dpr">takes each non-null result</param>
		/// <param name="cThread">number of threads</param>
		/// <param name="ctrl">control on whose thread dpr runs, or null for the worker thread</param>
		public MTWorker(DelegatedItemProcessor ipr, DelegatedItemDone dpr, int cThread, Control ctrl)
		{
			this.ipr = ipr;
			this.dpr = dpr;
			this.cThread = cThread;
			this.ctrl = ctrl;
		}

		/// <summary>
		/// Name given to the threads.
		/// </summary>
		public string Name
		{
			get { return sName; }
			set { sName = value; }
		}

		/// <summary>
		/// Exceptions thrown by the processor or the done delegate.
		/// </summary>
		public int ProcessingExceptions
		{
			get { return cExceptions; }
		}

		/// <summary>
		/// Starts the threads.
		/// </summary>
		public void Start()
		{
			int iGen;
			lock (qPending)
			{
				// Raising the generation makes any threads of an earlier Start return once they
				// are woken, instead of taking items meant for this run.
				iGen = ++iGeneration;
			}
			for (int i = 0; i < cThread; i++)
			{
				Thread thrd = new Thread(() => Run(iGen));
				thrd.IsBackground = true;
				thrd.Name = string.Format("{0} {1}", Name, i);
				thrd.Start();
			}
		}

		/// <summary>
		/// Queues an item for processing.
		/// </summary>
		public void PutPending(P itemPending)
		{
			lock (qPending)
			{
				qPending.Enqueue(itemPending);
				Monitor.Pulse(qPending);
			}
		}

		/// <returns>true when nothing is pending and nothing is in process</returns>
		public bool Exhausted()
		{
			return PendingAndInProcessCount() == 0;
		}

		/// <returns>items pending and in process</returns>
		public int PendingAndInProcessCount()
		{
			lock (qPending)
			{
				return qPending.Count + cInProcess;
			}
		}

		/// <summary>
		/// Drops what is pending and lets the threads end.
		/// </summary>
		public void Stop()
		{
			lock (qPending)
			{
				// Waiting threads wake, see a newer generation and return. Items already in
				// process still finish and still reach dpr.
				iGeneration++;
				qPending.Clear();
				Monitor.PulseAll(qPending);
			}
		}

		private void Run(int iGen)
		{
			while (true)
			{
				P itemPending;
				lock (qPending)
				{
					// The loop re-checks after each wake-up, because a pulse can come for a newer
					// generation or for an item another thread has already taken.
					while (iGen == iGeneration && qPending.Count == 0)
					{
						Monitor.Wait(qPending);
					}
					if (iGen != iGeneration)
					{
						return;
					}
					itemPending = qPending.Dequeue();
					// The count is raised under the same lock as the dequeue, so Exhausted never
					// sees zero while an item is between the queue and the processor.
					cInProcess++;
				}
				try
				{
					D itemDone = ipr(itemPending);
					// A null result is dropped and dpr is not called for it.
					if (itemDone != null)
					{
						if (ctrl != null)
						{
							// With a control, Done runs later on its thread. By then cInProcess
							// may already be lowered, so Exhausted can be true before the last dpr
							// call.
							ctrl.BeginInvoke(new Action<D>(Done), itemDone);
						}
						else
						{
							Done(itemDone);
						}
					}
				}
				catch (Exception)
				{
					// A failing item is only counted; the thread goes on with the next one.
					Interlocked.Increment(ref cExceptions);
				}
				finally
				{
					lock (qPending)
					{
						cInProcess--;
					}
				}
			}
		}

		private void Done(D itemDone)
		{
			try
			{
				dpr(itemDone);
			}
			catch (Exception)
			{
				// Done can run on the control's thread, outside the lock, so the count is raised
				// with Interlocked.
				Interlocked.Increment(ref cExceptions);
			}
		}
	}
}
