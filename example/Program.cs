using System;
using System.Configuration;
using Common;

namespace Example
{
    /// <summary>
    /// A client program's start: reads a component's connection settings with Common and shows them.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Usage: Example.exe &lt;component folder&gt; &lt;component file&gt; [&lt;token-service server&gt; &lt;port&gt;]
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 4)
            {
                Console.Error.WriteLine("Usage: Example.exe <component folder> <component file> [<token-service server> <port>]");
                return 2;
            }

            try
            {
                string folder = args[0], file = args[1];
                if (args.Length == 4)
                    Util.SetConfigSTS(args[2], args[3], folder, file);

                // Server, Port, STSServer and STSPort; a null means the error has been shown.
                string[] keys = { "Server", "Port", "STSServer", "STSPort" };
                string[] values = new string[keys.Length];
                for (int i = 0; i < keys.Length; i++)
                {
                    values[i] = Util.GetConfigSetting(keys[i], folder, file);
                    if (values[i] == null)
                        return 1;
                }

                BO bo = values[2] == "" ? new BO(values[0], values[1]) : new BO(values[0], values[1], values[2], values[3]);

                Util.SetConfigSetting("LastComponent", file, ConfigurationUserLevel.None);
                Util.Show(string.Format("Server: {0}:{1}\nSecured: {2}\nToken service: {3}",
                    bo.Server, bo.Port, bo.Secured, bo.Secured ? bo.StsServer + ":" + bo.StsPort : "none"));
                return 0;
            }
            catch (Exception ex)
            {
                Util.Show(ex);
                return 1;
            }
        }
    }
}
