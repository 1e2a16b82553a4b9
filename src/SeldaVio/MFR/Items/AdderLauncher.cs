using System;
using System.Threading;

namespace SeldaVio.MFR.Items
{
	public class AdderLauncher
	{
		public AdderLauncher()
		{
		}

		Adder mAdder;
		string[] mPaths;
		Thread mThread;
		Exception mException;
		string mExceptionOnPath;

		/// <summary>
		/// Starts adding
		/// </summary>
		public void StartAdd(Adder Adder, string[] Paths)
		{
			mAdder = Adder;
			mPaths = Paths;

			mThread = new Thread(new ThreadStart(AddThreadStart));
			mThread.Priority = ThreadPriority.Highest;
			mThread.Start();
			// Waits up to 200 ms, returning early if the whole add finishes first.
			mThread.Join(200); // wait some time for the thread to load
		}

		private void AddThreadStart() 
		{
			try
			{
				string curPath = null;
				try
				{
					foreach(string s in mPaths)
					{
						curPath = s;
						mAdder.AddPath(s);
					}
				}
				catch(Exception ex)
				{
					// The first failure skips the remaining paths. The exception and its path are
					// kept for the caller to read after the thread ends.
					mException = ex;
					mExceptionOnPath = curPath;
				}
			}
			catch(ThreadAbortException)
			{
				// Lets Stop end the thread without the abort propagating further.
				Thread.ResetAbort();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance of AdderLauncher is
		/// currently adding
		/// </summary>
		public bool Adding
		{
			// StartAdd must have been called first. A thread waiting on a lock still reads as
			// adding.
			get { return mThread.IsAlive; }
		}

		/// <summary>
		/// forces the lancher to stop adding
		/// </summary>
		public void Stop()
		{
			mThread.Abort();
		}

		/// <summary>
		/// Returns the current Adder object
		/// </summary>
		public Adder Adder
		{
			get { return mAdder; }
		}

		public Exception Exception
		{
			get{ return mException; }
		}

		public string ExceptionOnPath
		{
			get { return mExceptionOnPath; }
		}

		public int AddedCount
		{
			get { return mAdder.AddedCount; }
		}

		public int ScannedCount
		{
			get { return mAdder.ScannedCount; }
		}

		public string LastAdded
		{
			get { return mAdder.LastAdded; }
		}
	}
}
