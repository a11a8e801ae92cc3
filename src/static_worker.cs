/*
 * Holds process-wide connection state shared by the controls: one lizardServer, one
 * lizardSQLSource, and flags for authentication and initialization. The server and instance
 * setters rebuild ServerName as Server\Instance. The instance and catalog setters also pass their
 * values into the shared Server object.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.ComponentModel;

namespace LizardControls
{
    internal static class static_worker
    {
        #region fields
        private static string _serverName;
        /// <summary>
        /// Server and SqlSource are created once, when the class is first used, and every caller
        /// shares them.
        /// </summary>
        public static lizardServer Server = new lizardServer();
        public static lizardSQLSource SqlSource = new lizardSQLSource();
        public static bool userAuthenticated = false;
        private static bool initialized = false;
        private static string _catalog="";
        private static string _instance="";
        private static string _server="";
        #endregion

        #region properties
        [Description("The Server and Instance name as 'Server\\Instance', ..."), Category("Lizards")]
        public static string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }

        }
        [Category("Lizards"), Description("true, The selected Server is Initialised, ...")]
        public static bool Initialized
        {
            get
            {
                return initialized;
            }
            set
            {
                initialized = value;
            }
        }
        [Category("Lizards"),DescriptionAttribute("The selected Server, ...")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public static string SelectedServer
        {
            get
            {
                return _server;
            }
            set
            {
                // Setting the server first resets ServerName to the bare server name, so no
                // earlier suffix survives. With instance SQLEXPRESS already selected, server
                // DBHOST yields DBHOST\SQLEXPRESS.
                _server = value;
                _serverName = _server;
                if (!string.IsNullOrEmpty(_instance))
                {
                    _serverName = _serverName + "\\" + _instance;
                    ServerName = _serverName;
                }
            }

        }
        [DescriptionAttribute("The selected Instance, ..."), Category("Lizards")]
        public static string SelectedInstance
        {
            get
            {
                return _instance;
            }
            set
            {
                _instance = value;
                // The instance reaches Server even when no server has been selected yet.
                Server.InstanceName = value;
                // Either order of selecting server and instance gives the combined name. An empty
                // instance leaves ServerName as it was, still carrying any earlier suffix, until
                // SelectedServer is set again.
                if (_server != "" && !string.IsNullOrEmpty(value))
                {
                    _serverName = _server + "\\" + _instance;
                    ServerName = _serverName;
                }
            }
        }
        [DescriptionAttribute("The selected Catalog, ..."), Category("Lizards")]
        public static string SelectedCatalog
        {
            get
            {
                return _catalog;
            }
            set
            {
                // The catalog has no effect on ServerName; the shared server connects to it.
                _catalog = value;
                Server.InitialCatalog = value;
                
            }
        }
        #endregion
    }
}
