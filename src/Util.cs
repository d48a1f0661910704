/*
 * Reads and writes appSettings entries in the .config file of a named DLL, or of the running
 * executable at a chosen user level. It also rewrites STS endpoint URLs in that file as plain text
 * and shows errors in message boxes. Every method catches its own exceptions and reports them
 * through Show(Exception) instead of throwing. SetConfigSTS first saves the STSServer and STSPort
 * keys through the configuration API and then edits the same file as text.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using System.Reflection;
using System.Text.RegularExpressions;
using System.ServiceModel;

namespace Common
{
    public class Util
    {
        /// <summary>
        /// Returns the value, an empty string when the key is absent, or null when opening or
        /// reading fails, so callers can tell a missing key from an error.
        /// </summary>
        public static string GetConfigSetting(string key, string DllPath, string DllFile)
        {
            try
            {
                // OpenExeConfiguration with a path opens that path plus ".config", for example
                // C:\app\X.dll gives C:\app\X.dll.config.
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(DllPath + @"\" + DllFile);
                if (configuration.AppSettings.Settings[key] != null)
                    return configuration.AppSettings.Settings[key].Value;
                else
                    return "";
            }
            catch (Exception ex)
            {
                Show(ex);
                return null;
            }
        }

        public static void SetConfigSetting(string key, string value, string DllPath, string DllFile)
        {
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(DllPath + @"\" + DllFile);
                // Removing first makes Add replace the entry, since Add on an existing key would
                // join the new value to the old one with a comma.
                if (configuration.AppSettings.Settings[key] != null)
                    configuration.AppSettings.Settings.Remove(key);
                configuration.AppSettings.Settings.Add(key, value);
                configuration.Save();
            }
            catch (Exception ex)
            {
                Show(ex);
            }
        }

        public static void SetConfigSetting(string key, string value, ConfigurationUserLevel level)
        {
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(level);
                if (configuration.AppSettings.Settings[key] != null)
                    configuration.AppSettings.Settings.Remove(key);
                configuration.AppSettings.Settings.Add(key, value);
                configuration.Save();
                // Saving alone leaves the cached section unchanged; the refresh makes later
                // ConfigurationManager.AppSettings reads in this process see the new value.
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception ex)
            {
                Show(ex);
            }
        }

        public static void SetConfigSTS(string server, string port, string DllPath, string DllFile)
        {
            try
            {
                SetConfigSetting("STSServer", server, DllPath, DllFile);
                SetConfigSetting("STSPort", port, DllPath, DllFile);

                // This is the file the two saves above just wrote; the text edit comes after them
                // so neither save writes over it.
                string path = DllPath + @"\" + DllFile + ".config";
                string configContent = System.IO.File.ReadAllText(path);
                System.IO.File.WriteAllText(path, ReplaceSTSEndpoint(configContent, server, port));
            }
            catch (Exception ex)
            {
                Show(ex);
            }
        }

        private static string ReplaceSTSEndpoint(string configContent, string server, string port)
        {
            try
            {
                Regex regex = new Regex(@"(https?)://[a-zA-Z0-9-_.]+(:\d+)(/STS)");
                return regex.Replace(configContent, string.Format("$1://{0}:{1}/STS", server, port));
            }
            catch (Exception ex)
            {
                Show(ex);
                return null;
            }
        }

        public static void Show(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Walks the inner exception chain and adds each exception's message and stack trace, each
        /// followed by a separator.
        /// </summary>
        public static void Show(Exception ex)
        {
            StringBuilder message = new StringBuilder();

            Exception innerEx = ex;

            while (innerEx != null)
            {
                message.AppendLine(innerEx.Message);
                message.AppendLine("----------");
                message.AppendLine(innerEx.StackTrace);
                message.AppendLine("----------");
                innerEx = innerEx.InnerException;
            }

            // Detail is read by reflection. If there is no such property, as on a plain
            // FaultException, the lookup gives null, and the resulting exception is swallowed, so
            // the message goes out without details.
            if (ex is FaultException)
            {
                try
                {
                    PropertyInfo detailP = ex.GetType().GetProperty("Detail");
                    object detail = detailP.GetValue(ex, null);

                    // Each public property and field of the detail object that is not null is
                    // added as "Detail.Name : value".
                    PropertyInfo[] pInfos = detail.GetType().GetProperties();
                    foreach (PropertyInfo pInfo in pInfos)
                    {
                        object val = pInfo.GetValue(detail, null);
                        if (val != null)
                            message.AppendLine("Detail." + pInfo.Name + " : " + val.ToString());
                    }

                    FieldInfo[] fInfos = detail.GetType().GetFields();
                    foreach (FieldInfo fInfo in fInfos)
                    {
                        object val = fInfo.GetValue(detail);
                        if (val != null)
                            message.AppendLine("Detail." + fInfo.Name + " : " + val.ToString());
                    }
                }
                catch
                { }
            }

            // The caption is the full type name of the outermost exception.
            MessageBox.Show(message.ToString(), ex.GetType().ToString());
        }
    }
}
