/*
 * Parses the command line and then takes one of two paths. With -undo it undoes a saved log and
 * applies the shared rename list. Otherwise it builds the applied-filter list from a preset and
 * -filter titles, and can save these as a preset. It then adds the paths on a background launcher,
 * polling until it finishes, sorts the items and computes the preview. It prints one tab-separated
 * line per item and a summary, and can write a batch file or name list, or apply and log. All
 * state lives in Context.Current, so Context.Init must run before Run and EndSession after it.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

using SeldaVio.MFR.Filters;
using SeldaVio.MFR.Items;
using SeldaVio.MFR.Presets;
using SeldaVio.MFR.Props;
using SeldaVio.MFR.Sort;

namespace SeldaVio.MFR
{
    /// <summary>
    /// The command-line start: adds the paths, previews the applied filters on them and, when
    /// asked, renames, writes a batch file or a name list, or undoes a log.
    /// </summary>
    public class Program
    {
        private const string cUsage =
            "Usage: mono Mfr.exe [-preset NAME] [-filter TITLE]... [-save NAME] [-apply | -batch FILE | -names FILE] PATH...\n" +
            "       mono Mfr.exe -undo LOGFILE";

        public static int Main(string[] args)
        {
            // Init runs outside the try, so if it throws, the exception is not turned into exit
            // code 1 and EndSession is not called.
            Context.Init();
            try
            {
                return Run(args);
            }
            catch (Exception ex)
            {
                // Any exception from Run is reduced to its message with exit code 1; the finally
                // still ends the session.
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                Context.Current.EndSession();
            }
        }

        private static int Usage()
        {
            Console.Error.WriteLine(cUsage);
            return 1;
        }

        private static int Run(string[] args)
        {
            Context ctx = Context.Current;
            string presetName = null, saveName = null, batchFile = null, namesFile = null, undoFile = null;
            bool apply = false;
            ArrayList titles = new ArrayList();
            ArrayList paths = new ArrayList();

            // Only -apply takes no value. Any other argument starting with "-" consumes the next
            // one, so "-filter -apply" reads "-apply" as a filter title. Arguments without "-" are
            // paths, wherever they appear.
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg == "-apply")
                {
                    apply = true;
                    continue;
                }
                if (!arg.StartsWith("-"))
                {
                    paths.Add(arg);
                    continue;
                }
                // An option given as the last argument has no value, which is a usage error.
                if (i + 1 == args.Length)
                {
                    return Usage();
                }
                // The pre-increment skips the value so the loop does not take it as a path.
                string value = args[++i];
                switch (arg)
                {
                    case "-preset": presetName = value; break;
                    case "-filter": titles.Add(value); break;
                    case "-save": saveName = value; break;
                    case "-batch": batchFile = value; break;
                    case "-names": namesFile = value; break;
                    case "-undo": undoFile = value; break;
                    default: return Usage();
                }
            }

            // -undo overrides every other option; paths, filters and -apply are ignored, and the
            // exit code comes from ApplyAndLog's error count.
            if (undoFile != null)
            {
                Log.FromFile(undoFile).Undo();
                return ApplyAndLog(ctx.RenameItemList);
            }
            if (paths.Count == 0)
            {
                return Usage();
            }

            // The third argument is the IsPreview flag read at output time, so the default output
            // is the original full path, a tab, then the new full path.
            HeaderList headers = new HeaderList();
            headers.Add(new Header("Basic", "FullPath", false));
            headers.Add(new Header("Basic", "FullPath", true));
            // An empty sort list leaves the items in the order they were added.
            SortFieldInfoList sortFields = new SortFieldInfoList();

            if (presetName != null)
            {
                Preset preset = new Preset(GetPresetPath(presetName));
                preset.Load();
                // Preset filters go into the shared list first; -filter titles are appended after
                // them.
                ctx.AppliedFilters.AddRange(preset.FilterList);
                // A preset without headers or sort fields keeps the defaults above.
                if (preset.Headers != null) headers = preset.Headers;
                if (preset.SortFields != null) sortFields = preset.SortFields;
            }

            FilterInfoAttribute[] filters = new FilterGroups().GetAllFilters();
            foreach (string title in titles)
            {
                // Titles must equal a filter's Name exactly, case included; Array.Find takes the
                // first match.
                FilterInfoAttribute fi = Array.Find(filters, f => f.Name == title);
                // An unknown title lists every filter name and exits 1 before any preset is saved
                // or path is added.
                if (fi == null)
                {
                    Console.Error.WriteLine("Unknown filter '{0}'. The filters are:", title);
                    foreach (FilterInfoAttribute f in filters)
                    {
                        Console.Error.WriteLine("  " + f.Name);
                    }
                    return 1;
                }
                // Giving the same title twice adds a second instance, which the tests show gets a
                // numbered instance name.
                ctx.AppliedFilters.Add(fi);
            }

            // The saved preset holds both preset and command-line filters. It is written before
            // the paths are added, so it exists even if adding fails.
            if (saveName != null)
            {
                Preset preset = new Preset();
                preset.FilterList.AddRange(ctx.AppliedFilters);
                preset.Headers = headers;
                preset.SortFields = sortFields;
                Directory.CreateDirectory(ctx.PresetPath);
                preset.Save(GetPresetPath(saveName));
            }

            Adder adder = new Adder(null, null);
            AdderLauncher launcher = new AdderLauncher();
            // StartAdd runs the adding on a worker; Adding is polled every 50 ms until it ends.
            launcher.StartAdd(adder, (string[])paths.ToArray(typeof(string)));
            while (launcher.Adding)
            {
                Thread.Sleep(50);
            }
            if (launcher.Exception != null)
            {
                string message = launcher.Exception.Message;
                // Inner messages are joined with spaces: an outer "A" wrapping "B" prints "A B".
                for (Exception ex = launcher.Exception.InnerException; ex != null; ex = ex.InnerException)
                {
                    message += " " + ex.Message;
                }
                Console.Error.WriteLine("Failed to add '{0}': {1}", launcher.ExceptionOnPath, message);
                return 1;
            }

            RenameItemList ril = ctx.RenameItemList;
            // Inserting at Count appends the added items after any already in the shared list.
            ril.InsertListAt(adder.RenameItemList, ril.Count);
            if (sortFields.Count > 0)
            {
                ril.Sort(sortFields);
            }

            // Passes true when only previewing. The do-while waits at least one 100 ms step and
            // repeats until the calculation ends.
            ril.StartCalcPreview(!apply);
            do
            {
                ril.WaitForCalc(100);
            } while (ril.CalcingPreview);

            foreach (RenameItem ri in ril)
            {
                // Starting from null keeps a leading tab off the first column.
                string line = null;
                foreach (Header h in headers)
                {
                    string text = ri.GetPropStatus(h.Prop).GetDisplayText(h.IsPreview).Text;
                    line = line == null ? text : line + "\t" + text;
                }
                // A preview error is appended as one more tab-separated column.
                if (ri.PreviewError != null)
                {
                    line += "\t" + ri.PreviewError.Desc;
                }
                Console.WriteLine(line);
            }
            Console.WriteLine("{0} items, {1} changed, {2} errors", ril.Count, ril.GetChangedCount(), ril.GetErrorCount(true));

            // The batch file and name list come from the computed preview and are written before
            // any apply.
            if (batchFile != null)
            {
                ril.GenerateBatchRenamingFile(batchFile);
            }
            if (namesFile != null)
            {
                ril.GenerateNameList(namesFile, new Prop("Basic", "FullPath"), true);
            }
            // Without -apply the exit code is 0 even when the preview reported errors.
            return apply ? ApplyAndLog(ril) : 0;
        }

        private static string GetPresetPath(string Name)
        {
            // For example, name "x" gives PresetPath combined with "x." plus the preset extension.
            return Path.Combine(Context.Current.PresetPath, Name + "." + Context.Current.PresetFileExtension);
        }

        /// <summary>
        /// Renames the items of the list, saves the undo log and prints it.
        /// </summary>
        private static int ApplyAndLog(RenameItemList ril)
        {
            ril.Apply();
            ril.UndoLog.Save();
            Console.WriteLine(ril.UndoLog.GetText());
            Console.WriteLine("Log saved in " + Context.Current.LogPath);
            // Exit code 1 when any error counted with false remains after the apply.
            return ril.GetErrorCount(false) > 0 ? 1 : 0;
        }
    }
}
