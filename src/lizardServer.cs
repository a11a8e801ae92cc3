/*
 * Wraps SQL Server discovery and connection-string building in a licensed design-time component.
 * Setting Connect to true runs a fixed chain: read installed instance names from the registry,
 * scan the network for servers on a BackgroundWorker while a splash form pumps messages, build a
 * connection string, then load the server's database names. Results are cached in static `_Names`
 * arrays on serverInstance, sqlServer and serverCatalogs, and are also copied to the public
 * ServerInstance, Servers and Catalogs arrays that the property-grid converters read. The
 * ServerName and InstanceName setters trigger catalog reloads themselves, so assignment order
 * changes what gets fetched. A small string converter at the end offers serverTable names in a
 * property grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Design;

namespace LizardControls
{
    #region lizardServer Component

    /// <summary>
    /// The constructor's LicenseManager.Validate call uses this provider, and the license type it
    /// returns decides canDesign.
    /// </summary>
    [LicenseProvider(typeof(lizardLicenceProvider))]
    [ToolboxBitmapAttribute("C:\\Dev\\myControls\\Resources\\server.png")]
    public class lizardServer : System.ComponentModel.Component
    {
        #region Private fields

        /// <summary>
        /// Container for designer-added components, disposed in Dispose(true); InitializeComponent
        /// adds nothing to it.
        /// </summary>
        private IContainer components;

        private System.ComponentModel.License license;
        /// <summary>
        /// Set in the constructor from the runtime type name of the validated license; any other
        /// license type leaves it at its default of false.
        /// </summary>
        internal bool canDesign;
        /// <summary>
        /// Copy of canDesign taken once at construction, exposed read-only through Registered.
        /// </summary>
        private bool _registered;

		#region Private Boolean fields
        /// <summary>
        /// Backing field for Connect; true means the discovery chain has been requested.
        /// </summary>
        private bool _connect;        
        private bool _connected;
        /// <summary>
        /// Written by GetCatalogs: false for names containing "." or "(local)", true otherwise, in
        /// which case user ID and password are required.
        /// </summary>
        private bool isNetworkServer;
        /// <summary>
        /// Makes getServers rescan the network even when sqlServer._Names is already cached;
        /// RefreshServers sets it.
        /// </summary>
        private bool wantRefresh;
        private bool _includeSqlOptional;
        private bool _async;
        private bool _contextConnection;
        private bool _encrypt;
        private bool _enlist;
        private bool _persistSecurityInfo;
        private bool _replication;
        private bool _userInstance;
        private bool _refreshServers;
        /// <summary>
        /// Handshake flag: bgw_RunWorkerCompleted sets it, waitForReturn spins until it is true and
        /// then clears it so the next run waits again.
        /// </summary>
        private bool workerDone;
        #endregion

        #region Private string fields
        /// <summary>
        /// Null when no database is chosen, because the InitialCatalog setter turns "" into null;
        /// "(none)" is also left out of connection strings.
        /// </summary>
        private string _initialCataloge;    //user selectedDB
        private string _workstationID;
        private string _serverName;      //Selected Server Name
        /// <summary>
        /// Last value given to ServerName; getTheCatalogs clears it when a catalog load fails.
        /// </summary>
        private string _currentServerName;
        private string _instanceName;
        private string _currentInstanceName;
        /// <summary>
        /// Name of the server whose catalogs were last loaded. GetCatalogs compares it with the
        /// target to skip a reload, and the ServerName setter nulls it to force one.
        /// </summary>
        private string _serverCatalogs;     //This holds the value of the server Selected
        /// <summary>
        /// Rebuilt by both BuildConnectionString and GetCatalogs, so whichever ran last decides its
        /// contents.
        /// </summary>
        private string _sqlConnectionString;
        private string _password;
        private string _userId;
        private string _attachDBFilename;
        private string _currentLanguage;
        private string _failoverPartner;
        #endregion

        #region int fields
        /// <summary>
        /// Appended as "Connect Timeout=50" unless changed.
        /// </summary>
        private int _connectTimeout= 50;
        private int _packetSize = 8192;
        #endregion

        #region other private fields
        #region Integrated Security part 1
        /// <summary>
        /// Starts true, but BuildConnectionString and GetCatalogs never read it; they add
        /// Integrated Security=True only when credentials are missing.
        /// </summary>
        private bool _integratedSecurity = true;
        #endregion        
        #endregion
        #endregion


        /// <summary>
        /// Static, so one splash form and one progress bar are shared by every lizardServer
        /// instance in the process.
        /// </summary>
        internal static Form frm = null;
        internal static ProgressBar bar = new ProgressBar();
        /// <summary>
        /// One worker per component; showSplash and getServers start it and wait for it through
        /// waitForReturn.
        /// </summary>
        BackgroundWorker bgw = new BackgroundWorker();


        List<string> serverList = new List<string>();
        bool _connectLocal = true;


        /// <summary>
        /// Releases the unmanaged resources used by Component and optionally releases the managed resources
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on the explicit Dispose path, not from the
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // base.Dispose(bool) runs only when disposing is true; the finalizer goes through
            // base.Dispose() instead.
            if (disposing)
                base.Dispose(disposing);
        }

        /// <summary>
        /// Finalization
        /// </summary>
        ~lizardServer()
        {
            // The license from LicenseManager.Validate is released here and nulled so it is not
            // disposed twice.
            if (license != null)
            {
                license.Dispose();
                license = null;
            }
            bgw.Dispose();
            base.Dispose();
        }




        /// <summary>
        /// Designer support method - do not modify this methods contents with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public lizardServer()
        {
            //
            // Required for designer support
            InitializeComponent();

            // LicenseManager.Validate throws LicenseException if no valid license is granted, so
            // construction fails before any state is set.
            license = LicenseManager.Validate(typeof(lizardServer), this);

            // Compares type names as strings. For example, a provider returning a type named
            // "DesignTimeLicence" makes canDesign true, and any unmatched name leaves it false.
            if (license.GetType().Name == "RunTimeLicence") canDesign = false;

            if (license.GetType().Name == "DesignTimeLicence") canDesign = true;

            // Registration status is fixed at construction and does not change afterwards.
            _registered = canDesign;

            // The handlers are attached once here. DoWork does the network scan, and
            // RunWorkerCompleted releases waitForReturn and hides the splash.
            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
        }


        #region Display Accessable Bools


        #region service/instance connection status

        /// <summary>
        /// Description("If true, a has established connection with the named server, ..."),
        /// </summary>
        /// <value></value>
        [Category("Lizards"),
        Description("true, a has established connection with the named server, ...")]
        internal bool Connected
        {
            // Set by the Connect setter, and set back to false if any step of the connect chain
            // throws.
            get { return _connected; }
            set { _connected = value; }
        }

        #endregion

        #endregion


        #region Registration
        /// <summary>
        /// Description("Registration status, ..."),
        /// </summary>
        [Description("registration status ..."),
        Category("Lizards")]
        public bool Registered
        {
            // Read-only; it reports the license check made in the constructor.
            get { return _registered; }
        }
        #endregion



        #region refreshServers
        /// <summary>
        /// Forces the control to refetch the servers on the local subnet.
        /// </summary>
        [Description("forces a refresh of the list of servers on the network., ..."),
        Category("Lizards")]
        public bool RefreshServers
        {
            get { return _refreshServers; }
            set
            {
                // Setting false only stores the flag. Setting true also forces a rescan and
                // re-runs the whole Connect chain.
                _refreshServers = value;
                if (value == true)
                {
                    // Must come before Connect so getServers sees the refresh request and bypasses
                    // its cache.
                    wantRefresh = true;
                    Connect = value;
                }
            }
        }

        #endregion




        #region Display Accessable SQL connection object options, ...

        #region SQL connection optional arguments


        /// <summary>
        /// These are the optional switches for the Lizard integrated 
        /// control types.
        /// </summary>
        [Description("When true, includes all optional (if not null or empty) connection string parameters., ..."),
        Category("Lizards")]
        public bool IncludeSqlOptional
        {
            // When true, BuildConnectionString appends the getOptional keywords to the connection
            // string.
            get { return _includeSqlOptional; }
            set
            {
                _includeSqlOptional = value;
            }
        }



        #region optionals
        [Description("When true, enables asynchronous operation support. Recognized values are true, false, yes, and no., ...")]
        [Category("LizardsSqlOptional")]
        public bool Async
        {
            get { return _async; }
            set { _async = value; }
        }
        [Description("The name of the primary database file, including the full path name of an attachable database, ...")]
        [Category("LizardsSqlOptional")]
        public string AttachDBFilename
        {
            get { return _attachDBFilename; }
            set
            {
                // As with the other string options, an empty string is stored as null so the
                // IsNullOrEmpty checks leave the keyword out.
                _attachDBFilename = value;
                if (_attachDBFilename == "") 
                {
                    _attachDBFilename = null;
                }
            }
        }
        [Description("The length of time (in seconds) to wait for a connection to the server before terminating the attempt and generating an error, ...")]
        [Category("LizardsSqlOptional")]
        public int ConnectTimeout
        {
            // Used as Connect Timeout in both BuildConnectionString and GetCatalogs; no range
            // check is made here.
            get { return _connectTimeout; }
            set { _connectTimeout = value; }
        }
        [Description("true if an in-process connection to SQL Server should be made, ...")]
        [Category("LizardsSqlOptional")]
        public bool ContextConnection
        {
            get { return _contextConnection; }
            set { _contextConnection = value; }
        }
        [Description("The SQL Server Language record name., ...")]
        [Category("LizardsSqlOptional")]
        public string CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                if (_currentLanguage == "") 
                {
                    _currentLanguage = null;
                }
            }
        }
        [Description("When true, SQL Server uses SSL encryption for all data sent between the client and server if the server has a certificate installed, ...")]
        [Category("LizardsSqlOptional")]
        public bool Encrypt
        {
            get { return _encrypt; }
            set { _encrypt = value; }
        }


        [Description("true indicates that the SQL Server connection pooler automatically enlists the connection in the creation thread's current transaction context, ...")]
        [Category("LizardsSqlOptional")]
        public bool Enlist
        {
            get { return _enlist; }
            set { _enlist = value; }
        }
        [Description("The name of the failover partner server where database mirroring is configured, ...")]
        [Category("LizardsSqlOptional")]
        public string FailoverPartner
        {
            get { return _failoverPartner; }
            set
            {
                _failoverPartner = value;
                if (_failoverPartner == "") 
                {
                    _failoverPartner = null;
                }
            }
        }
        [Description("When false, User ID and Password are specified in the connection. When true, the current Windows account credentials are used for authentication, ...")]
        [Category("LizardsSqlOptional")]
        public bool IntegratedSecurity
        {
            get { return _integratedSecurity; }
            set { _integratedSecurity = value; }
        }
        [Description("Size in bytes of the network packets used to communicate with an instance of SQL Server, ...")]
        [Category("LizardsSqlOptional")]
        public int PacketSize
        {
            get { return _packetSize; }
            // Written as Packet Size only when IncludeSqlOptional is true; no range check is made
            // here.
            set { _packetSize = value; }
        }
        [Description("When set to false or no (strongly recommended), security-sensitive information, such as the password, is not returned as part of the connection if the connection is open or has ever been in an open state, ...")]
        [Category("LizardsSqlOptional")]
        public bool PersistSecurityInfo
        {
            get { return _persistSecurityInfo; }
            set { _persistSecurityInfo = value; }
        }
        [Description("true if replication is supported using the connection, ...")]
        [Category("LizardsSqlOptional")]
        public bool Replication
        {
            get { return _replication; }
            set { _replication = value; }
        }
        [Description("A value that indicates whether to redirect the connection from the default SQL Server Express instance to a runtime-initiated instance running under the account of the caller, ...")]
        [Category("LizardsSqlOptional")]
        public bool UserInstance
        {
            get { return _userInstance; }
            set { _userInstance = value; }
        }
        #endregion
        #endregion

        #region common SQL connection objects

        /// <summary>
        /// Description("The SQL Username, ..."),
        /// </summary>
        [Description("The SQL Server login account. Not recommended. To maintain a high level of security, we strongly recommend that you use the Integrated Security or Trusted_Connection keywords instead, ...")]
        [Category("Lizards")]
        public string UserID
        {
            get { return _userId; }
            set
            {
                // An empty value becomes null. When both user ID and password are null, the
                // connection string falls back to Integrated Security=True.
                _userId = value;
                if (_userId == "") 
                {
                    _userId = null;
                }
            }
        }
        /// <summary>
        /// Description("The SQL Password, ..."),
        /// </summary>
        [Description("The password for the SQL Server account logging on, ...")]
        [Category("Lizards")]
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                if (_password == "") 
                {
                    _password = null;
                }
            }
        }
        /// <summary>
        /// Description("Connection flag, if set connects to SQL else forces a refresh and stops the connect."),
        /// </summary>
        [Description("Execute connection, ..."),
        Category("Lizards")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public bool Connect
        {
            get { return _connect; }
            set
            {
                // The backing field is set first, because ServerName, InstanceName, InitialCatalog
                // and GetCatalogs all read Connect while the chain below runs.
                _connect = value;     //privatized mirrior.

                Connected = _connect;

                // Only a true value starts discovery; setting false just clears the flags and
                // keeps cached names and the connection string.
                if (_connect)
                {

                    try
                    {
                        // Order matters: instances give _instanceName, servers give _serverName,
                        // the connection string uses both, and the catalog load needs the server
                        // name.
                        getInstances();      

                        getServers();

                        BuildConnectionString();

                        getTheCatalogs();
                    }
                    catch (Exception)
                    {
                        // Any exception from discovery or the catalog load is swallowed, and the
                        // only sign of it is Connected becoming false.
                        Connected = false;
                    }
                }
            }
        }


        /// <summary>
        /// Reads the registry at most once per process: later calls reuse serverInstance._Names and
        /// reselect the first instance name.
        /// </summary>
        internal void getInstances()
        {
            //Because if we are consuming a .net composite control only one threaded operation is 
            //possible.
            if (serverInstance._Names == null)          //for the session this should fetch only once. 
            {
                // GetInstalledInstances also sets WorkStationId and, when there are two or more
                // names, sets InstanceName, which can start a catalog load.
                serverInstance._Names = GetInstalledInstances();
                ServerInstance = serverInstance._Names;
                if (ServerInstance.Length > 0)
                {
                    _instanceName = ServerInstance[0];
                }
            }
            else
            {
                // A cached empty array leaves ServerInstance and _instanceName unchanged.
                if (serverInstance._Names.Length > 0)
                {
                    ServerInstance = serverInstance._Names;
                    if (ServerInstance.Length > 0)
                    {
                        _instanceName = ServerInstance[0];
                    }
                }
            }
        }

        /// <summary>
        /// Three paths: a first run or forced refresh scans the network, a non-empty cache is
        /// reused, and a cached empty list shows the splash (which scans) and rereads the cache.
        /// Each path then marks the local machine.
        /// </summary>
        internal void getServers()
        {
            if (sqlServer._Names == null || wantRefresh == true)
            {
                // showSplash already starts the worker and waits for it; the next two lines start
                // it again and wait for that second run.
                showSplash();
                bgw.RunWorkerAsync();
                waitForReturn();

                // bgw_DoWork has stored the scan result in sqlServer._Names, and it is copied back
                // to Servers here.
                Servers = sqlServer._Names;

                if (Servers != null)
                {
                    if (Servers.Length > 0)
                    {
                        _serverName = Servers[0];
                    }
                }

                isItLocal();
            }
            else
            {
                if (sqlServer._Names.Length > 0)
                {
                    Servers = sqlServer._Names;

                    if (Servers.Length > 0)
                    {
                        _serverName = Servers[0];
                    }

                    isItLocal();
                }
                else
                {
                    if (sqlServer._Names.Length <= 1)
                    {
                        showSplash();

                        Servers = sqlServer._Names;

                        if (Servers != null)
                        {
                            if (Servers.Length > 0)
                            {
                                _serverName = Servers[0];
                            }
                        }
                    }

                    isItLocal();
                }
            }
        }


        /// <summary>
        /// Marks the workstation in Servers by prefixing "(local) ". For example, with
        /// WorkStationId "PC1" and Servers {"PC1","SRV2"}, Servers becomes {"(local) PC1","SRV2"}.
        /// The change is made in place, so other references to the same array see it too.
        /// </summary>
        internal void isItLocal()
        {

            //here we want to ID the local workstation.
            if (Servers != null)
            {
                // Exact, case-sensitive comparison with the machine name; a name that already has
                // the prefix no longer matches.
                for (int i = 0; i < Servers.Length; i++)
                {
                    if (_workstationID == Servers[i])
                    {
                        Servers[i] = "(local) " + Servers[i];
                    }
                }
            }
            else
            {
                // No servers were found, so the local machine is listed alone, but only if an
                // instance name exists.
                if (!string.IsNullOrEmpty(_instanceName))
                {

                    // Array.Resize on a null array creates a new one-element array.
                    Array.Resize(ref Servers, 1);
                    Servers[(Servers.Length - 1)] = "(local) " + _workstationID;
                }
            }
        }


        /// <summary>
        /// On a failed load, the remembered server and instance are forgotten. The connection
        /// string is kept only if it holds the ".\" local form; otherwise it is nulled.
        /// </summary>
        internal void getTheCatalogs()
        {
            if (!GetCatalogs()) 
            {
                _currentInstanceName = null;
                _currentServerName = null;

                if (!SqlConnectionString.Contains(".\\"))
                {
                    SqlConnectionString = null;
                }
            }
        }


        /// <summary>
        /// Busy-waits on the UI thread. Application.DoEvents keeps messages flowing so the splash
        /// animates and RunWorkerCompleted can be delivered to set workerDone.
        /// </summary>
        private void waitForReturn()
        {
            do
            {
                Application.DoEvents();
            } while (workerDone == false);

            // Reset so the next RunWorkerAsync call waits again instead of returning at once.
            workerDone = false;
        }




        /// <summary>
        /// Description("Workstation Id / Machine Name, ..."),
        /// </summary>
        [Description("Workstation Id / Machine Name, ...")]
        [Category("Lizards")]
        public string WorkStationId
        {
            get { return _workstationID; }
            set 
            {
                // GetInstalledInstances assigns the machine name here; isItLocal compares server
                // names against this value.
                _workstationID = value;
                if (_workstationID == "") 
                {
                    _workstationID = null;
                }
            }
        }
        /// <summary>
        /// Description("Database Server Name/Address, ..."),
        /// </summary>
        [Description("The name or network address of the instance of SQL Server to which to connect, ...")]
        [Category("Lizards")]
        [TypeConverterAttribute(typeof(SourceTypePropertyGridServerEditor.ServerConverter))]  
        public string ServerName
        {
            get
            {
                // While not connected the getter returns "", not the stored name.
                string _returnServerName = "";
                if (Connect)
                {
                    if (!string.IsNullOrEmpty(_serverName))
                    {
                        _returnServerName = _serverName;
                    }
                    else if (sqlServer._Names != null && sqlServer._Names.Length > 0)
                    {
                        // With no explicit choice, the first cached scanned name is shown; it may
                        // carry the "(local) " prefix.
                        _returnServerName = sqlServer._Names[0];
                    }
                }
                return _returnServerName;
            }
            set
            {
                _serverName = value;
                if (_serverName == "")
                {
                    _serverName = null;
                }
                else
                {
                    // Clearing both the shared catalog cache and _serverCatalogs makes GetCatalogs
                    // query again, even when the same server is assigned twice.
                    serverCatalogs._Names = null;
                    _serverCatalogs = null;     // so GetCatalogs loads them again, even for the same server
                    // Builds from the new name first, then GetCatalogs overwrites
                    // _sqlConnectionString with its own form if it performs a load.
                    BuildConnectionString();
                    GetCatalogs();
                 
                    if (_currentServerName != value)   //we need to cache the value and only then refetch the catalogs on the change.
                    {
                        _currentServerName = value;
                    }
                    
                }
            }

        }


        /// <summary>
        /// Description("Server Instance Name, ..."),
        /// </summary>
        [TypeConverterAttribute(typeof(SourceTypePropertyGridServerInstanceEditor.ServerInstanceConverter))]
        [Category("Lizards")]
        [Description("The Server Instance Names, ...")]
        public string InstanceName
        {
            get
            {

                // Falls back to the first cached instance only while connected and when no
                // instance was chosen; otherwise it returns the stored value, which may be null.
                if (Connect && string.IsNullOrEmpty(_instanceName) && serverInstance._Names != null && serverInstance._Names.Length > 0)
                {
                    return serverInstance._Names[0];
                }
                return _instanceName;
            }
            set
            {
                _instanceName = value;
                if (_instanceName == "") 
                {
                    _instanceName = null;
                }

                // Compares against the raw value, so assigning "" after null still counts as a
                // change. GetCatalogs is skipped for "(none)", but the value is still recorded.
                if (_currentInstanceName != value)    //we need to cache the value and only then refetch the catalogs on the change.
                {
                    if (value != "(none)")
                    {
                        GetCatalogs();
                    }
                    _currentInstanceName = value;
                }
               
            }
        }
        /// <summary>
        /// Description("SQL Connection, ..."),
        /// </summary>
        [Editor(typeof(lizardEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Lizards")]
        [Description("The data source connection string, ...")]
        public string SqlConnectionString
        {
            get { return _sqlConnectionString; }
            // Plain storage. BuildConnectionString, GetCatalogs and getTheCatalogs overwrite it,
            // so values set here do not survive a reconnect.
            set { _sqlConnectionString = value; }
        }
        /// <summary>
        /// Description(""The SQL Database name, ..."),
        /// </summary>
        [Description("The initial catalog for the connection, ...")]
        [Category("Lizards")]
        [TypeConverterAttribute(typeof(SourceTypePropertyGridDBEditor.DataBaseConverter))]
        [Browsable(true)]
        public string InitialCatalog
        {
            get
            {
                
                // Returns "" while not connected.
                string _returnCatalog = "";
                if (Connect)
                {
                    if (!string.IsNullOrEmpty(_initialCataloge))
                    {
                        _returnCatalog = _initialCataloge;
                    }
                    else
                    {
                        // With no chosen database, the first loaded catalog name is shown.
                        if (serverCatalogs._Names != null)
                        {
                            _returnCatalog = serverCatalogs._Names[0];
                        }
                    }
                }

                return _returnCatalog;
            }
            set 
            { 
                _initialCataloge = value;
                if (_initialCataloge == "")
                {
                    _initialCataloge = null;
                }
            }
        }
        #endregion
        #endregion

        #region ApplicationBlockTrace Component

        /// <summary>
        /// Writes a trace block through common.writeToFile: the method label, a begin marker, one
        /// "index: value" line per element, then an end marker. For example, {"a","b"} gives lines
        /// "0: a" and "1: b".
        /// </summary>
        internal void traceMethod(string[] ar, string method)
        {
            //string function per element.

            common.writeToFile(method);
            common.writeToFile(Environment.NewLine + "begin---------------------------------" + Environment.NewLine);

            for (int i = 0; i < ar.Length; i++)
            {
                common.writeToFile(i.ToString() + ": " + ar[i]);
            }
            common.writeToFile(Environment.NewLine + "End Trace ------------------------" + Environment.NewLine);
        }
        #endregion

        #region Receiver/Outer Methods ------------------
        #region buildConnectionString()



        /// <summary>
        /// Routine to build the SQL connection string. This forms the inner 
        /// behaviour of the generating of the connection.
        /// </summary>
        [Description("Builds a SQL connection string, ...")]
        public string BuildConnectionString()
        {
            // With a server set, gives "Data Source=SRV\INST", or just "Data Source=SRV" when the
            // instance is empty or "(none)".
            if (!string.IsNullOrEmpty(_serverName))
            {
                _sqlConnectionString = "Data Source=" + _serverName;
                if (!string.IsNullOrEmpty(_instanceName))
                {
                    if (_instanceName != "(none)")
                    {
                        _sqlConnectionString = _sqlConnectionString + "\\" + _instanceName;
                    }
                }
                else
                {
                    _sqlConnectionString = "Data Source=" + _serverName;
                }
            }
            else
            {
                // An empty server name becomes "." and is stored back into _serverName, so
                // ServerName afterwards reports ".".
                if (string.IsNullOrEmpty(_serverName))
                {
                    _serverName = ".";
                }
                _sqlConnectionString = "Data Source=" + _serverName;

                // A null _instanceName passes this test and concatenates as empty text, giving
                // "Data Source=.\".
                if (_instanceName != "(none)")
                {
                    _sqlConnectionString = _sqlConnectionString + "\\" + _instanceName;
                }
            }


            if (!string.IsNullOrEmpty(_initialCataloge))
            {

                if (_initialCataloge != "(none)")
                {

                    _sqlConnectionString = _sqlConnectionString + ";Initial Catalog=" + _initialCataloge;
                }
            }

            // Trace with server "SRV1", instance "SQLEXPRESS", catalog "Sales", no credentials and
            // timeout 50: "Data Source=SRV1\SQLEXPRESS;Initial Catalog=Sales;Connect
            // Timeout=50;Integrated Security=True".
            _sqlConnectionString = _sqlConnectionString + ";Connect Timeout=" + ConnectTimeout.ToString();


            // Integrated security is chosen only when both credentials are empty. A password alone
            // adds Pwd without Integrated Security.
            if (string.IsNullOrEmpty(_password) && string.IsNullOrEmpty(_userId))
            {
                _sqlConnectionString = _sqlConnectionString + ";Integrated Security=True";
            }

            if (!string.IsNullOrEmpty(_password))
            {
                _sqlConnectionString = _sqlConnectionString + ";Pwd=" + _password;
            }

            if (!string.IsNullOrEmpty(_userId))
            {
                _sqlConnectionString = _sqlConnectionString + ";Uid=" + _userId;
            }

            if (_includeSqlOptional == true)
            {
                _sqlConnectionString = _sqlConnectionString + getOptional();
            }

            //clean off the (local) string
            if (_sqlConnectionString.Contains("(local)"))
            {
                _sqlConnectionString = _sqlConnectionString.Replace("(local) ", "");
            }
            return _sqlConnectionString;
        }
        #endregion

        #region getCatalogs()
        /// <summary>
        /// Gets the catalogs from the given database.
        /// </summary>
        public bool GetCatalogs()
        {
            // Returns true when catalogs are already cached for this server, or when a fresh load
            // returns more than one name; every other path returns false.
            bool retVal = false;
            string tstr = _serverName;


            // A null server name stops the load immediately, before any of the checks below.
            if (_serverName == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(tstr))
            {
                tstr = ".";
            }

            // A name containing a dot (such as "." or an IP address) or the "(local)" marker is
            // treated as local. Any other name needs both user ID and password, or the load is
            // refused.
            if (_serverName.Contains(".") || _serverName.Contains("(local)"))
            {
                isNetworkServer = false;
            }
            else
            {
                isNetworkServer = true;

                if (!checkCredentials())
                {
                    return false;
                }
            }

            if (_serverName.Contains("(local)"))
            {
                tstr = _serverName.Replace("(local) ", "");
            }

            // Cache hit: catalogs for this server are already loaded. "." is excluded, so the
            // local default is always re-queried.
            if (_serverCatalogs == tstr && tstr != null)
            {
                if (tstr != ".")
                {
                    return true;
                }
            }

            // Nothing is loaded while not connected, so the method then returns false.
            if (Connect)    //--no point in this if we are not connected...so changing our connection will solve that.
            {
                if (_serverCatalogs != tstr)
                {
                    // Builds its own connection string, separate from BuildConnectionString: it
                    // uses Password/UID keywords, requires both credentials to use them, and never
                    // adds the optional keywords.
                    _sqlConnectionString = "Data Source=" + tstr;

                    if (!string.IsNullOrEmpty(_instanceName))
                    {
                        _sqlConnectionString = _sqlConnectionString + "\\" + _instanceName;
                    }

                    if (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(UserID))
                    {
                        _sqlConnectionString = _sqlConnectionString + ";Connect Timeout=" + ConnectTimeout.ToString();
                        _sqlConnectionString = _sqlConnectionString + ";Password=" + _password;
                        _sqlConnectionString = _sqlConnectionString + ";UID=" + _userId;
                    }
                    else
                    {
                        _sqlConnectionString = _sqlConnectionString + ";Connect Timeout=" + ConnectTimeout.ToString();
                        _sqlConnectionString = _sqlConnectionString + ";Integrated Security=True";
                    }
                    if (!string.IsNullOrEmpty(_initialCataloge))
                    {
                        if (_initialCataloge != "(none)")
                        {
                            _sqlConnectionString = _sqlConnectionString + ";Initial Catalog=" + _initialCataloge;
                        }
                    }
                    // The database list is requested for this component once its connection string
                    // has been rebuilt above.
                    serverCatalogs._Names = sqlWorker.loadFromDatabaseWhat(null, this, @global.dbRequest.databases);
                    
                    // A single returned name counts as failure, so Catalogs is only replaced when
                    // two or more names come back.
                    if (serverCatalogs._Names.Length > 1)
                    {
                        retVal = true;
                        Catalogs = serverCatalogs._Names;
                    }

                    if (retVal == true)
                    {
                        // Records the server so the next call with the same name can skip the
                        // query.
                        _serverCatalogs = _serverName;
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Internal Auth check.
        /// </summary>
        bool checkCredentials()
        {
            // Returns true only when both password and user ID are non-empty.
            bool passCheck = true;

            if (string.IsNullOrEmpty(_password) || string.IsNullOrEmpty(_userId))
            {
                return false;
            }
            else
            {
                if (string.IsNullOrEmpty(_password) || string.IsNullOrEmpty(_userId))
                {
                    passCheck = false;
                }
            }

            return passCheck;
        }
        #endregion
        #endregion

        #region SQL extended methods



        /// <summary>
        /// Reads the names of the SQL Server instances installed on the workstation
        /// from the registry. The first name in sorted order becomes the instance name.
        /// </summary>
        public string[] GetInstalledInstances()
        {
            // Starts empty, so a missing registry key yields an empty array, not null.
            string[] retVal = new string[0];
            const string keyName = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

            // Sets the machine name as the workstation ID as a side effect; isItLocal relies on
            // this.
            WorkStationId = System.Environment.MachineName;

            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName))
            {
                if (key != null)
                {
                    // The instance names are the value names under the key, not the values.
                    int l = key.GetValueNames().Length;
                    string[] ar = key.GetValueNames();

                    Array.Resize(ref retVal, l);
                    for (int i = 0; i < l; i++)
                    {
                        retVal[i] = ar[i];
                    }
                }
            }

            // A single instance is neither sorted nor assigned here; getInstances picks element 0
            // itself.
            if (retVal.Length > 1)
            {
                Array.Sort(retVal);
                // Goes through the InstanceName setter, so it can trigger GetCatalogs while the
                // instances are still being read.
                InstanceName = retVal[0];  //this fires off, return and shows differing instance options.
            }
            return retVal;
        }




        /// <summary>
        /// Builds optional settings into the connection setting for the
        /// database.
        /// </summary>
        /// <returns>A string containing the optional settings for opening the database connection.</returns>
        private string getOptional()
        {

            // With the defaults this produces ";Async=False;Context
            // Connection=False;Encrypt=False;Enlist=False;Packet Size=8192;Persist Security
            // Info=False;Replication=False;User Instance=False". bool.ToString yields
            // "True"/"False".
            string retrn = ";Async=" + Async.ToString();
            // The three string options are added only when set. The boolean and numeric options
            // are always written.
            if (!string.IsNullOrEmpty(AttachDBFilename))
            {
                retrn = retrn + ";Attach DBFilename=" + AttachDBFilename;
            }

            retrn = retrn + ";Context Connection=" + ContextConnection.ToString();

            if (!string.IsNullOrEmpty(CurrentLanguage))
            {
                retrn = retrn + ";Current Language=" + CurrentLanguage;
            }

            retrn = retrn + ";Encrypt=" + Encrypt.ToString();
            retrn = retrn + ";Enlist=" + Enlist.ToString();

            if (!string.IsNullOrEmpty(FailoverPartner))
            {
                retrn = retrn + ";Failover Partner=" + FailoverPartner;
            }
            retrn = retrn + ";Packet Size=" + PacketSize.ToString();
            retrn = retrn + ";Persist Security Info=" + PersistSecurityInfo.ToString();
            retrn = retrn + ";Replication=" + Replication.ToString();
            retrn = retrn + ";User Instance=" + UserInstance.ToString();

            return retrn;
        }
        #endregion


        #region splash

        /// <summary>
        /// Shows the shared splash form with a marquee bar, then starts the worker and pumps
        /// messages until it finishes. It returns false only if building the form threw, and the
        /// scan runs anyway in that case.
        /// </summary>
        internal bool showSplash()
        {
            bool retVal = true;

            // The static form is created once and reused on later calls, then re-styled each time.
            if (frm == null)
            {
                frm = new Form();
            }

            try
            {
                Label lblWarning = new Label();
                frm.TopMost = true;
                frm.BackgroundImage = global::LizardControls.Properties.Resources.server_bg8;
                frm.UseWaitCursor = true;

                frm.Height = 76;
                frm.Width = 286;

                frm.ControlBox = false;

                frm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.MaximizeBox = false;
                frm.MinimizeBox = false;
                frm.BackgroundImageLayout = ImageLayout.None;  //--this is for scaling no scaling, paint the image
                frm.Show();

                // The shared progress bar is re-parented to the splash form and given a fixed
                // layout; Marquee style ignores Minimum and Maximum while it animates.
                bar.Parent = frm;
                bar.Top = 49;
                bar.Width = 186;
                bar.Left = 50;
                bar.Height = 6;
                bar.Style = ProgressBarStyle.Marquee;
                bar.Maximum = 100;
                bar.Minimum = 0;
                bar.MarqueeAnimationSpeed = 20;

                bar.Show();
                

            }
            catch (Exception)
            {
                retVal = false;
            }

            // The scan starts only after the form is shown, so the splash is visible while
            // waitForReturn pumps messages.
            bgw.RunWorkerAsync();
            waitForReturn();
            return retVal;
        }

        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
       {
            // Releases the waitForReturn loop. BackgroundWorker raises this event on the thread
            // that started it when that thread has a synchronization context, which is why the
            // loop pumps messages.
            workerDone = true;
            if (frm != null)
            {
                frm.Hide();
            }
        }

        /// <summary>
        /// Runs on a worker thread. It fills Servers, marks the local machine, and assigns
        /// ServerName, which rebuilds the connection string and may load catalogs from this thread.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {

            NetServerNames ServerNames = new NetServerNames();
        
            string[] arrayRetVal = null;
        
            List<string> myList = ServerNames.GetServerList();

            // With an empty scan, Servers keeps its previous contents, and those are what get
            // cached below.
            if (myList.Count >0)
            {
                Array.Resize(ref arrayRetVal, myList.Count);

                myList.CopyTo(arrayRetVal, 0);
                // Servers and arrayRetVal are the same array, so the "(local) " prefix added by
                // isItLocal is visible in arrayRetVal[0].
                Servers = arrayRetVal;
                isItLocal();
                ServerName = arrayRetVal[0];
            }

            // Caches the result for getServers and the ServerName fallback, including any "(local)
            // " prefixes.
            sqlServer._Names = Servers;
        }
        #endregion

        /// <summary>
        /// Public arrays filled by discovery; each starts empty rather than null.
        /// </summary>
        public string[] Catalogs = new string[] { };
        public string[] Servers = new string[] { };
        public string[] ServerInstance = new string[] { };
        Reg reg = new Reg();


        string userProfilePath = "";
    }
    #endregion

    #region ServerTable class
    internal class serverTable
    {
      /// <summary>
      /// Static and shared by all instances; TableConverter offers these names as standard values.
      /// </summary>
      internal static string[] _Names = null;   //--consumable for type editors for workstations srvnames

    }
    #endregion




    #region ComboBox

    internal class SourceTypePropertyGridTableEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Tells the property grid that this editor can paint a preview of the value.
            return true;
        }


        #region QueryTableConverter

        internal class TableConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // Non-exclusive, so the property grid offers the list but still accepts a typed
                // value.
                return false;
            }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Builds the drop-down from the current static serverTable._Names each time the
                // grid asks.
                return new StandardValuesCollection(serverTable._Names);
            }
        }
        #endregion



        #region Tables Component
        internal class TableValues
        {

            private string _tableValues;


            /// <summary>
            /// The converter attribute gives this property a drop-down of serverTable names in a
            /// property grid.
            /// </summary>
            [Browsable(true)]
            [TypeConverterAttribute(typeof(SourceTypePropertyGridTableEditor.TableConverter))]
            internal string TableNames
            {
                get { return _tableValues; }
                set { _tableValues = value; }
            }
        }

        #endregion
    }
    #endregion
}
