/*
 * A check box whose checked state is bound to one column of a database table through a
 * lizardSQLSource. At design time, setting Connect prompts to activate the server and the source's
 * connection, then fetches table names. Setting TableName fetches that table's field names, and
 * setting FillControl builds a SELECT of the record id and the field into the source's
 * SqlStatement. LoadData then runs that statement, sets Checked from the first row, and optionally
 * keeps the field definitions and record id. SqlDataSource must be set before Connect, and
 * TableName, FieldName and RecordIdFieldName before FillControl, or no statement is built.
 */
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

namespace LizardControls
	
{
	[LicenseProviderAttribute(typeof(lizardLicenceProvider))]
	[ToolboxBitmapAttribute(@"C:\Dev\myControls\Resources\checkbox.bmp")]
	public class lizardCheckBox : CheckBox
	{
	    public lizardCheckBox()
		{
	        this.InitializeComponent();
	        // Validate throws when no licence is granted. Otherwise the type name of the returned
	        // licence decides canDesign, and any other licence type leaves it at its default of
	        // false.
	        license = LicenseManager.Validate(typeof(lizardCheckBox), this);
	        if (license.GetType().Name == "RunTimeLicence")
	         {
	             canDesign = false;
	         }
	        if ((license.GetType().Name == "DesignTimeLicence"))
			{
				 canDesign = true;
			 } 
		}

	    /// <summary>
	    /// The finalizer passes false, so the components container is skipped and only the base
	    /// control's cleanup runs.
	    /// </summary>
	    ~lizardCheckBox()
		{
	        Dispose(false);
		}
		
		// internal types
		private int _fieldOrder = -1;
		private string _group = "(none)";
		private bool _wantRecordId = true;
		internal string token = "'";

		private bool _connect, _fillControl ;
		
		private string _prettyName = null;
		private string _fieldName;
		
		private string _tableName;

		private string _recordIdFieldName;

		internal object FieldDataType = null;
		
		private System.ComponentModel.License license;
		internal bool canDesign;
		
