/*
 * Exercises Util against a temporary component configuration and against the test host's own
 * configuration, and reads the dialogs Util opens. Each test gets a fresh folder holding an empty
 * component file and its .config with Server, Issue and Data settings, which Dispose deletes.
 * ReadDialog captures and closes any dialog a call opens, so dialog-showing methods run without a
 * user. The assembly attribute runs tests one at a time because they share the host configuration
 * and the open-forms list.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common.Tests
{
    public class UtilTests : IDisposable
    {
        const string Component = "Component.dll";
        /// <summary>
        /// A new GUID for each class instance, and xUnit builds one instance per test, so no two
        /// tests share a folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public UtilTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, Component), "");
            // Issue holds a token-service address for SetConfigSTS to rewrite, and Data holds an
            // address that should stay as it is. Port is absent, so reading it gives an empty
            // string.
            File.WriteAllText(ConfigPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration><appSettings>\n" +
                "<add key=\"Server\" value=\"srv\" />\n" +
                "<add key=\"Issue\" value=\"https://old-host:8443/STS/Issue.svc\" />\n" +
                "<add key=\"Data\" value=\"http://data-host:8080/Data.svc\" />\n" +
                "</appSettings></configuration>\n");
        }

        string ConfigPath
        {
            get { return Path.Combine(folder, Component + ".config"); }
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Runs the call and returns the caption and text of the dialog it opens, closing it from a
        /// timer that ticks inside the dialog's modal loop. Null when no dialog opened.
        /// </summary>
        static string[] ReadDialog(Action call)
        {
            string[] seen = null;
            using (Timer timer = new Timer { Interval = 100 })
            {
                // A Forms timer ticks on the UI thread, and the dialog's modal loop keeps pumping
                // messages, so this handler runs while call() is still blocked inside the dialog.
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // The timer is stopped first so no later tick fires, and only the first
                        // open form is read.
                        timer.Stop();
                        // The message text has no public accessor here, so it is read through
                        // reflection from the form's private msgbox_text field, while form.Text is
                        // the caption.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen = new string[] { form.Text, (string)text.GetValue(form) };
                        form.Close();
                        return;
                    }
                };
                timer.Start();
                call();
            }
            return seen;
        }

        [Fact]
        public void GetConfigSettingReadsValueOrEmpty()
        {
            Assert.Equal("srv", Util.GetConfigSetting("Server", folder, Component));
            // An absent key reads as an empty string, not null.
            Assert.Equal("", Util.GetConfigSetting("Port", folder, Component));
        }

        [Fact]
        public void GetConfigSettingShowsErrorForMissingComponent()
        {
            string value = "unset";
            string[] dialog = ReadDialog(() => value = Util.GetConfigSetting("Server", folder, "Missing.dll"));
            // A failure shows up as a null return plus a dialog captioned with the exception's
            // type name, which is the null check Program's loop depends on.
            Assert.Null(value);
            Assert.Equal("System.Configuration.ConfigurationErrorsException", dialog[0]);
        }

        [Fact]
        public void SetConfigSettingReplacesComponentValue()
        {
            Util.SetConfigSetting("Port", "8080", folder, Component);
            Util.SetConfigSetting("Port", "9090", folder, Component);
            Assert.Equal("9090", Util.GetConfigSetting("Port", folder, Component));
            // Writing the same key twice leaves a single Port entry instead of appending a
            // duplicate.
            Assert.Single(File.ReadAllLines(ConfigPath), line => line.Contains("\"Port\""));
        }

        [Fact]
        public void SetConfigSettingReplacesProgramValue()
        {
            Util.SetConfigSetting("LastComponent", "a.dll", ConfigurationUserLevel.None);
            Util.SetConfigSetting("LastComponent", "b.dll", ConfigurationUserLevel.None);
            // The configuration is reopened from disk to confirm that the value was saved and not
            // only held in memory.
            Configuration saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            Assert.Equal("b.dll", saved.AppSettings.Settings["LastComponent"].Value);
        }

        [Fact]
        public void SetConfigSTSStoresKeysAndRewritesTokenServiceAddresses()
        {
            Util.SetConfigSTS("sts.example.com", "9443", folder, Component);
            Assert.Equal("https://sts.example.com:9443/STS/Issue.svc", Util.GetConfigSetting("Issue", folder, Component));
            // This second call rewrites an address the first call already changed, so the
            // replacement works whatever host is currently stored.
            Util.SetConfigSTS("stshost", "9443", folder, Component);
            Assert.Equal("stshost", Util.GetConfigSetting("STSServer", folder, Component));
            Assert.Equal("9443", Util.GetConfigSetting("STSPort", folder, Component));
            Assert.Equal("https://stshost:9443/STS/Issue.svc", Util.GetConfigSetting("Issue", folder, Component));
            // Data points elsewhere and keeps its original host and port.
            Assert.Equal("http://data-host:8080/Data.svc", Util.GetConfigSetting("Data", folder, Component));
        }

        [Fact]
        public void ShowStringOpensDialogWithText()
        {
            Assert.Equal("hello", ReadDialog(() => Util.Show("hello"))[1]);
        }

        [Fact]
        public void ShowExceptionListsInnerChain()
        {
            Exception caught = null;
            try
            {
                try
                {
                    throw new ArgumentException("inner fault");
                }
                catch (Exception inner)
                {
                    throw new InvalidOperationException("outer fault", inner);
                }
            }
            catch (Exception ex)
            {
                caught = ex;
            }
            string[] dialog = ReadDialog(() => Util.Show(caught));
            Assert.Equal("System.InvalidOperationException", dialog[0]);
            Assert.Contains("outer fault", dialog[1]);
            Assert.Contains("inner fault", dialog[1]);
            // The text includes the stack trace, so the throwing method's name appears in it.
            Assert.Contains(nameof(ShowExceptionListsInnerChain), dialog[1]);
        }

        /// <summary>
        /// A detail type with one set property, one null property and one public field, used to
        /// check which members Show lists.
        /// </summary>
        public class FaultDetail
        {
            public string Code { get; set; }
            public string Missing { get; set; }
            public int Count = 3;
        }

        [Fact]
        public void ShowFaultListsDetailMembers()
        {
            FaultException<FaultDetail> typed = new FaultException<FaultDetail>(new FaultDetail { Code = "E42" }, "typed fault");
            string text = ReadDialog(() => Util.Show(typed))[1];
            Assert.Contains("Detail.Code : E42", text);
            Assert.Contains("Detail.Count : 3", text);
            // Members whose value is null are left out, while the field Count is listed along with
            // the properties.
            Assert.DoesNotContain("Detail.Missing", text);

            string[] plain = ReadDialog(() => Util.Show(new FaultException("plain fault")));
            Assert.Equal("System.ServiceModel.FaultException", plain[0]);
            Assert.Contains("plain fault", plain[1]);
        }
    }
}
