/*
 * Tests Adder through AdderLauncher on temporary folders. They cover wildcard paths with exclusion
 * patterns, adding a folder without its files, a missing folder reported through the launcher, and
 * the launcher staying busy while a progress callback holds the worker.
 */
using System;
using System.IO;
using System.Threading;
using SeldaVio.MFR.Items;
using Xunit;

namespace SeldaVio.MFR.Tests
{
    public class AdderTests
    {
        /// <summary>
        /// Blocks by polling Adding every 10 ms, so callers read results only after the worker has
        /// finished.
        /// </summary>
        private static AdderLauncher Add(Adder Adder, params string[] Paths)
        {
            AdderLauncher launcher = new AdderLauncher();
            launcher.StartAdd(Adder, Paths);
            while (launcher.Adding)
            {
                Thread.Sleep(10);
            }
            return launcher;
        }

        [Fact]
        public void AWildcardPathAddsTheMatchingFilesLessTheExcludedOnes()
        {
            using (TempFolder tf = new TempFolder("A.TXT", "b.txt", "notes.Txt", "c.md", "sub/D.tXt", "sub/old.bak"))
            {
                // "*.txt" matches A.TXT, notes.Txt and sub/D.tXt regardless of case and reaches
                // into sub. The semicolon-separated exclusions "B*;*.bak" drop b.txt, so "B*"
                // matches a lower-case b too.
                AdderLauncher launcher = Add(new Adder(null, new[] { "B*;*.bak" }), tf["*.txt"]);

                Assert.Null(launcher.Exception);
                RenameItemList ril = launcher.Adder.RenameItemList;
                string[] added = new string[ril.Count];
                for (int i = 0; i < ril.Count; i++)
                {
                    // Strips the temp folder path and one separator to compare relative names.
                    added[i] = ril[i].FullPath.Substring(tf.Path.Length + 1);
                }
                // Sorted ordinally because the add order is not what is checked.
                Array.Sort(added, StringComparer.Ordinal);
                Assert.Equal(new[] { "A.TXT", "notes.Txt", Path.Combine("sub", "D.tXt") }, added);
            }
        }

        [Fact]
        public void AFolderOnlyStyleAddsTheFolderWithoutItsFiles()
        {
            using (TempFolder tf = new TempFolder("dir/a.txt"))
            {
                Adder adder = new Adder(null, null);
                adder.FolderAddStyle = FolderAddStyle.FolderOnly;
                Add(adder, tf["dir"]);

                // One item only: the folder itself, not dir/a.txt.
                Assert.Equal(1, adder.AddedCount);
                Assert.True(adder.RenameItemList[0].IsFolder);
            }
        }

        [Fact]
        public void AMissingFolderIsReportedThroughTheLauncher()
        {
            using (TempFolder tf = new TempFolder())
            {
                AdderLauncher launcher = Add(new Adder(null, null), tf["nope/*.txt"]);

                // ExceptionOnPath is the path as given, while the message names the missing
                // folder, not the pattern.
                Assert.Equal(tf["nope/*.txt"], launcher.ExceptionOnPath);
                Assert.Equal("folder '" + tf["nope"] + "' does not exist.", launcher.Exception.Message);
            }
        }

        [Fact]
        public void TheLauncherIsAddingWhileAProgressCallbackHoldsTheWorker()
        {
            using (TempFolder tf = new TempFolder("a.txt"))
            {
                ManualResetEvent entered = new ManualResetEvent(false), release = new ManualResetEvent(false);
                Adder adder = new Adder(null, null);
                // The callback signals that it was entered, then holds the worker until release is
                // set.
                adder.AdderProgress += delegate { entered.Set(); release.WaitOne(); return false; };
                // Progress callbacks start 200 ms after the adder is made.
                Thread.Sleep(250);
                AdderLauncher launcher = new AdderLauncher();
                launcher.StartAdd(adder, new[] { tf["a.txt"] });
                try
                {
                    // The 5 s timeout keeps a failing test from hanging.
                    Assert.True(entered.WaitOne(5000));
                    Assert.True(launcher.Adding);
                }
                finally
                {
                    // Released in finally so the worker can finish even when an assertion fails.
                    release.Set();
                }
                while (launcher.Adding)
                {
                    Thread.Sleep(10);
                }
                Assert.Equal(1, adder.AddedCount);
            }
        }
    }
}
