/*
 * A list box filled from one column of a database table through a lizardSQLSource. Each row's
 * integer record id is kept in a parallel array, so the selected item can be mapped back to its
 * row. Connect prompts to activate the server and the source's connection, then fetches table
 * names, and TableName fetches field names. FillControl builds a SELECT of the id and the field
 * and loads it at once; turning either flag off empties the list. Execute sets Connect before
 * FillControl, because FillControl loads only while Connect is true, and SelectedRecordId reads
 * the id array at SelectedIndex.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.OleDb;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Linq;

namespace LizardControls
	
{
	[Serializable()]
	[LicenseProvider(typeof(lizardLicenceProvider))]
	[ToolboxBitmapAttribute(@"C:\Dev\myControls\Resources\listbox.bmp")]
	public class lizardListBox : ListBox
	{
	    public lizardListBox()
		{
	        this.InitializeComponent();
	        // As in the check box, the licence type name decides canDesign, and any other licence
	        // type leaves it false.
	        license = LicenseManager.Validate(typeof(lizardListBox), this);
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
	    /// The finalizer calls the base Dispose directly with false, so this class's override and
	    /// its components cleanup are not reached.
	    /// </summary>
	    ~lizardListBox()
	    {
	    	base.Dispose(false);
	    }
		
	    /// <summary>
	    /// ControlLabel's setter calls this to copy PrettyName into the label's Text. The null
	    /// check on lb lets it run when no label is attached.
	    /// </summary>
	    private void lizardListBox_CursorChanged(object sender, EventArgs e)
		{
		   if (!(this.lb == null)) 
			{
			ControlLabel.Text = this.PrettyName;
			}
		}
	    
		// internal types
		private int _fieldOrder = -1;
		private string _group = "(none)";
		private bool _wantRecordId = true;
		internal string token = "'";
		/// <summary>
		/// success decides whether Connect's setter fetches tables, and it is reset to true at the
		/// start of each connect attempt.
		/// </summary>
		private bool success = true;

		private global::System.ComponentModel.License license;
		internal bool canDesign;
		
		[Category("Lizards"), Description("true, gets table and field names to choose from, must have SqlDataSource set...")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool Connect
		{
			get { return _connect; }
			// The value is stored only when SqlDataSource is set; otherwise Connect is false.
			// The user is asked about the server first, then about SqlConnect, and the table list
			// is fetched last.
			set
				{
					if (sq != null) _connect = value;
					else _connect = false;
					if (_connect == true)
					{
						success = true;
						if (this != null)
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
									// After the server is activated, an InitialCatalog of "(none)"
									// is replaced by the second entry of Catalogs when there are
									// at least two. With one catalog or none, it stays "(none)".
									if (this.SqlDataSource.ServerSource.InitialCatalog == "(none)") 
									{
										if (this.SqlDataSource.ServerSource.Catalogs != null)
										{
											if (this.SqlDataSource.ServerSource.Catalogs.Length > 1)
											{
												this.SqlDataSource.ServerSource.InitialCatalog = this.SqlDataSource.ServerSource.Catalogs[1];
											}
										}
									}
									// When both prompts appear, the second answer overwrites the
									// first and alone decides whether tables are fetched. When
									// neither prompt appears, tables are fetched.
									success = true;
								}
								else
								{
									success = false;
								}
							}
						if (sq.sqlConnect == false)
						{
							string msg = sq.GetType().Name + ": ";
							msg = msg + "Property SqlConnect is False, connect Y/N?";
							result = MessageBox.Show(msg, "Database Connect", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
							if (result == DialogResult.Yes)
							{
								sq.sqlConnect = true;
								success = true;
							}
							else
							{
								success = false;
							}
						}
						// Unlike the check box, the result of GetTables is discarded here and
						// gotTableValues is not updated.
						if (success == true) 
						{
							// get tables in SqlDataSource.ServerSource.InitialCatalog
							global.GetTables(this.SqlDataSource.ServerSource);
						}
						}
					}
					else
					{
						// Turning Connect off empties the list and, through FillControl's setter,
						// sets _execute back to false.
						this.Items.Clear();
						FillControl = false;
					}
				}
		}
		private DialogResult result;

		private bool _connect, _execute ;

		private string _prettyName = null;
		private string _fieldName;

		private string _tableName;
		
		lizardSQLSource sq;

		int[] _recordIds = null;

		[Category("Lizards"), Description("true, fills the control with values from the database, ...")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool FillControl
		{
			get { return _execute; }
			set 
				{
					_execute = value; 
					// Loading happens only when both flags are true. Any other combination forces
					// _execute to false and empties the list, so setting FillControl before
					// Connect leaves it false.
					if (_execute == true && _connect == true) 
					{
						this.makeSqlStatement();
						LoadData();
					}
					else 
						{
							_execute = false;
							this.Items.Clear();
						}
				}
		}

		int element;

		private string _recordIdFieldName;

		internal object FieldDataType = null;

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
						// The result of GetFields is not stored here, so gotFieldValues keeps its
						// earlier value.
						global.GetFields(_tableName, SqlDataSource.ServerSource);
					}
				}
		}
		
		[Category("Lizards"), 
			Description("A list of field names within the table selected in TableName property, SqlDataSource must be set to an instance of lizardSQLSource, connect must also be true..."),
			 TypeConverterAttribute(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
		public string FieldName
		{
			get { return _fieldName; }
			set
				{
					if (_fieldName != value)
					{
						_fieldName = value;
					}
				}
		}
		
		[Category("Lizards")]
		[Description("The Name of identity column within the table selected in thye TableName property...")]
 		[TypeConverterAttribute(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
		public string RecordIdFieldName
		{
			get { return _recordIdFieldName; }
			set
				{
					_recordIdFieldName = value;
				}
		}

		
		void makeSqlStatement()
		{
			// Requires FieldName, RecordIdFieldName and a source. For example, TableName Parts,
			// RecordIdFieldName PartId and FieldName Title give SELECT Parts.PartId, Parts.Title
			// From Parts ORDER BY Title. If a required value is missing, the previous statement
			// stays.
			if ((!string.IsNullOrEmpty(_fieldName)) && (this.sq != null) && (!string.IsNullOrEmpty(this.RecordIdFieldName)))
			{
				string sqlStmt;
				sqlStmt = "SELECT " + TableName + "." + this.RecordIdFieldName;
				sqlStmt = sqlStmt + ", " + TableName + "." + this.FieldName;
				sqlStmt = sqlStmt +  " From " + TableName  + " ORDER BY " + this.FieldName;
				SqlDataSource.SqlStatement = sqlStmt;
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
			// The getter always recomputes from Name. The setter ignores its argument and only
			// refreshes _prettyName.
			get { return common.prettyName (this.Name); }
			set { _prettyName = common.prettyName(this.Name); }

		}
		
		[Category("Lizards")]
		[Description("The lizardSqlSource associated with this control, this will be used to get data from the selected database...")]
		public lizardSQLSource SqlDataSource
		{
			get { return sq; }
			set { sq = value; }
		}

		[Category("Lizards")]
		[Description("true, Stores the record id for use when needed, ...")]
		public int SelectedRecordId()
		{
			// Returns -1 when ids are not kept, nothing was loaded, nothing is selected, or the
			// index lies past the array. For example, after rows with ids 7, 9 and 12, selecting
			// the second item returns 9.
			if (WantRecordId && _recordIds != null && this.SelectedIndex >= 0 && this.SelectedIndex < _recordIds.Length)
			{
				return _recordIds[ this.SelectedIndex ];
			}
			else 
			{ 
				return -1;
			}
		}
		
		[Category("Lizards")]
		[Description("bool, Store the identity column value, ...")]
		public bool WantRecordId
		{
			get { return _wantRecordId; }
			set { _wantRecordId = value; }
		}

		/// <summary>
		/// There is no label by default, unlike the check box, which creates one.
		/// </summary>
		lizardLabel lb = null;

		[Category("Lizards")]
		[Description("A Label asssociated with this control, provides visual prompts for the control...")]
		public lizardLabel ControlLabel 
		{
			get { return lb; }
			set 
			{
				lb = value;
				{
					if (lb != null) 
						//update prompt when cursur changes
					{
						this.lizardListBox_CursorChanged(this, new EventArgs ());  
					}
				}
			}
		}



		private string _fieldAssist;
		
		[Category("Lizards")]
		[Description("A message to show user what is required in the field, ...")]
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

		/// <summary>
		/// Warns and stops when the source or FieldName is missing, and stops quietly when the
		/// source is not connected. Otherwise the list is cleared before querying, so a failed
		/// command leaves it empty.
		/// </summary>
		internal void LoadData()
		{
			//define source of listbox items
			if (sq == null)
			{
				MessageBox.Show(this.Name + " SQL Data Source not set..", "Control Association", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (this.FieldName == null)
			{
				MessageBox.Show(this.Name + " SQL Data Source [FieldName] not set..", "Control Association", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if (sq.sqlConnect == false) return;
			this.Items.Clear();
			
			// Resetting the array to one slot and element to zero restarts id collection for this
			// load.
			if (WantRecordId)
			{
				Array.Resize(ref _recordIds, 1);
				element = 0;
			}
			sq.Command = sq.newCommand(sq.ServerSource, sq.SqlStatement);
			if (sq.Command == null || !sq.ExecuteReader(sq.Command)) return;
			while (true)
			{
				if (!sq.read()) break;
				this.Items.Add(sq.get(_fieldName) ); 
				if (WantRecordId)
				{
					// The array grows by one per row, so index element matches the item just
					// added. After rows with ids 4 and 8, _recordIds is {4, 8} and element is 2.
					Array.Resize(ref _recordIds, element + 1);
					// get record id, for change retrieval later...
					_recordIds[element] = int.Parse(sq.get(_recordIdFieldName)) ;
					element++;
				}
			}
			sq.terminate();
			// The first item is selected after a load that returned rows. With no rows, Text shows
			// a placeholder instead.
			if (this.Items.Count > 0)
			{
				this.SelectedIndex = 0;
				this.Text = this.SelectedItem.ToString ();
			}
			else 
				this.Text = "<Data not available...>";
		}

		internal void SetFocus()
		{
			this.Select();
		}
		


		// Public Methods
		
		public void  Execute(bool connect)
		{
			// execute all from lizardPanel when button clicked
			if (connect) 
			{
				// Connect must be set first, because FillControl's setter loads only when _connect
				// is already true. When connect is false, nothing changes.
				this.Connect = true;
				this.FillControl = true;
			}
		}
		
		/// <summary>
		/// The components container is disposed only on explicit disposal; the finalizer above
		/// bypasses this override.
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
		/// Layout is only suspended and resumed, and components is never assigned.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// lizardListBox
			// 
			
			this.ResumeLayout(false);
		}
		
		private IContainer components;
	}
}
