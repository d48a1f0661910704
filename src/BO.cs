/*
 * Holds one set of connection settings: a server and port, an optional STS server and port, an
 * optional service name and list, and secured and restart flags. The constructors pick how
 * complete the set is: the two-argument one turns Secured off and leaves the STS values null, the
 * four-argument one keeps Secured true, and the six-argument one builds on the four-argument one.
 * The string setters ignore null, so once a value is set it can be replaced but not cleared.
 */
namespace Common
{
    public class BO
    {
        string server, port, stsServer, stsPort;
        /// <summary>
        /// These stay null unless the six-argument constructor or the setters supply them.
        /// </summary>
        string serviceName = null, serviceList = null;
        /// <summary>
        /// Secured starts true, so both constructors that take STS values give a secured object;
        /// only the two-argument constructor turns it off.
        /// </summary>
        bool secured = true, restart = false;

        public string Server
        {
            get
            {
                return server;
            }
            set
            {
                // A null assignment is skipped and the old value kept, so after Server = "host",
                // Server = null still returns "host"; the constructors assign directly and can
                // store null.
                if (value != null) server = value;
            }
        }

        public string Port
        {
            get
            {
                return port;
            }
            set
            {
                if (value != null) port = value;
            }
        }

        public string ServiceName
        {
            get
            {
                return serviceName;
            }
            set
            {
                if (value != null) serviceName = value;
            }
        }

        public string ServiceList
        {
            get
            {
                return serviceList;
            }
            set
            {
                if (value != null) serviceList = value;
            }
        }

        public bool Secured
        {
            get
            {
                return secured;
            }
            set
            {
                secured = value;
            }
        }

        public string StsServer
        {
            get
            {
                return stsServer;
            }
            set
            {
                if (value != null) stsServer = value;
            }
        }

        public string StsPort
        {
            get
            {
                return stsPort;
            }
            set
            {
                if (value != null) stsPort = value;
            }
        }

        public bool Restart
        {
            get
            {
                return restart;
            }
            set
            {
                restart = value;
            }
        }

        public BO(string server, string port, string stsServer, string stsPort)
        {
            this.server = server;
            this.port = port;
            this.stsServer = stsServer;
            this.stsPort = stsPort;
        }

        /// <summary>
        /// No STS values are given here, so StsServer and StsPort stay null.
        /// </summary>
        public BO(string server, string port)
        {
            this.server = server;
            this.port = port;
            this.secured = false;
        }

        /// <summary>
        /// The four-argument constructor runs first, so Secured is true here.
        /// </summary>
        public BO(string server, string port, string stsServer, string stsPort, string serviceName, string serviceList)
            : this(server, port, stsServer, stsPort)
        {
            this.serviceName = serviceName;
            this.serviceList = serviceList;
        }
    }
}
