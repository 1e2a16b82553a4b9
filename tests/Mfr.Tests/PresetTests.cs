/*
 * Checks that a preset saved to an .mps file gives back its filter, column header and sort field
 * when a new Preset loads it from the same path, and that Delete removes the file. It also checks
 * that a filter node with an empty instance name makes FilterList.Load throw. The first test opens
 * a TempFolder, so it runs on a fresh Context.
 */
using System;
using System.IO;
using System.Xml;
using SeldaVio.MFR.Filters;
using SeldaVio.MFR.Presets;
using SeldaVio.MFR.Props;
using SeldaVio.MFR.Sort;
using Xunit;

namespace SeldaVio.MFR.Tests
{
    public class PresetTests
    {
        [Fact]
        public void APresetKeepsItsFiltersHeadersAndSortFieldsAndDeleteRemovesIt()
        {
            using (TempFolder tf = new TempFolder())
            {
                Preset preset = new Preset();
                // AddLettersCase also adds the filter to Context.Current.AppliedFilters; the
                // preset receives the filter object it returns.
                preset.FilterList.Add(TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Upper));
                preset.Headers = new HeaderList();
                preset.Headers.Add(new Header("Basic", "FullPath", true));
                preset.SortFields = new SortFieldInfoList();
                // After loading, the fourth argument is expected back as SortDesc and the third in
                // the header's own flag.
                preset.SortFields.Add("Basic", "FullPath", false, true);
                string path = tf["mine.mps"];
                preset.Save(path);

                Preset loaded = new Preset(path);
                loaded.Load();
                // The name is expected to come from the file name without its extension, so
                // "mine.mps" gives "mine".
                Assert.Equal("mine", loaded.Name);
                LettersCaseFilter f = (LettersCaseFilter)Assert.Single(loaded.FilterList);
                Assert.Equal(LettersCaseFilter.CaseType.Upper, f.Case);
                // No instance name is set here, so the filter added through its
                // FilterInfoAttribute is expected to be called "Letters Case".
                Assert.Equal("Letters Case", f.InstanceName);
                Assert.True(f.Enabled);
                Assert.True(((Header)Assert.Single(loaded.Headers)).IsEqual(new Header("Basic", "FullPath", true)));
                SortFieldInfo sfi = (SortFieldInfo)Assert.Single(loaded.SortFields);
                Assert.True(sfi.SortDesc);
                Assert.True(sfi.Header.IsEqual(new Header("Basic", "FullPath", false)));

                loaded.Delete();
                Assert.False(File.Exists(path));
            }
        }

        [Fact]
        public void AFilterWithoutAnInstanceNameIsRefused()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Preset><FilterList><Filter Type='SeldaVio.MFR.Filters.LettersCaseFilter'>" +
                "<InstanceName></InstanceName><Enabled>True</Enabled><Case>Lower</Case></Filter></FilterList></Preset>");
            // Assert.Throws matches the exact type, so Load must throw a plain Exception and not a
            // subclass.
            Exception ex = Assert.Throws<Exception>(() => new FilterList().Load(doc.DocumentElement));
            Assert.Contains("Filter Name is invalid", ex.Message);
        }
    }
}
