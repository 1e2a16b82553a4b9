/*
 * Tests FilterList.Add and FilterChanged for LettersCaseFilter. Adding a repeated filter gives a
 * numbered instance name and takes its settings from defaults stored in the configuration.
 * Unreadable defaults are reported and the filter keeps its own settings. Changes are only
 * forwarded while the filter is in the list.
 */
using System;
using System.IO;
using System.Xml;
using SeldaVio.MFR.Config;
using SeldaVio.MFR.Filters;
using Xunit;

namespace SeldaVio.MFR.Tests
{
    public class FilterGroupsTests
    {
        private static void SetDefaults(string FilterXml)
        {
            ConfigManager cm = Context.Current.ConfigManager;
            // Stores raw filter XML under Filters, keyed by the filter class name.
            cm.SetXml(cm.GetConfigNode("Filters"), "LettersCaseFilter", FilterXml);
        }

        [Fact]
        public void ASecondLettersCaseIsNumberedAndTakesTheDefaultsFromTheConfiguration()
        {
            using (TempFolder tf = new TempFolder())
            {
                FilterInfoAttribute fi = TempFolder.LettersCaseInfo();
                Assert.Equal(typeof(LettersCaseFilter), fi.FilterType);
                SetDefaults("<Filter Type='SeldaVio.MFR.Filters.LettersCaseFilter'><InstanceName>Saved</InstanceName>" +
                    "<Enabled>False</Enabled><Case>Lower</Case></Filter>");

                FilterList list = Context.Current.AppliedFilters;
                list.Add(fi);
                // Adding the same info again creates a second filter, not the same one.
                LettersCaseFilter second = (LettersCaseFilter)list.Add(fi);

                Assert.Equal("Letters Case (2)", second.InstanceName);
                Assert.Equal(LettersCaseFilter.CaseType.Lower, second.Case);
                // Only Case comes from the stored defaults; the stored InstanceName and
                // Enabled=False are not used.
                Assert.True(second.Enabled);
            }
        }

        [Fact]
        public void DefaultsThatCannotBeReadAreReportedAndTheFilterKeepsItsOwn()
        {
            using (TempFolder tf = new TempFolder())
            {
                FilterInfoAttribute fi = TempFolder.LettersCaseInfo();
                // "Sideways" is not a CaseType member, so the stored defaults cannot be loaded.
                SetDefaults("<Filter><InstanceName>Saved</InstanceName><Enabled>True</Enabled><Case>Sideways</Case></Filter>");
                LettersCaseFilter f = null;
                string err = TempFolder.CaptureConsole(() => f = (LettersCaseFilter)Context.Current.AppliedFilters.Add(fi));

                // The filter keeps its built-in Title case.
                Assert.Equal(LettersCaseFilter.CaseType.Title, f.Case);
                Assert.Contains("Failed to restore filter 'SeldaVio.MFR.Filters.LettersCaseFilter'", err);
            }
        }

        [Fact]
        public void FilterChangedIsRaisedOnlyWhileTheFilterIsInTheList()
        {
            using (TempFolder tf = new TempFolder())
            {
                FilterList list = Context.Current.AppliedFilters;
                int raised = 0;
                list.FilterChanged += delegate { raised++; };
                LettersCaseFilter f = TempFolder.AddLettersCase(LettersCaseFilter.CaseType.Upper);
                f.Case = LettersCaseFilter.CaseType.Lower;
                list.Remove(f);
                // The list no longer holds the filter, so this change is not counted; both counted
                // raises came while it was in the list.
                f.Case = LettersCaseFilter.CaseType.Upper;
                Assert.Equal(2, raised);
            }
        }
    }
}
