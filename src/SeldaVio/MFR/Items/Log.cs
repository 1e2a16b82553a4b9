/*
 * A log records its creation time and a list of LogDataEntry items. Save writes the log as XML
 * into the configured log folder under a timestamp name and then deletes old logs. FromFile reads
 * a log back, GetText renders it as readable text, and Undo reverts each entry and refills the
 * current RenameItemList with the entries' items.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace SeldaVio.MFR.Items
{
	/// <summary>
	/// Summary description for Log.
	/// </summary>
	/// 
	[Serializable]
	public class Log
	{
		public const string BR = "\r\n";
		public const string LOG_FILE_EXT = "mfrlog";

		public DateTime DateTime;
		/// <summary>
		/// XmlArrayItem tells XmlSerializer what element type the untyped ArrayList holds, so
		/// entries can be written and read back.
		/// </summary>
		[XmlArrayItem(typeof(LogDataEntry))]
		public ArrayList LogData;

		public Log()
		{
			DateTime = System.DateTime.Now;
			LogData = new ArrayList();
		}

		public void AddEntry(LogDataEntry lde)
		{
			LogData.Add(lde);
		}

		#region File Operations
		public static bool IsLogFolderExist()
		{
			return Directory.Exists(Context.Current.LogPath);
		}

		public static void TrimLogCount(int MaxLogs)
		{
			if(MaxLogs == int.MaxValue)
				return; // unlimited

			DirectoryInfo di = new DirectoryInfo(Context.Current.LogPath);
			FileInfo[] logfiles = di.GetFiles("*." + LOG_FILE_EXT);

			// Sorting newest first by creation time leaves the oldest files at indices MaxLogs and
			// above; with MaxLogs 3 and 5 files, the two oldest are deleted.
			if(logfiles.Length < MaxLogs)
				return; // no extra logs

			Array.Sort(logfiles, new FileInfoDateComparer());

			// delete extra
			for(int i = MaxLogs; i < logfiles.Length; i++)
			{
				logfiles[i].Delete();
			}
		}

		public void Save()
		{
			// log number limiation check
			int loglimit = Context.Current.LogLimit;
			// A limit of zero or below turns logging off, so no file is written.
			if(loglimit <= 0)
				return;

			// name of file to save to
			string name = DateTime.Now.ToString("yyyyMMddHHmmss") + "." + LOG_FILE_EXT;
			string path = System.IO.Path.Combine(Context.Current.LogPath, name);

			// folder exists?
			if(!Log.IsLogFolderExist())
			{
				Directory.CreateDirectory(Context.Current.LogPath);
			}

			TextWriter tw = new StreamWriter(path);
			XmlSerializer xmls = new XmlSerializer(typeof(Log));
			try
			{
				xmls.Serialize(tw, this);
			}
			finally
			{
				tw.Close();
			}
	
			// log number limiation
			TrimLogCount(loglimit);
		}

		public static Log FromFile(string FullPath)
		{
			XmlSerializer xmls = new XmlSerializer(typeof(Log));
			TextReader tr = new StreamReader(FullPath);
			try
			{
				return (Log)xmls.Deserialize(tr);
			}
			finally
			{
				tr.Close();
			}
		}
		#endregion

		public string GetText()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Log Date: " + DateTime.ToString());
			sb.Append(BR); sb.Append(BR);
			sb.Append("Processed " + LogData.Count.ToString() + " Items");
			sb.Append(BR); sb.Append(BR);
			foreach(LogDataEntry lde in LogData)
			{
				lde.GetText(sb);
			}
			return sb.ToString();
		}

		public void Undo()
		{
			RenameItemList rl = Context.Current.RenameItemList;
			// Clearing first means that, after the loop, the list holds exactly the logged items,
			// each already reverted.
			rl.Clear();

			foreach(LogDataEntry lde in LogData)
			{
				lde.Undo();
				rl.Add(lde.RenameItem);
			}
		}
	}

	/// <summary>
	/// Summary description for FileInfoDateComparer.
	/// </summary>
	class FileInfoDateComparer : IComparer
	{
		public FileInfoDateComparer()
		{
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			// The comparison result is negated, so files are ordered by creation time descending,
			// newest first.
			return -System.DateTime.Compare(((FileInfo)x).CreationTime, ((FileInfo)y).CreationTime);
		}

		#endregion
	}
}
