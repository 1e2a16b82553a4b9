/*
 * Holds a user-facing description, the time it was created, an optional file name and a technical
 * text built from an exception chain; it is serializable and has a parameterless constructor, so
 * it can be stored inside a log entry.
 */
using System;

namespace SeldaVio.MFR.Items
{
	/// <summary>
	/// Error is a class which lets you specify the error
	/// for the user, and the technical message, intended
	/// for support and in log files.
	/// </summary>
	[Serializable]
	public class Error
	{
		private string mDesc;
		public string Desc
		{
			get { return mDesc; }
			set { mDesc = value; }
		}

		private DateTime mErrorDate;
		public DateTime ErrorDate
		{
			get { return mErrorDate; }
			set { mErrorDate = value; }
		}

		private string mTechnical;
		public string Technical
		{
			get { return mTechnical; }
			set { mTechnical = value; }
		}

		private string mFile;
		public string File
		{
			get { return mFile; }
			set { mFile = value; }
		}

		/// <summary>
		/// Walks the InnerException chain recursively, writing the type, message and stack trace of
		/// each exception followed by a dashed separator; a null exception ends the recursion with
		/// an empty string.
		/// </summary>
		private static string ExceptionToString(Exception ex)
		{
			if(ex == null) 
				return string.Empty;

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("Type: ");
			sb.Append(ex.GetType().ToString());
			sb.Append("\r\n");
			sb.Append("Message: ");
			sb.Append(ex.Message);
			sb.Append("\r\n");
			sb.Append("Stack Trace:\r\n");
			sb.Append(ex.StackTrace);
			sb.Append("\r\n");
			sb.Append("-----\r\n");
			sb.Append(ExceptionToString(ex.InnerException));
			return sb.ToString();
		}

		public Error(string Desc, string FileName, Exception Technical)
		{
			mDesc = Desc; 
			mErrorDate = DateTime.Now;
			mFile = FileName;
			// The exception is turned into text at once, so only its string form is kept and
			// serialized, not the exception object.
			mTechnical = ExceptionToString(Technical);
		}

		public Error(string Desc, Exception Technical) : this(Desc, null, Technical)
		{
		}

		/// <summary>
		/// Passes null for both the file name and the exception, which leaves Technical as an empty
		/// string.
		/// </summary>
		public Error(string Desc) : this(Desc, null)
		{
		}

		public Error()
		{
		}
	}
}
