/*
 * Exercises the rename pipeline on Context.Current.RenameItemList: items are added, applied
 * filters compute new names, and Apply renames on disk while recording an undo log. Calc(true)
 * previews without touching files, and Calc(false) followed by Apply performs the renames. The
 * nested test filters throw, or block in BeforeGroupApply, so that errors, aborted previews and
 * per-run group initialisation can be observed. TagPGInfo adds a property group whose value exists
 * only once it is set.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using SeldaVio.MFR;
using SeldaVio.MFR.Filters;
using SeldaVio.MFR.Items;
using SeldaVio.MFR.Props;
using Xunit;

namespace SeldaVio.MFR.Tests
{
    public class RenameTests
    {
        [Fact]
        public void ApplyRenamesFilesAndTheUndoLogRestoresThem()
        {
            using (TempFolder tf = new TempFolder("hello world.txt", "OLD notes.md"))
            {
                // The list is taken after TempFolder has run Context.Init, so it belongs to the
                // fresh context.
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("hello world.txt", "OLD notes.md");
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Title);

                TempFolder.Calc(true);
                Assert.Equal(tf["Hello World.txt"], TempFolder.PreviewPath(ril[0]));
                // Title case also lowers the rest of each word, so "OLD notes.md" becomes "Old
                // Notes.md" and both items count as changed.
                Assert.Equal(2, ril.GetChangedCount());
                // The preview leaves the disk as it was.
                Assert.Equal(new[] { "OLD notes.md", "hello world.txt" }, tf.FileNames());

                // The non-preview calculation comes before Apply, as it does in every test here
                // that renames.
                TempFolder.Calc(false);
                ril.Apply();
                Assert.Equal(new[] { "Hello World.txt", "Old Notes.md" }, tf.FileNames());
                Assert.Equal(0, ril.GetErrorCount(false));

                ril.UndoLog.Save();
                // NewestLog picks the log just saved by its last write time.
                Log log = Log.FromFile(TempFolder.NewestLog());
                Assert.Equal(2, log.LogData.Count);
                // There is one entry per item, and each change names the property as group name,
                // slash, property name.
                Assert.Contains("Changed 'Basic/Full Path' from '" + tf["hello world.txt"] + "' to '" + tf["Hello World.txt"] + "'", log.GetText());

                // Undo is expected to refill the list with both items set back to their old names.
                // The next Apply then renames them on disk.
                log.Undo();
                Assert.Equal(2, ril.Count);
                ril.Apply();
                Assert.Equal(new[] { "OLD notes.md", "hello world.txt" }, tf.FileNames());
            }
        }

        [Fact]
        public void ALoggedPropertyOfAnUnknownGroupIsNamedByItsIds()
        {
            LogProp lp = new LogProp { Prop = new Prop("Gone", "Tag"), OldValue = "a", NewValue = "b" };
            // No group info has the ID "Gone", so the text falls back to the raw IDs.
            Assert.Equal("Changed 'Gone/Tag' from 'a' to 'b'", lp.GetText(new RenameItem(null, null, false)));
        }

        [Fact]
        public void APreviewAbortedRightAfterItsStartChangesNothing()
        {
            using (TempFolder tf = new TempFolder("a.txt"))
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("a.txt");
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Upper);
                // Each run waits for the abort, so it cannot finish before it. Whether the abort
                // comes before the run has started is a race, so it is tried a number of times.
                AutoResetEvent aborted = new AutoResetEvent(false);
                // This filter blocks in BeforeGroupApply until aborted is set, so a run that
                // reaches it cannot finish before AbortPreview is called.
                Context.Current.AppliedFilters.Add(new GroupHookFilter { InstanceName = "Waiting", Enabled = true, Before = () => aborted.WaitOne() });
                for (int i = 0; i < 50; i++)
                {
                    ril.StartCalcPreview(true);
                    try
                    {
                        ril.AbortPreview();
                    }
                    finally
                    {
                        // The event is set in finally so the blocked run is released even if
                        // AbortPreview throws. Otherwise WaitForCalc with Timeout.Infinite would
                        // never return.
                        aborted.Set();
                    }
                    ril.WaitForCalc(Timeout.Infinite);
                    // An Upper run that finished would give "A.txt", so the unchanged path shows
                    // the abort took effect.
                    Assert.Equal(tf["a.txt"], TempFolder.PreviewPath(ril[0]));
                }
            }
        }

        [Fact]
        public void AFileMissingOnApplyGetsAnErrorAndTheOthersAreRenamed()
        {
            using (TempFolder tf = new TempFolder("gone.txt", "kept.txt"))
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("gone.txt", "kept.txt");
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Upper);
                TempFolder.Calc(false);
                // The file is deleted after the calculation, so Apply meets a name that no longer
                // exists.
                File.Delete(tf["gone.txt"]);

                ril.Apply();

                // The filter keeps the extension as it is, so only the stem is upper-cased.
                Assert.Equal(new[] { "KEPT.txt" }, tf.FileNames());
                Assert.Equal(1, ril.GetErrorCount(false));
                Assert.Equal("File not found", ril[0].ApplyError.Desc);
                // The failed item still gets an undo log entry, and the entry carries the same
                // error.
                Assert.Equal("File not found", ((LogDataEntry)ril.UndoLog.LogData[0]).Error.Desc);
            }
        }

        /// <summary>
        /// A property group of the tests: a loggable tag that has no value until one is set.
        /// </summary>
        public class TagPGInfo : PropGroupInfo
        {
            /// <summary>
            /// GetPropStatus("TestTag", "Tag") finds this property by its ID and key.
            /// </summary>
            public override void Init()
            {
                ID = "TestTag";
                Name = "Test Tag";
                PropInfos = new[] { new PropInfo("Tag", "Tag", "Test", 100, true, false) };
            }

            public override PropertyGroup CreatePropertyGroup() { return new TagPG(); }

            private class TagPG : PropertyGroup
            {
                private object mTag;
                protected override void onInit() { }
                /// <summary>
                /// Clearing the tag here makes each preview start with no tag.
                /// </summary>
                public override void OnPreviewStarted() { mTag = null; }
                /// <summary>
                /// The initial value is null, so any value that is set differs from it.
                /// </summary>
                public override object GetInitialValue(string PropertyKey) { return null; }
                public override object GetValue(string PropertyKey) { return mTag; }
                public override void SetValue(string PropertyKey, object Value) { mTag = Value; }
                /// <summary>
                /// Apply does nothing, so the tag never reaches the disk.
                /// </summary>
                public override void Apply() { }
            }
        }

        [Fact]
        public void ASetPropertyThatHadNoValueIsAppliedWithTheRename()
        {
            using (TempFolder tf = new TempFolder("a.txt"))
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("a.txt");
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Upper);
                TempFolder.Calc(false);
                // The tag is set after the calculation and is the item's only change apart from
                // its name.
                ril[0].GetPropStatus("TestTag", "Tag").SetValue("x");

                ril.Apply();
                Assert.Equal(new[] { "A.txt" }, tf.FileNames());
                // One entry is expected even though both the name and the tag changed, so the log
                // holds one entry per item.
                Assert.Single(ril.UndoLog.LogData);
            }
        }

        [Fact]
        public void AFolderItemChangesItsWholeNameAndIsMoved()
        {
            using (TempFolder tf = new TempFolder("my.dir/inner.txt"))
            {
                RenameItemList ril = Context.Current.RenameItemList;
                // The true flag adds a folder. Its whole name is cased as one piece, so "my.dir"
                // becomes "My.Dir" and ".dir" is not kept as an extension.
                ril.Add(tf.Path, "my.dir", true);
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Title);
                TempFolder.Calc(false);
                Assert.Equal(tf["My.Dir"], TempFolder.PreviewPath(ril[0]));

                ril.Apply();
                Assert.Equal(new[] { "My.Dir" }, tf.FileNames());
                // The folder's contents move with it.
                Assert.True(File.Exists(tf["My.Dir/inner.txt"]));
            }
        }

        [Fact]
        public void LettersCasePutsTheNameInTheChosenCase()
        {
            LettersCaseFilter f = new LettersCaseFilter();
            string[] results = new string[3];
            LettersCaseFilter.CaseType[] cases = { LettersCaseFilter.CaseType.Lower, LettersCaseFilter.CaseType.Upper, LettersCaseFilter.CaseType.Title };
            for (int i = 0; i < cases.Length; i++)
            {
                f.Case = cases[i];
                // Each case starts again from the same input, because Apply rewrites the string
                // through ref.
                results[i] = "hELLO wORLD-it's_2nd";
                f.Apply(ref results[i]);
            }
            // Title case capitalises after spaces and hyphens but not after an apostrophe or an
            // underscore, so "it's" gives "It's" and "_2nd" stays as it is.
            Assert.Equal(new[] { "hello world-it's_2nd", "HELLO WORLD-IT'S_2ND", "Hello World-It's_2nd" }, results);
        }

        /// <summary>
        /// A filter whose Apply always fails.
        /// </summary>
        private class FailingFilter : Filter
        {
            public override void Apply(ref string Value) { throw new InvalidOperationException("broken"); }
            protected override void SaveSettings(XmlWriter xw) { }
            protected override void LoadSettings(XmlNode FilterNode) { }
        }

        [Fact]
        public void AFilterThatFailsGivesAPreviewErrorAndTheItemIsNotRenamed()
        {
            using (TempFolder tf = new TempFolder("a.txt"))
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("a.txt");
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Upper);
                // This filter is added after Letters Case, and the preview error names it by its
                // instance name.
                Context.Current.AppliedFilters.Add(new FailingFilter { InstanceName = "Failing", Enabled = true });
                TempFolder.Calc(false);

                Assert.Equal(1, ril.GetErrorCount(true));
                Assert.Contains("Failed to apply on the filter 'Failing'", ril[0].PreviewError.Desc);

                ril.Apply();
                Assert.Equal(new[] { "a.txt" }, tf.FileNames());
                // An item with a preview error is skipped by Apply and adds nothing to the undo
                // log.
                Assert.Empty(ril.UndoLog.LogData);
            }
        }

        /// <summary>
        /// A filter whose BeforeGroupApply runs Before, and that leaves the names as they are.
        /// </summary>
        private class GroupHookFilter : Filter
        {
            public Action Before;
            /// <summary>
            /// Before is called without a check, so it must be set before a run reaches this
            /// filter.
            /// </summary>
            public override void BeforeGroupApply() { Before(); }
            public override void Apply(ref string Value) { }
            protected override void SaveSettings(XmlWriter xw) { }
            protected override void LoadSettings(XmlNode FilterNode) { }
        }

        [Fact]
        public void AGroupInitFailureBlocksOnlyTheRunItHappensIn()
        {
            using (TempFolder tf = new TempFolder("a.txt"))
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("a.txt");
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Upper);
                GroupHookFilter failing = new GroupHookFilter { InstanceName = "Failing", Enabled = true };
                failing.Before = () => { throw new InvalidOperationException("broken"); };
                Context.Current.AppliedFilters.Add(failing);
                // The Applier is called directly, which runs synchronously instead of going
                // through StartCalcPreview.
                Applier applier = new Applier();

                applier.Apply(ril, Context.Current.AppliedFilters, true);
                Assert.Contains("Failed to initialize on the filter 'Failing'", ril[0].PreviewError.Desc);

                failing.Before = () => { };
                // The second run on the same Applier is expected to clear the earlier error, so a
                // failure lasts only for its own run.
                applier.Apply(ril, Context.Current.AppliedFilters, true);
                Assert.Null(ril[0].PreviewError);
                Assert.Equal(tf["A.txt"], TempFolder.PreviewPath(ril[0]));
            }
        }
    }
}
