/*
 * Runs SQL Server commands through one SqlConnection, SqlCommand and SqlDataReader kept in public
 * fields, so callers must follow the order newCommand, then any parameters, then ExecuteReader,
 * then read/get, then terminate. SqlExceptions are caught instead of thrown. DisplaySqlErrors
 * records them in the global error state, and the methods return false or null. FieldData,
 * AllowNull and GetSqlDataType look up column metadata by joining the sysobjects, syscolumns and
 * systypes catalog tables. The public constructor requires a valid license from
 * lizardLicenceProvider.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;


namespace LizardControls
{
  [ToolboxBitmap("C:\\Dev\\myControls\\Resources\\SqlDataSourceUltd.png")]
  [LicenseProvider(typeof(lizardLicenceProvider))]
  [SqlClientPermissionAttribute(System.Security.Permissions.SecurityAction.Assert)]
  public class lizardSQLSource : Component
  {

    #region members

    License license = null;
    internal bool canDesign = false;

    private string _sqlStatement = "";
    public bool _sqlConnect;
    /// <summary>
    /// Each FieldData call appends one entry to this same collection, so its results build up
    /// across calls.
    /// </summary>
    private Collection<string[, ,]> _fieldData = new Collection<string[,,]>();
    private lizardServer _server;
    private bool _odbc;
    private Cursor cursor;

    /// <summary>
    /// Shared call state: connect sets Conn, newCommand sets Command and ExecuteReader sets Reader.
    /// The other methods act on whatever these currently hold.
    /// </summary>
    public SqlConnection Conn;
    public SqlDataReader Reader;
    public SqlCommand Command;

    bool _inheritStaticServer = false;

    private System.ComponentModel.IContainer components;
    #endregion

    public lizardSQLSource()
    {
      // This call is required by the Windows Form Designer.
      InitializeComponent();

      license = LicenseManager.Validate(typeof(lizardSQLSource), this);

      if (license.GetType().Name == "RunTimeLicence")
        canDesign = false;
      
      if (license.GetType().Name == "DesignTimeLicence")
        canDesign = true;
    }

    ~lizardSQLSource()
    {
    }

    #region properties

    [System.ComponentModel.CategoryAttribute("Lizards"),
    System.ComponentModel.Description("Inherit the staticServer for it's connection properties, ...")]
    public bool InheritStaticServer
    {
      get
      {
        return _inheritStaticServer;
      }

      // True copies static_worker.Server into ServerSource at the moment it is set. False clears
      // ServerSource to null, even when a server was assigned directly.
      set
      {
        _inheritStaticServer = value;
        if(value)
        {
          this.ServerSource = static_worker.Server; 
        }
        else
        {
          this.ServerSource = null;
        }
      }
    }


    [System.ComponentModel.CategoryAttribute("Lizards"),
    System.ComponentModel.Description("A lizardServer to associate with this component, if InheritStaticServer is true, will utilize the global instance...")]
    public lizardServer ServerSource
    {
      get { return _server; }
      set { _server = value; }
    }



    [Editor(typeof(lizardEditor), typeof(UITypeEditor)),
    CategoryAttribute("Lizards"),
     DescriptionAttribute("The SQL statement to run, eg. SELECT id,name FROM customer ORDER BY name.\r\nThis automatically generated for the lizardControls where the properties are set to do so.")]
    public string SqlStatement
    {
      get { return _sqlStatement; }
      set { _sqlStatement = value; }
    }

    [System.ComponentModel.CategoryAttribute("Lizards"),
    System.ComponentModel.Description("false, will not allow connection to the server, ...")]
    public bool sqlConnect
    {
      get
      {
        return _sqlConnect;
      }
      set
      {
        _sqlConnect = value;
      }
    }
    #endregion

    /// <summary>
    /// Joins the given container for disposal and does no license check, so canDesign stays false.
    /// </summary>
    internal lizardSQLSource(System.ComponentModel.IContainer container)
    {
      container.Add(this);
      InitializeComponent();
    }

    /// <summary>
    /// Command must already exist, because only newCommand creates it before calling this. Only
    /// SqlException is caught, and it turns into a false return.
    /// </summary>
    internal bool connect(lizardServer server,string sqlStatement)
    {
      bool success = true;

      try
      {
        cursor = Cursors.WaitCursor;
        Conn = new SqlConnection(server.SqlConnectionString);
        Conn.Open();
        Conn.GetSchema();
        Command.Connection = Conn;
        Command.CommandText = server.SqlConnectionString;
        // The final CommandText is the statement, which replaces the text set on the line above.
        Command.CommandText = sqlStatement;
      }
      catch(System.Data.SqlClient.SqlException e)
      {
        DisplaySqlErrors(e);
        success = false;
      }

      return success;
    }

    /// <summary>
    /// AppSettingsReader.GetValue throws InvalidOperationException when the "Connection" key is
    /// missing from the application settings.
    /// </summary>
    static SqlDataAdapter SetupDataAdapter(string sqlString)
    {
      // Set up the DataAdapter.
      AppSettingsReader appSettingsReader = new AppSettingsReader();
      SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(
        sqlString,
        (string)appSettingsReader.GetValue("Connection", typeof(System.String)));
              
      return sqlDataAdapter;
    }

    /// <summary>
    /// Needs Reader to be on a row, which means read() has returned true. A DBNull value comes back
    /// as an empty string.
    /// </summary>
    public string get(string field)
    {
      return Reader[field].ToString();
    }

    /// <summary>
    /// Only the exact string "O" gives false; any other value, including an empty one, gives true.
    /// </summary>
    internal bool getBoolean(string field)
    {
      if(Reader[field].ToString() == "O")
        return false;
      else
        return true;
    }

    /// <summary>
    /// Builds a fresh SqlCommand and connects it. Returns null when connect fails, so callers test
    /// for null before adding parameters.
    /// </summary>
    public SqlCommand newCommand(lizardServer server,string sqlStatement)
    {
      
      try
      {
        Command = new SqlCommand();
        if(!connect(server,sqlStatement))
          return null;
      }
      catch (System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
        if(Command != null)
          Command = null;
      }

      return Command;
    }

    /// <summary>
    /// Stores the reader in the Reader field, where read and get use it.
    /// </summary>
    public bool ExecuteReader(SqlCommand cmd)
    {
      bool success = true;
      try
      {
        Reader = cmd.ExecuteReader();
      }
      catch (System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
        success = false;
      }

      return success;
    }

    /// <summary>
    /// Runs the current CommandText on Command, inside whatever transaction beginTrans attached.
    /// </summary>
    internal bool write()
    {
      bool success = true;

      try
      {
        Command.ExecuteNonQuery();
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
        success = false;
      }

      return success;
    }

    /// <summary>
    /// Returns Reader.Read(), which is false once no rows remain.
    /// </summary>
    internal bool read()
    {
      bool success = true;

      try
      {
        return Reader.Read();
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
        success = false;
      }

      return success;
    }

    internal void command(string s)
    {

      try
      {
        Command.Connection = Conn;
        Command.CommandText = s;
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);      
      }
    }
    
    /// <summary>
    /// Each close sits in its own try, so a SqlException from the reader still lets the command's
    /// connection and Conn close. The fields keep their references afterwards.
    /// </summary>
    public void terminate()
    {

      try
      {
        if(Reader != null)
        {
          Reader.Close();
          Reader.Dispose();
        }
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
      }

      try
      {
        if(Command != null)
        {
          Command.Connection.Close();
          Command.Connection.Dispose();
        }
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
      }
      try
      {
        if(Conn != null)
        {
          Conn.Close();
          Conn.Dispose();
        }
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
      }

      cursor = Cursors.Default;
    }

    /// <summary>
    /// Needs an open Conn and an existing Command. The transaction is attached to Command so that
    /// write runs inside it.
    /// </summary>
    public void beginTrans()
    {
      Command.Transaction = Conn.BeginTransaction();
    }

    public void commitTrans()
    {
      Command.Transaction.Commit();
    }

    public void rollbackTrans()
    {

      try
      {
        if(Command != null && Command.Transaction != null)
        {
          Command.Transaction.Rollback();
        }
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);      
      }

    }

    /// <summary>
    /// The order is beginTrans, write, then commit on success or roll back on failure, and finally
    /// terminate. It runs the CommandText already on Command, for example one set through
    /// command().
    /// </summary>
    public bool ExecSQL(string s)
    {
      bool success = true;

      beginTrans();
      if(write())
        commitTrans();
      else
      {
        rollbackTrans();
        success = false;
      }
      terminate();

      return success;
    }

    #region used for DAB
    /// <summary>
    /// Null names are sent as empty strings. Only the first matching row is read, and it is stored
    /// as a 1×3×1 array of column name, type name and length, for instance
    /// {{{"name"},{"varchar"},{"50"}}}. Returns null if the command or reader fails; otherwise it
    /// returns the shared, growing collection.
    /// </summary>
    public Collection<string[, ,]> FieldData(string tableName, string fieldName, lizardServer server)
    {

      string iField;

      iField = "SELECT table_name=sysobjects.name, " ;
      iField += "column_name=syscolumns.name, ";
      iField += "datatype=systypes.name, ";
      iField += "length=syscolumns.length, ";
      iField += "allownull=syscolumns.isnullable ";
      iField += "FROM sysobjects ";
      iField += "JOIN syscolumns ON sysobjects.id = syscolumns.id ";
      iField += "JOIN systypes ON syscolumns.xtype=systypes.xtype ";
      iField += "WHERE sysobjects.name=@tableName";
      iField += " AND syscolumns.name = @fieldName";
      // The xtype 'U' filter keeps the lookup to user tables.
      iField += " AND sysobjects.xtype='U' ";
      iField += "ORDER BY sysobjects.name,syscolumns.colid";

      this.SqlStatement = iField;

      this.Command = newCommand(server,this.SqlStatement);

      if(Command == null)
        return null;

      Command.Parameters.AddWithValue("@tableName", tableName ?? "");
      Command.Parameters.AddWithValue("@fieldName", fieldName ?? "");

      if (!ExecuteReader(Command))
      {
        terminate();
        return null;
      }

      if (read())
      {
        _fieldData.Add(new string[1, 3, 1] { { { get("column_name") }, { get("datatype") }, { get("length") } } });
      }
      terminate();

      return _fieldData;

    }

    /// <summary>
    /// Works entirely on the sqlSource argument and its ServerSource, not on this instance. It
    /// returns false when no row matches or any step fails.
    /// </summary>
    public bool AllowNull(string tableName, string fieldName, lizardSQLSource sqlSource)
    {
      string iField;

      bool allowNull = false;
      iField = "SELECT table_name=sysobjects.name, ";
      iField += "column_name=syscolumns.name, ";
      iField += "datatype=systypes.name, ";
      iField += "length=syscolumns.length, ";
      iField += "allownull=syscolumns.isnullable ";
      iField += "FROM sysobjects ";
      iField += "JOIN syscolumns ON sysobjects.id = syscolumns.id ";
      iField += "JOIN systypes ON syscolumns.xtype=systypes.xtype ";
      iField += "WHERE sysobjects.name=@tableName";
      iField += " AND syscolumns.name = @fieldName";
      iField += " AND sysobjects.xtype='U' ";
      iField += "ORDER BY sysobjects.name,syscolumns.colid";

      sqlSource.SqlStatement = iField;

      sqlSource.Command = sqlSource.newCommand(sqlSource.ServerSource,sqlSource.SqlStatement);

      if(sqlSource.Command == null)
        return false;

      sqlSource.Command.Parameters.AddWithValue("@tableName", tableName ?? "");
      sqlSource.Command.Parameters.AddWithValue("@fieldName", fieldName ?? "");

      if (sqlSource.ExecuteReader(sqlSource.Command) == false)
      {
        sqlSource.terminate();
        return false;
      }

      try
      {
        if (sqlSource.read())
        {
          // The catalog gives isnullable as 0 or 1: "1" parses to 1, which gives true, and "0"
          // gives false.
          int iAll = int.Parse(sqlSource.get("allowNull"));
          if (iAll == 0)
          {
            allowNull = false;
          }
          else
          {
            allowNull = true;
          }
        }
      }
      catch(System.Data.SqlClient.SqlException ex)
      {
        DisplaySqlErrors(ex);
      }


      sqlSource.terminate();

      return allowNull;

    }
    #endregion

    /// <summary>
    /// Each error overwrites lasterror, so global.lastError ends up with the server and message of
    /// the last error in the collection only. global.error is set only when the collection holds at
    /// least one error.
    /// </summary>
    private void DisplaySqlErrors(System.Data.SqlClient.SqlException exception)
    {
      string lasterror = "";
      for (int i = 0; i < exception.Errors.Count; i++)
      {
        lasterror = "Server name: " +
            exception.Errors[i].Server + "\r\n\r\n";
        lasterror = (lasterror + exception.Errors[i].Message) + "\n\r";
        global.lastError = lasterror;
        global.error = true;

      }
    }
    /// <summary>
    /// The statement must return a column named "datatype". Returns null when the command fails or
    /// no row comes back. The connection is closed before it returns.
    /// </summary>
    internal object GetSqlDataType(string sql, lizardSQLSource sq)
    {
      object obj = null;
      sq.SqlStatement = sql;
      // Uses sq's own fields and ServerSource, so this instance's connection state is left
      // untouched.
      sq.Command = sq.newCommand(sq.ServerSource, sq.SqlStatement);
      if (sq.Command == null)
        return obj;
      if (!sq.ExecuteReader(sq.Command))
      {
        sq.terminate();
        return null;
      }
      if (sq.read())
      {
        obj = sq.get("datatype");
      }
      sq.terminate();
      return obj;
    }


    #region Component Designer generated code
    /// <summary>
    /// Disposes only the components container. Connections are closed through terminate.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
    }
    #endregion
  }
}
