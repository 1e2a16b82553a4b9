using System;
using System.IO;
using System.Linq;
using System.Threading;
using SeldaVio.MFR;
using SeldaVio.MFR.Filters;
using SeldaVio.MFR.Items;
using Xunit;

// The tests share Context.Current and the data folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaVio.MFR.Tests
{
    /// <summary>
    /// A new Context and a temporary folder holding the given files. Dispose deletes the folder
    /// and the undo logs saved since.
    /// </summary>
    public class TempFolder : IDisposable
    {
        public readonly string Path;
        private readonly string[] mLogsBefore;

        public TempFolder(params string[] Files)
        {
            Context.Init();
            mLogsBefore = Logs();
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mfrtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            foreach (string f in Files)
            {
                string full = this[f];
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
                File.WriteAllText(full, f);
            }
        }

        public string this[string Name]
        {
            get { return System.IO.Path.Combine(Path, Name); }
        }

        /// <summary>
        /// Adds the files to Context.Current.RenameItemList, in this order.
        /// </summary>
        public void AddItems(params string[] Files)
        {
            foreach (string f in Files)
            {
                Context.Current.RenameItemList.Add(Path, f, false);
            }
        }

        public static FilterInfoAttribute LettersCaseInfo()
        {
            return Array.Find(new FilterGroups().GetAllFilters(), f => f.Name == "Letters Case");
        }

        /// <summary>
        /// Adds Letters Case to the applied filters as the program does, with the given case.
        /// </summary>
        public static LettersCaseFilter AddLettersCase(LettersCaseFilter.CaseType Case)
        {
            LettersCaseFilter filter = (LettersCaseFilter)Context.Current.AppliedFilters.Add(LettersCaseInfo());
            filter.Case = Case;
            return filter;
        }

        /// <summary>
        /// Runs the preview (or the pre-apply calculation) and waits for it.
        /// </summary>
        public static void Calc(bool Preview)
        {
            Context.Current.RenameItemList.StartCalcPreview(Preview);
            Context.Current.RenameItemList.WaitForCalc(Timeout.Infinite);
        }

        /// <summary>
        /// Runs the action and returns what it wrote to standard output and standard error.
        /// </summary>
        public static string CaptureConsole(Action Run)
        {
            StringWriter sw = new StringWriter();
            TextWriter oldOut = Console.Out, oldErr = Console.Error;
            Console.SetOut(sw);
            Console.SetError(sw);
            try
            {
                Run();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
            }
            return sw.ToString();
        }

        public static string PreviewPath(RenameItem ri)
        {
            return (string)ri.GetPropStatus("Basic", "FullPath").GetValue(true);
        }

        /// <summary>
        /// The undo log saved last in the data folder.
        /// </summary>
        public static string NewestLog()
        {
            return new DirectoryInfo(Context.Current.LogPath).GetFiles("*.mfrlog")
                .OrderByDescending(f => f.LastWriteTimeUtc).First().FullName;
        }

        public string[] FileNames()
        {
            string[] names = Array.ConvertAll(Directory.GetFileSystemEntries(Path), System.IO.Path.GetFileName);
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        private static string[] Logs()
        {
            return Directory.Exists(Context.Current.LogPath) ? Directory.GetFiles(Context.Current.LogPath) : new string[0];
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
            foreach (string log in Logs().Except(mLogsBefore))
            {
                File.Delete(log);
            }
        }
    }
}
