/*
 * Wraps the static state in static_worker as instance properties, so reads and writes through any
 * staticServer instance reach the same values. The class keeps no state of its own.
 */
namespace LizardControls
{
    /// <summary>
    /// An instance view of static_worker, so every lizardLogon and every lizardSQLSource with
    /// InheritStaticServer shares one server.
    /// </summary>
    internal class staticServer
    {
        public lizardServer Server
        {
            get { return static_worker.Server; }
        }

        public bool Connect
        {
            // Each access goes through static_worker.Server at that moment, so whichever server is
            // in place then is the one read or changed.
            get { return static_worker.Server.Connect; }
            set { static_worker.Server.Connect = value; }
        }

        public bool Initialized
        {
            get { return static_worker.Initialized; }
            set { static_worker.Initialized = value; }
        }

        public bool UserAuthenticated
        {
            get { return static_worker.userAuthenticated; }
            set { static_worker.userAuthenticated = value; }
        }

        public string SelectedServer
        {
            get { return static_worker.SelectedServer; }
            set { static_worker.SelectedServer = value; }
        }

        public string SelectedInstance
        {
            get { return static_worker.SelectedInstance; }
            set { static_worker.SelectedInstance = value; }
        }

        public string SelectedCatalog
        {
            get { return static_worker.SelectedCatalog; }
            set { static_worker.SelectedCatalog = value; }
        }
    }
}
