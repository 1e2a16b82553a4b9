/*
 * Runs the command-line entry point in the same process with the console captured, then checks
 * exit codes and printed text. The cases are -apply followed by -undo of the newest log, a preset
 * written with -save and reused with -preset, and three failures that exit with 1. Each test opens
 * a TempFolder first, so Context is reset before Program.Main runs.
 */
using System;
using System.IO;
using Xunit;

namespace SeldaVio.MFR.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Runs Main and returns its exit code, with what it printed.
        /// </summary>
        private static int Main(out string Output, params string[] Args)
        {
            int rc = 0;
            // rc is set inside the lambda because CaptureConsole takes an Action and returns only
            // the captured text.
            Output = TempFolder.CaptureConsole(() => rc = Program.Main(Args));
            return rc;
        }

        [Fact]
        public void ApplyRenamesTheFilesAndUndoOfItsLogRestoresThem()
        {
            using (TempFolder tf = new TempFolder("one file.txt", "TWO.txt", "skip.md"))
            {
                string output;
                // Start is moved one second back so a config write close to the start still
                // compares as later.
                DateTime start = DateTime.UtcNow.AddSeconds(-1);
                Assert.Equal(0, Main(out output, "-filter", "Letters Case", "-apply", tf["*.txt"]));
                // Applying is expected to rewrite the config file.
                Assert.True(File.GetLastWriteTimeUtc(Context.Current.ConfigFilePath) > start);
                // Each changed item is printed as its old path, a tab and its new path, on a line
                // of its own.
                Assert.Contains(tf["one file.txt"] + "\t" + tf["One File.txt"] + Environment.NewLine, output);
                Assert.Contains("2 items, 2 changed, 0 errors", output);
                Assert.Equal(new[] { "One File.txt", "Two.txt", "skip.md" }, tf.FileNames());

                Assert.Equal(0, Main(out output, "-undo", TempFolder.NewestLog()));
                // FileNames sorts ordinally, so the restored "TWO.txt" sorts before "one
                // file.txt". The md file was never matched by *.txt and keeps its name.
                Assert.Equal(new[] { "TWO.txt", "one file.txt", "skip.md" }, tf.FileNames());
            }
        }

        [Fact]
        public void ASavedPresetGivesTheSamePreview()
        {
            using (TempFolder tf = new TempFolder("a b.txt"))
            {
                // The folder's unique name is used as the preset name, so the preset file does not
                // clash with other presets.
                string name = Path.GetFileName(tf.Path);
                string saved, loaded;
                Assert.Equal(0, Main(out saved, "-filter", "Letters Case", "-save", name, tf.Path + "/*"));
                try
                {
                    Assert.Equal(0, Main(out loaded, "-preset", name, tf.Path + "/*"));
                }
                finally
                {
                    // The preset lives in the shared preset folder, outside the temp folder, so it
                    // is deleted here even when the load fails.
                    File.Delete(Path.Combine(Context.Current.PresetPath, name + ".mps"));
                }
                Assert.Contains(tf["A B.txt"], loaded);
                // The two outputs must match exactly, so -save is expected to print the same
                // preview that -preset prints.
                Assert.Equal(saved, loaded);
            }
        }

        [Fact]
        public void AnUnknownFilterAMissingPathOrNoArgumentExitsWithOne()
        {
            using (TempFolder tf = new TempFolder("a.txt"))
            {
                string output;
                // An unknown filter must fail before any file is renamed. The message lists the
                // known filters, each indented two spaces.
                Assert.Equal(1, Main(out output, "-filter", "Nope", tf.Path));
                Assert.Contains("Unknown filter 'Nope'", output);
                Assert.Contains("  Letters Case", output);
                Assert.Equal(new[] { "a.txt" }, tf.FileNames());

                Assert.Equal(1, Main(out output, tf["missing"]));
                // A missing path is expected to give exactly this one line and nothing else.
                Assert.Equal("Failed to add '" + tf["missing"] + "': file or folder '" + tf["missing"] + "' does not exist." + Environment.NewLine, output);

                Assert.Equal(1, Main(out output));
                Assert.StartsWith("Usage:", output);
            }
        }
    }
}
