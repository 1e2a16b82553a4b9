/*
 * Tests RenameItemList on the shared context list. It is sorted by full path, and an item with a
 * null path sorts first. After a Title case preview, the batch file and the name list are written.
 */
using System;
using System.IO;
using SeldaVio.MFR.Filters;
using SeldaVio.MFR.Items;
using SeldaVio.MFR.Props;
using SeldaVio.MFR.Sort;
using Xunit;

namespace SeldaVio.MFR.Tests
{
    public class ListTests
    {
        [Fact]
        public void SortOrdersTheItemsByASortField()
        {
            using (TempFolder tf = new TempFolder())
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("b.txt", "c.txt", "a.txt");
                SortFieldInfoList sfil = new SortFieldInfoList();
                // With these flags the order comes out descending: c, b, a.
                sfil.Add("Basic", "FullPath", false, true);

                ril.Sort(sfil);
                Assert.Equal(new[] { "c.txt", "b.txt", "a.txt" }, new[] { ril[0].FullName, ril[1].FullName, ril[2].FullName });
            }
        }

        [Fact]
        public void AMissingValueSortsBeforeTheOthers()
        {
            using (TempFolder tf = new TempFolder())
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("a.txt");
                // An item with a null path; with the last flag false the order is ascending and
                // the null sorts first.
                ril.Add(new RenameItem(null, null, false));
                SortFieldInfoList sfil = new SortFieldInfoList();
                sfil.Add("Basic", "FullPath", false, false);

                ril.Sort(sfil);
                Assert.Null(ril[0].FullPath);
            }
        }

        [Fact]
        public void TheBatchFileAndTheNameListHoldTheNewNames()
        {
            using (TempFolder tf = new TempFolder("hello world.txt", "Same.txt"))
            {
                RenameItemList ril = Context.Current.RenameItemList;
                tf.AddItems("hello world.txt", "Same.txt");
                TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Title);
                // Title case turns "hello world" into "Hello World", since the space starts a new
                // word; "Same" is unchanged. Only the name part changes, so ".txt" stays.
                TempFolder.Calc(true);

                ril.GenerateBatchRenamingFile(tf["ren.bat"]);
                string[] batch = File.ReadAllLines(tf["ren.bat"]);
                Assert.Equal("REM This file was created by " + Context.Current.AppNameVer, batch[2]);
                Assert.Equal(new[] { string.Empty, "REN \"" + tf["hello world.txt"] + "\" \"Hello World.txt\"" }, new[] { batch[6], batch[7] });
                // Eight lines with a single REN in the last one: the unchanged Same.txt gets no
                // command.
                Assert.Equal(8, batch.Length);

                ril.GenerateNameList(tf["names.txt"], new Prop("Basic", "FullPath"), true);
                // The name list holds the new full path of every item, unchanged ones included.
                Assert.Equal(new[] { tf["Hello World.txt"], tf["Same.txt"] }, File.ReadAllLines(tf["names.txt"]));
            }
        }
    }
}
