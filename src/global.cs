using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;

namespace LizardControls
{
    /// <summary>
    /// This is the root of all lizardControl objects
    /// All of global's references are not cross thread safe
    /// </summary>

    public class @global
    {
        internal static String Caption;
        internal static String text;

        /// <summary>
        /// Clears the error state after showing it, so the next failure starts fresh.
        /// </summary>
        public static void ShowError()
        {
            MessageBox.Show(lastError, "Notification.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            lastError = "";
            error = false;
        }
        /// <summary>
        /// A cached list of two or more names counts as success even when the reload below returns
        /// nothing. Without a connection string the cache is left as it is.
        /// </summary>
        internal static Boolean GetTables(lizardServer server)
        {
            Boolean _answer = false;

            if (serverTable._Names != null)
            {
                if (serverTable._Names.Length > 1)
                {
                    _answer = true;
                }
            }

            // A reload replaces serverTable._Names outright.
            if (!(String.IsNullOrEmpty(server.SqlConnectionString)))
            {
                serverTable._Names =sqlWorker.loadFromDatabaseWhat(null, server, dbRequest.table);
                if (serverTable._Names.Length > 0)
                {
                    _answer = true;
                }
            }

            return _answer;
        }
        /// <summary>
        /// Without a connection string this returns false and leaves the previous field list in
        /// place.
        /// </summary>
        internal static Boolean GetFields(String _tableName, lizardServer server)
        {
            Boolean _answer = false;

            if (!(String.IsNullOrEmpty(server.SqlConnectionString)))
            {
                serverTableField._Names= sqlWorker.loadFromDatabaseWhat(_tableName, server, dbRequest.fields);
                if (serverTableField._Names.Length > 0)
                {
                    _answer = true;
                }
            }

            return _answer;
        }
        #region enums

        /// <summary>
        /// This enum governs what is contained in the
        /// Dictionary to be loaded. It is passed on to
        /// the sqlWorker class
        /// </summary>
        public enum dbRequest
        {
            databases = 0,
            table = 1,
            fields = 2,
            tablefields = 3,
            none = 4
        }
        /// <summary>
        /// This enum spells out the SQL server versions
        /// supported
        /// </summary>
        public enum sqlTypVersion
        {
            SQL_Server_2000,
            SQL_Server_2005,
            Latest
        }
        /// <summary>
        /// This enum governs the possible lizardControl actions
        /// Where these are called, the method provides some
        /// rather decorative but useful information on the
        /// current state
        /// </summary>
        public enum btnAction
        {
            Abort,
            Cancel,
            Close,
            Connect,
            Delete,
            Edit,
            LogonCancel,
            New,
            None,
            RecordLoaded,
            Refresh,
            Save,
            SaveDependancies
        }
        /// <summary>
        /// This enum governs the behind the scenes svaing store
        /// procedures where there are dependancies in other tables
        /// </summary>
        public enum btnModes
        {
            IsEditing,
            Insert,
            InsertForDependants,
            RecordLoaded,
            Update
        }
        /// <summary>
        /// This is used to drive logon effects
        /// </summary>
        public enum sqlNetLib
        {
            dbnmpntw,  //    Named Pipes
            dbmsrpcn,
            dbmsadsn,
            dbmsgnet,
            dbmslpcn,
            dbmsspxn,
            dbmssocn
        }
        /// <summary>
        /// This enum governs the lizardControl classes
        /// In most places their use is merely to pass
        /// tester for class types.
        /// </summary>
        public enum lizardTypes
        {
            none,
            lizardListBox,
            lizardComboPanel,
            lizardDataGrid,
            lizardTreeView
        }
        internal enum evalCodes
        {
            QE8C8E795,
            QF73F,
            Q4554,
            Q85EC,
            Q095C3DB6C1C0
        }
        #endregion

        /// <summary>
        /// table and fields return the cached arrays themselves rather than copies. Any other
        /// request gives an empty array.
        /// </summary>
        public static String[] GetListValues(dbRequest what)
        {
            String[] _list = new String[]{};
            switch (what)
            {
                case dbRequest.table:
                    _list = serverTable._Names;
                    break;

                case dbRequest.fields:
                    //For SQL Server
                    _list = serverTableField._Names;
                    break;
            }
            return _list;
        }

        public static String lastError = "";
        public static Boolean error = false;

        internal static Boolean splashDone = false;

        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread.
        /// </summary>
        internal static System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// The interval is in milliseconds: 20 × 60 × 1000.
        /// </summary>
        internal static Int32 timeToWait = 1200000;  // 1200000 is 20 min.
        internal static Boolean timerStarted = false;

        /// <summary>
        /// Created once, during static initialisation of global, and shared by every caller.
        /// </summary>
        internal static frmSplash f = new frmSplash();

        public static Boolean fileExists(String fileName)
        {
            Boolean _answer = false;

            if (File.Exists(fileName))
            {
                _answer = true;
            }
            return _answer;
        }

        internal static ToolTip tip = new ToolTip();

        /// <summary>
        /// When false, listScan.TrackKeyPress ignores every key.
        /// </summary>
        internal static Boolean processKey = true;

        internal static Boolean eval = true;

        internal static License thisLicense = null;

    }
}
