using System;

namespace SeldaVio.MFR.Apply
{
	/// <summary>
	/// The result of checking an item's final preview values; None when there is no error.
	/// </summary>
	public struct FilterError
	{
		public static readonly FilterError None = new FilterError();

		private bool mIsError;
		private string mMessage;
		public readonly Exception Exception;

		public FilterError(string Message, Exception Exception)
		{
			mIsError = true;
			mMessage = Message;
			this.Exception = Exception;
		}

		public bool IsError
		{
			get { return mIsError; }
		}

		public string Message
		{
			get { return mMessage; }
			set { mMessage = value; }
		}
	}
}