		[Category("Lizards"), Description("true, gets table and field names to choose from, must have SqlDataSource set...")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool Connect
		{
			get { return _connect; }
			set
			{
				// Without a SqlDataSource, Connect is false. Unlike the list box, the
				// user's answers do not stop the table lookup; gotTableValues records whether
				// GetTables succeeded.
				if (sq != null) _connect = value;
				else _connect = false;
				// From here sq is non-null, because _connect can only become true when a source
				// was set.
				if (_connect == true)
				{
					if (sq.ServerSource.Connect == false)
					{
						string msg = sq.ServerSource.GetType().Name + ": ";
						msg = msg + "Property for " + this.sq.GetType().Name + ": ";
						msg = msg + " Connect is False, activate Y/N?";
						result = MessageBox.Show(msg, "Database Server Not Activated", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						if (result == DialogResult.Yes)
						{
							this.SqlDataSource.ServerSource.Connect = true;
						}
					}
					if (sq.sqlConnect == false) 
					{
						string msg = this.sq.GetType().Name + ": ";
						msg = msg + "Property SqlConnect is False, connect Y/N?";
						result = MessageBox.Show(msg, "Database Connect", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						if (result == DialogResult.Yes)
						{
							sq.sqlConnect = true;
						}
					}
					 gotTableValues = global.GetTables(SqlDataSource.ServerSource);
				}
				else
				{
					// Turning Connect off, or setting it without a source, clears the flags and
					// names and unchecks the box, so a later connect starts from scratch.
					clearValues();
				}
			}
		}
		
		private void setServer()
		{
			
		}

		private DialogResult result;

		[Category("Lizards"), Description("true, Runs the generated SQL statement and fills the control with return value, ...")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool FillControl
		{
			// The flag is always stored, but the statement is built only while connected. The
			// query itself is not run here; that is left to LoadData.
			get { return _fillControl; }
			set 
				{
					_fillControl = value; 
					if (_fillControl == true && _connect == true) 
					{
						this.makeSqlStatement();
					}
				}
		}
		
		internal void clearValues()
		{
			gotFieldValues = false;
			gotLinkTable = false;
			gotTableValues = false;
			// When this runs from Connect's setter, _connect is already false, so the TableName
			// setter skips its field lookup.
			this.TableName = null;
			this.FieldName = null;
			this.RecordIdFieldName = null;
			this.Checked = false;
		}
		
		[Category("Lizards"), Description("A list of database table names, SqlDataSource must be set and connect must be true...")]
		[TypeConverterAttribute(typeof(SourceTypePropertyGridTableEditor.TableConverter))]
		public string TableName
		{
			get { return _tableName; }
			set
				{
					_tableName = value;
					if (_connect == true)
					{
						// Each change of table while connected fetches that table's fields, and
						// gotFieldValues records whether GetFields succeeded.
						gotFieldValues = global.GetFields(_tableName, SqlDataSource.ServerSource);
					}
				}
		}
		
		[Category("Lizards"), Description("A list of field names within the table selected in TableName property, SqlDataSource must be set to an instance of lizardSQLSource, connect must also be true..."), 
		 TypeConverterAttribute(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
		public string FieldName
		{
			get { return _fieldName; }
			set {
					_fieldName = value;
				}
		}
		
		[Category("Lizards"), Description("The Name of identity column within the table selected in thye TableName property..."),
		TypeConverterAttribute(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
		public string RecordIdFieldName
		{
			get { return _recordIdFieldName; }
			set
							{ 
					_recordIdFieldName = value;
				}
		}
		

		[Category("Lizards")]
		[Description("The rank order for the field when moving from one to the next, this is zero based and does NOT need to be in the same order as in the database table...")]


		public int FieldOrder
		{
			get { return _fieldOrder; }
			set { _fieldOrder = value; }
		}

		[Category("Lizards")]
		[Description("A unique name you give to a collection of controls for the purpose of data entry, ...")]
		public string ControlGroup {
			get { return _group; }
			set { _group = value; }
		}
		
		[Category("Lizards")]
		[Description("A stylized version of the control name, eg. teCustomerName converts to Customer Name, ...")]
		public string PrettyName 
		{
			get 
			{
				// The value is always recomputed from the control's Name, so the stored field is
				// only a cache. A value passed to the setter is ignored; the setter recomputes
				// from Name and copies the result into Text.
				_prettyName = common.prettyName (this.Name); 
				return _prettyName;
			}
			set 
			{
				_prettyName = common.prettyName(this.Name); 
				this.Text = _prettyName;
			}
		}
		
		
		lizardSQLSource sq;
		
		[Category("Lizards")]
		[Description("The lizardSqlSource associated with this control, this will be used to get data from the selected database...")]
		public lizardSQLSource SqlDataSource
		{
			get { return sq; }
			set { sq = value; }
		}
		
		
		
		[Category("Lizards")]
		[Description("true, Stores the record id for use when needed, ...")]
		public bool WantRecordId
		{
			get { return _wantRecordId; }
			set { _wantRecordId = value; }
		}
		
		bool _wantFieldDef;
		
		lizardLabel lb = new lizardLabel();

		[Category("Lizards")]
		[Description("A Label asssociated with this control, provides visual prompts for the control...")]
		public lizardLabel ControlLabel 
		{
			get { return lb; }
			// A new label is accepted only when PrettyName is not empty; otherwise the label
			// created with the control is kept.
			set { if (this.PrettyName != "") 
				{lb = value;
					}
			}
		}
		
		[Category("Lizards")]
		[Description("true, Gets field definitions from the database for the controls associated field, ...")]
		public bool WantFieldDef
		{
			get { return _wantFieldDef; }
			set { _wantFieldDef = value; }
		}

		private string _fieldAssist;
		
		[Category("Lizards")]
		[Description("Message to show users what is required when entering data into the field, ...")]
		public string FieldAssistMessage 
		{
			get { return _fieldAssist; }
			set { _fieldAssist = value; }
		}
		
		private bool _showFieldAssist;
		
		[Category("Lizards")]
		[Description("true, Show the FieldAssistMessage, ...")]
		public bool ShowFieldAssist
		{
			get { return _showFieldAssist; }
			set { _showFieldAssist = value; }
		}

		internal bool gotFieldValues = false;
		internal bool gotTableValues = false;
		internal bool gotLinkTable = false;
		
		void makeSqlStatement()
		{
			// A source and all three names are required; if any is missing, the source's previous
			// SqlStatement stays. For example, TableName Customers, RecordIdFieldName Id and
			// FieldName Active give SELECT Customers.Id, Customers.Active From Customers ORDER BY
			// Active.
			if ((!string.IsNullOrEmpty(this._tableName)) && (this.sq != null) && (!string.IsNullOrEmpty(this._recordIdFieldName)) && (!string.IsNullOrEmpty(this._fieldName)))
			{
				string sqlStmt;
				sqlStmt = "SELECT " + this._tableName + "." + this._recordIdFieldName;
				sqlStmt = sqlStmt + ", " + this._tableName + "." + this._fieldName;
				sqlStmt = sqlStmt +  " From " + this._tableName  + " ORDER BY " + this._fieldName;
				this.sq.SqlStatement = sqlStmt;
			}
		}


		/// <summary>
		/// _fieldData receives field definitions when LoadData runs with WantFieldDef true, and
		/// _recordId receives the row's id when WantRecordId is true.
		/// </summary>
		private System.Collections.ObjectModel.Collection<string[,,]> _fieldData = new System.Collections.ObjectModel.Collection<string[,,]>();
		int _recordId;

		public void LoadData()
		{
			// sq must already be set. The method returns without changing Checked when the source
			// is not connected, when no command can be built, or when the reader fails.
			if (sq.sqlConnect == false) return;

			sq.Command = sq.newCommand(sq.ServerSource, sq.SqlStatement);
			if (sq.Command == null || !sq.ExecuteReader(sq.Command)) return;
			// Only the first row is used, and any further rows are ignored.
			if (sq.read()) 
			{
				// A bit column reads "True" or "False"; a numeric one is checked when it reads
				// "1", and a NULL leaves the box unchecked.
				string value = sq.get(_fieldName);
				bool isChecked;
				// For example, "False" parses to false, " 1 " trims to "1" and checks the box, and
				// "0" or "2" leave it unchecked.
				this.Checked = bool.TryParse(value, out isChecked) ? isChecked : value.Trim() == "1";
				if(this.WantFieldDef == true)
				{ //add field definitions to a collection property, which is to be available at runtime...
					this._fieldData = sq.FieldData(this.TableName, this.FieldName, this.SqlDataSource.ServerSource);
				}
				
				// The id column must read as an integer, since int.Parse throws otherwise.
				if (this.WantRecordId ) 
				{
					// get record id, for change retrieval later...
					_recordId = int.Parse(sq.get(RecordIdFieldName));
				}
			}
			// terminate is reached whenever the reader opened, whether or not a row was read.
			sq.terminate();


		}
		
		// Public Methods

		internal void SetFocus()
		{
			this.Select();
		}

		/// <summary>
		/// The components container is disposed only on explicit disposal; the finalizer path skips
		/// it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		


		/// <summary>
		/// Layout is only suspended and resumed, and no child components are created, so components
		/// stays null.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// lizardCheckBox
			// 
			this.ResumeLayout(false);
		}
		
		private IContainer components;
	}
}
