/*
 * Tests ConfigManager persistence. One test saves values, form bounds and combo state, then checks
 * them through a second instance reading the same file. Another shows that a malformed file is
 * reported on the console and in mfrlog.txt, after which a fresh configuration is used and can be
 * saved over it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using SeldaVio.MFR.Config;
using Xunit;

namespace SeldaVio.MFR.Tests
{
    public class ConfigManagerTests
    {
        [Fact]
        public void ValuesFormAndComboStateAreKeptThroughSave()
        {
            using (TempFolder tf = new TempFolder())
            {
                string path = tf["mfrconfig.xml"];
                // The file does not exist yet, so the manager starts empty.
                ConfigManager cm = new ConfigManager(path);
                XmlNode node = cm.GetConfigNode("Options/Rename");
                cm.SetValue(node, "Count", 12);
                cm.SetValue(node, "Name", "abc");
                cm.SetValue(node, "On", true);
                using (Form form = new Form())
                using (ComboBox combo = new ComboBox())
                {
                    // Manual placement keeps the bounds set below instead of a system-chosen
                    // position.
                    form.StartPosition = FormStartPosition.Manual;
                    form.SetBounds(30, 40, 500, 300);
                    cm.SaveFormConfig(form, null, "MainForm");
                    combo.Items.AddRange(new object[] { "one", "two", "three" });
                    combo.SelectedIndex = 1;
                    cm.SaveComboConfig(combo, null, "History", '|');
                }
                cm.Save();

                // A new instance reads the file, proving Save wrote everything.
                cm = new ConfigManager(path);
                node = cm.GetConfigNode("Options/Rename");
                Assert.Equal(12, cm.GetValue(node, "Count", 0));
                // With the range arguments 0 and 10, the stored 12 is rejected and the default 0
                // comes back.
                Assert.Equal(0, cm.GetValue(node, "Count", 0, 0, 10));
                Assert.Equal("abc", cm.GetValue(node, "Name", "x"));
                Assert.True(cm.GetValue(node, "On", false));
                Assert.Equal("x", cm.GetValue(node, "Missing", "x"));
                using (Form form = new Form())
                using (ComboBox combo = new ComboBox())
                {
                    form.StartPosition = FormStartPosition.Manual;
                    cm.LoadFormConfig(form, null, "MainForm");
                    Assert.Equal(new[] { 30, 40, 500, 300 }, new[] { form.Left, form.Top, form.Width, form.Height });
                    // The saved items win over the default "a|b", and the 5 ends up in the combo's
                    // Tag.
                    cm.LoadComboConfig(combo, null, "History", "a|b", '|', 5);
                    Assert.Equal(new object[] { "one", "two", "three" }, new object[] { combo.Items[0], combo.Items[1], combo.Items[2] });
                    Assert.Equal("two", combo.SelectedItem);
                    Assert.Equal(5, combo.Tag);
                }
            }
        }

        [Fact]
        public void AnUnreadableFileIsReportedAndANewConfigurationIsUsed()
        {
            using (TempFolder tf = new TempFolder())
            {
                string path = tf["mfrconfig.xml"];
                // The XML is cut off, so parsing fails.
                File.WriteAllText(path, "<MFR-Config><Options>");
                ConfigManager cm = null;
                // The constructor does not throw; its error report is captured from the console.
                string err = TempFolder.CaptureConsole(() => cm = new ConfigManager(path));

                Assert.StartsWith("Failed to load configuration file " + path, err);
                string log = File.ReadAllText(Context.Current.GetDataFilePath("mfrlog.txt"));
                // The log holds the same message, then the exception type on the next line, and
                // ends with a newline.
                Assert.Contains("Failed to load configuration file " + path + Environment.NewLine + "System.Xml.XmlException", log);
                Assert.EndsWith(Environment.NewLine, log);
                // The fallback configuration is empty, so the default 7 is returned.
                Assert.Equal(7, cm.GetValue("Options/LogLimit", 7));
                cm.SetValue(null, "Options/LogLimit", 3);
                cm.Save();
                // The malformed file was replaced by a valid one holding the new value.
                Assert.Equal(3, new ConfigManager(path).GetValue("Options/LogLimit", 7));
            }
        }
    }
}
