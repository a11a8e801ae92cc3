/*
 * Subclasses DataGridView to build a SELECT statement from its own properties, run it through a
 * lizardSQLSource and add the results as grid rows one cell at a time. String properties such as
 * FieldList, LookUpFields, TotalFields and ColWidths are parsed when set into private arrays, and
 * LoadData later reads those arrays to build the query, the JOINs, the column widths and an
 * optional totals row. For each cell, the column's SQL Server type is read from sysobjects,
 * syscolumns and systypes, and the result picks a check box or text cell. Loading is driven by the
 * Connect and FillControl setters, and Connect must be true before FillControl will load anything;
 * Fill sets both in that order. A design-time licence class and a property-grid string converter
 * backed by a static name list complete the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace LizardControls
{
	/// <summary>
	/// Represents a Windows Forms data (DataGridView) control.
	/// </summary>
	[ToolboxBitmap(@"C:\Dev\myControls\Resources\datagrid.bmp")]
	[LicenseProvider(typeof(lizardLicenceProvider))]
	[System.Serializable()]
	public class lizardDataGridView : DataGridView
	{
		#region fields
		/// <summary>
		/// Container created by InitializeComponent and released by Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		// private variables
		private int _selectedRow = -1;
		/// <summary>
		/// One entry per field parsed from TotalFields; LoadData sets each entry's column, adds
		/// every cell value to its total, and zeroes the total once it has been written to the
		/// totals row.
		/// </summary>
		private lizardDataGridView.fieldTotals[] ft = new fieldTotals[0];
		/// <summary>
		/// One entry per lookup parsed from LookUpFields; each entry replaces a matching field in
		/// the SELECT list and adds one JOIN.
		/// </summary>
		private lizardDataGridView.linkFields[] lf = new linkFields[0];
		private System.ComponentModel.License license = null;
		/// <summary>
		/// Set by the constructor from the name of the licence type that validation returns.
		/// </summary>
		internal bool canDesign = false;
		private bool _switchRowColors = false;
		/// <summary>
		/// Toggled for every row read while SwitchRowColors is on and never reset between loads, so
		/// the first row of a load gets AltRowColor only if the previous load read an even number
		/// of rows.
		/// </summary>
		private bool flipColor = true;
		private bool _connect = false;
		private bool _fill = false;
		private string _prettyName = null;
		private string _tableName = null;
		private string _orderBy = null;
		private string _where = "";
		private object[] FieldDataType = new object[0];
		private bool _wantRecordId = false;
		private string _recordIdFieldName;
		private string _lookupFields;
		private string _totalsFields;
		private Color _rowColor;
		private Color _altRowColor;
		private Color _TotalsRowColor;
		/// <summary>
		/// Numeric format taken from the parentheses in TotalFields and passed to double.ToString
		/// for the totals; it keeps its previous value when TotalFields has no ';'.
		/// </summary>
		private string format;
		internal bool rowDirty = false;
		internal string cellBuff = null;
		internal bool gotFieldValues = false;
		internal bool gotTableValues = false;
		internal bool gotLinkTable = false;
		internal int[] dirtyRows = new int[0];
		/// <summary>
		/// Runs parallel to the grid rows, with record ids added only when WantRecordId is true;
		/// GetRecordId reads it.
		/// </summary>
		private int[] recordIds = new int[0];
		/// <summary>
		/// Trimmed field names parsed from FieldList; LoadData() passes this same array on to
		/// LoadData(string[]).
		/// </summary>
		private string[] _fieldList = new string[0];
		private lizardSQLSource sq = null;
		private lizardLabel lb = null;
		/// <summary>
		/// Width strings, one per column, built by setColumnWidthsArray and parsed with int.Parse
		/// after rows are loaded.
		/// </summary>
		private string[] colWidths = new string[0];
		private string _colWidths = null;
		/// <summary>
		/// Raw FieldList text returned by the getter; the "(none)" default is never parsed, so
		/// _fieldList starts empty.
		/// </summary>
		private string _fieldListValues = "(none)";
		private System.Windows.Forms.DialogResult result;
		#endregion

		#region dispose
		protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit Dispose, not during finalization.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region constructor / destructor
		public lizardDataGridView() : base()
		{
			InitializeComponent();
			// LicenseManager.Validate throws a LicenseException when no valid licence is granted,
			// so construction fails in that case.
			license = System.ComponentModel.LicenseManager.Validate(typeof(lizardDataGridView), this);
			if (license.GetType().Name == "RunTimeLicence") {
				canDesign = false;
			}
			if (license.GetType().Name == "DesignTimeLicence") {
				canDesign = true;
			}
			
			// Keeps SelectedRow in step with the row the user enters.
			RowEnter += 
				new DataGridViewCellEventHandler(lizardDataGridView_RowEnter);
		}

		~lizardDataGridView()
		{
			base.Dispose(false);
		}
		#endregion

		#region events
		void lizardDataGridView_RowEnter(object sender, DataGridViewCellEventArgs e)
		{
			SelectedRow = e.RowIndex;
		}

		private void lizardDataGridView_BorderStyleChanged(object sender, EventArgs e)
		{
			if (lb != null) {
				// The label shows PrettyName, which is derived from this control's Name.
				ControlLabel.Text = PrettyName;
			}
		}
		#endregion

		#region properties
		[Category("Lizards"),
		Description("true, sets the connection state and gets table and field names from database, ...")]
		[System.ComponentModel.DesignerSerializationVisibility
		(DesignerSerializationVisibility.Content)]
		public bool Connect
		{
			get {
				return _connect;
			}	
			set {
				// The flag is stored before any checks, so the getter reports true even when the
				// setter returns early for lack of a SqlDataSource.
				_connect = value;
				if(_connect) {
					if(this != null) {
						if (this.SqlDataSource != null) {
							// Offers first to activate the server source and then to connect;
							// answering No only leaves that flag false, and execution still
							// continues to GetTables.
							if (!this.SqlDataSource.ServerSource.Connect) {
								string m = this.SqlDataSource.ServerSource.GetType().Name + ": ";
								m = m + "Property for " + this.SqlDataSource.GetType().Name + ": ";
								m = m + " Connect is False, activate Y/N?";
								result = MessageBox.Show(m
								                      , "Database Server Not Activated"
								                      , MessageBoxButtons.YesNo
								                      , MessageBoxIcon.Asterisk
								                     );
								if(result == DialogResult.Yes) {
									this.SqlDataSource.ServerSource.Connect = true;
								}
							}
							if (!this.SqlDataSource.sqlConnect) {
								string m = this.SqlDataSource.GetType().Name + ": ";
								m = m + "Property SqlConnect is False, connect Y/N?";
								result = MessageBox.Show(m
								                      , "Database Connect"
								                      , MessageBoxButtons.YesNo
								                      , MessageBoxIcon.Asterisk
								                     );
								if(result == DialogResult.Yes) {
									this.SqlDataSource.sqlConnect = true;
								}
							}
						}
						else {
							// Without a SqlDataSource no tables are fetched and nothing is loaded.
							return;
						}
					}						
					@global.GetTables(this.SqlDataSource.ServerSource);
				}
				else {
					// Turning Connect off clears the rows; setting FillControl false then only
					// stores the flag, because loading needs both flags.
					if(Rows != null) {
						Rows.Clear();
					}
					FillControl = false;
				}
			}
		}		
		
		[Category("Lizards"),
		Description("true, fills the control with values from the database, ...")]
		[System.ComponentModel.DesignerSerializationVisibility
		(DesignerSerializationVisibility.Content)]
		public bool FillControl
		{
			get {return _fill;}
			set {
				_fill = value;
				// Loading also needs a parsed field list, an sq and its ServerSource; if either of
				// the last two is missing, _fill stays true without any load.
				if(_fill && _connect) {
					if(_fieldList.Length > 0) {
						if(sq != null) {
							if(sq.ServerSource != null) {
								LoadData(_fieldList);
							}
						}
					}
					else {
						// With an empty field list the fill request is cancelled and the grid is
						// cut back to a single row.
						_fill = false;
						if(RowCount > 0) {RowCount = 1;}
					}					
				}
			}
		}

		[Category("Lizards"),
		Description("A list of database table names, SqlDataSource must be set and connect must be true..."),
		TypeConverter(typeof(SourceTypePropertyGridTableEditor.TableConverter))]
		public string TableName
		{
			get {return _tableName;}
			set {
				_tableName = value;
				// While connected, every assignment, including the one made by getFieldsFromSql,
				// asks @global.GetFields for that table's fields.
				if(_connect) {
					@global.GetFields(_tableName
					                  , SqlDataSource.ServerSource
					                 );
				}
			}
		}
		
		[Category("Lizards"),
		Description("The Name of identity column within the table selected in thye TableName property..."),
		TypeConverter(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
		public string RecordIdFieldName
		{
			get {return _recordIdFieldName;}
			set {_recordIdFieldName = value;}
		}
		
		[Category("Lizards"),
		Description("The Where part of an sql statement, eg SELECT <fields> FROM <table> WHERE <field> = ..."),
		Editor(typeof(lizardEditor), typeof(UITypeEditor))]
		public string WherePart
		{
			get {
				return _where;
			}
			set {
				_where = value;
			}
		}
		
		[Category("Lizards"),
		Description("The Order By part of sql statement, eg SELECT <fields> FROM <table> WHERE <field> = <value> ORDER BY <field(s)>"),
		Editor(typeof(lizardEditor), typeof(UITypeEditor))]
		public string OrderByPart
		{
			get {return _orderBy;}
			set {_orderBy = value;}
		}
		
		[Category("Lizards"),
		Description("The Row currently selected row index in the grid.")]
		public int SelectedRow
		{
			get { return _selectedRow;}
			set {
				_selectedRow = value;
			}
			
		}
		
		[Category("Lizards"),
		Description("A comma seperated list of column widths, the number of column widths must match the number of fields in the FieldList property.\r\nDefault = 100"),
		Editor(typeof(lizardEditor), typeof(UITypeEditor))]
		public string ColWidths
		{
			get {return _colWidths;}
			set {_colWidths = value;}
		}
		
		[Category("Lizards"),
		Description("A comma seperated list of field names for the grid to get from the database table, < tablename.fieldname1,tablename.fieldname2 etc..> do not include <>"),
		Editor(typeof(lizardEditor), typeof(UITypeEditor))]
		public string FieldList
		{
			get {return _fieldListValues;}
			set {
				_fieldListValues = value;
				// Splits on commas and trims each part; for example "t.a, t.b,t.c" gives
				// ["t.a","t.b","t.c"]. The loop needs a comma past index 0, so ",a" is kept as one
				// entry. An empty string leaves the earlier _fieldList in place.
				if(value.Length > 0) {
					// Cleared first so entries from an earlier value do not remain.
					System.Array.Resize(ref _fieldList, 0);
					string str1 = value;
					string buff = "";
					while(str1.IndexOf(",") > 0) {
						buff = str1.Substring(0,str1.IndexOf(","));
						str1 = str1.Remove(0, str1.IndexOf(",")+1);
						System.Array.Resize(ref _fieldList, _fieldList.Length+1);
						_fieldList[_fieldList.Length-1] = buff.Trim();
					}	
					if(str1.Length > 0) {
						System.Array.Resize(ref _fieldList, _fieldList.Length+1);
						buff = str1;
						_fieldList[_fieldList.Length-1] = buff.Trim();
					}	
				}
			}
		}

		[Category("Lizards"),
		Description("The lizardSqlSource associated with this control, this will be used to get data from the selected database...")]
		public lizardSQLSource SqlDataSource
		{
			get { return sq;}
			set { sq = value;}
		}
		
		[Category("Lizards"),
		Description("A stylized version of the control name, eg. teCustomerName converts to Customer Name, ...")]
		public string PrettyName
		{
			get {
				// Recomputed from Name on every read.
				return common.prettyName(this.Name);
			}
			set {
				_prettyName = common.prettyName(this.Name);
			}
		}
		
		[Category("Lizards"),
		Description("A Label asssociated with this control, provides visual prompts for the control...")]
		public lizardLabel ControlLabel
		{
			get {return lb;}
			set {
				lb = value;
				if(lb != null) {
					// Assigning a label sets its text at once.
					lizardDataGridView_BorderStyleChanged(this, new EventArgs());
				}
			}
		}
		
		[Category("Lizards"),
		Description("true, Stores the record id for use when needed, ...")]
		public bool WantRecordId 
		{
			get {return _wantRecordId;}
			set {_wantRecordId = value;}
		}
	
		[Category("Lizards"),
		Description("Where to get field value where fields are links in a look-up table, format < sourceTableName.postId,linkTableName.id:<field to return>; > do not include <>..."),
		Editor(typeof(lizardEditor), typeof(UITypeEditor))]
		public string LookUpFields
		{
			get {return _lookupFields;}
			set {
				_lookupFields = value;
				// Reparsed on every assignment.
				setLinkFields(value);
			}
		}
		
		[Category("Lizards"),
		Description("The default row color, ...")]
		public Color DefaultRowColor 
		{
			get {return _rowColor;}
			set {_rowColor = value;}
		}
		
		[Category("Lizards"),
		Description("The alternate row color for banding, ...")]
		public Color AltRowColor 
		{
			get {return _altRowColor;}
			set {_altRowColor = value;}
		}
		
		[Category("Lizards"),
		Description("The color to use on the Totals row., ...")]
		public Color TotalsRowColor 
		{
			get {return _TotalsRowColor;}
			set {_TotalsRowColor = value;}
		}
		
		[Editor(typeof(lizardEditor), typeof(UITypeEditor)),
		Category("Lizards"),
		Description("a list of fields to calculate a total value and show in the last row of the data grid, prototype < tableName.cost,tableName.lineTotal;(###,###,##0.00) > do not include <>...")]
		public string TotalFields
		{
			get {return _totalsFields;}
			set {
				_totalsFields = value;
				// Reparsed on every assignment.
				setFieldTotalsArray(value);
			}
		}
		
		[Category("Lizards"),
		Description("true, alternate the row colors using the DefaultRowColor and the AltRowColor selected., ...")]
		public bool SwitchRowColors
		{
			get {return _switchRowColors;}
			set {_switchRowColors = value;}
		}

	#endregion
		
	#region methods
		/// <summary>
		/// Parses entries of the form "srcTable.srcField,linkTable.keyField:returnField" separated
		/// by ';'. For example, "orders.custId,customers.id:name" gives tableName "orders",
		/// fieldName "custId", getFromTable "customers", getFromTableField "id" and getFieldName
		/// "name". Each entry needs ':', '.', ',' and a second '.', or the Substring calls throw. A
		/// trailing ';' leaves an empty remainder, so no extra entry is added.
		/// </summary>
		private void setLinkFields(string value) {
			// Reset before the empty check, so a null or empty value removes every lookup.
			System.Array.Resize(ref lf, 0);
			if ( value == null || value == "") { return; }
			string lookUpBuff = value;
			while(lookUpBuff.Contains(";")) {
				System.Array.Resize(ref lf, lf.Length+1);
				string lkb = lookUpBuff.Substring(0,lookUpBuff.IndexOf(";"));
				lookUpBuff = lookUpBuff.Substring(lookUpBuff.IndexOf(";")+1);
				lf[lf.Length-1].getFieldName = lkb.Substring(lkb.IndexOf(":")+1);
				lkb = lkb.Substring(0, lkb.IndexOf(":"));
				lf[lf.Length-1].tableName = lkb.Substring(0, lkb.IndexOf("."));
				lkb = lkb.Substring(lkb.IndexOf(".")+1);
				lf[lf.Length-1].fieldName = lkb.Substring(0, lkb.IndexOf(","));
				lkb = lkb.Substring(lkb.IndexOf(",")+1);
				lf[lf.Length-1].getFromTable = lkb.Substring(0, lkb.IndexOf("."));
				lkb = lkb.Substring(lkb.IndexOf(".")+1);
				lf[lf.Length-1].getFromTableField = lkb;
			}
			if(lookUpBuff != "") {
				System.Array.Resize(ref lf, lf.Length+1);
				string lkb = lookUpBuff;
				lf[lf.Length-1].getFieldName = lkb.Substring(lkb.IndexOf(":")+1);
				lkb = lkb.Substring(0, lkb.IndexOf(":"));
				lf[lf.Length-1].tableName = lkb.Substring(0, lkb.IndexOf("."));
				lkb = lkb.Substring(lkb.IndexOf(".")+1);
				lf[lf.Length-1].fieldName = lkb.Substring(0, lkb.IndexOf(","));
				lkb = lkb.Substring(lkb.IndexOf(",")+1);
				lf[lf.Length-1].getFromTable = lkb.Substring(0, lkb.IndexOf("."));
				lkb = lkb.Substring(lkb.IndexOf(".")+1);
				lf[lf.Length-1].getFromTableField = lkb;
				lookUpBuff = lookUpBuff.Replace(lkb, "");
			}
		}
		
		/// <summary>
		/// Parses "t.cost,t.lineTotal;(###,##0.00)" into ft fields "cost" and "lineTotal" and
		/// format "###,##0.00". The format is read from the first '(' to the next ')', and the
		/// field list is cut at ';'. Each step drops text up to the first '.' in what remains, so
		/// every entry needs a table prefix. Null or empty input returns before the reset and keeps
		/// the old totals.
		/// </summary>
		private void setFieldTotalsArray(string value) {
			if ( value == null || value == "") { return; }
			string str = value;
			System.Array.Resize(ref ft, 0);
			if(str.Contains(";")) {
				format = str.Substring(str.IndexOf("(")+1);
				format = format.Substring(0, format.IndexOf(")"));
				str = str.Substring(0, str.IndexOf(";"));
			}
			while(str.Contains(",")) {
				System.Array.Resize(ref ft, ft.Length+1);
				str = str.Substring(str.IndexOf(".")+1);
				ft[ft.Length-1].field = str.Substring(0, str.IndexOf(","));
				str = str.Substring(str.IndexOf(",")+1);
			}
			if(str != "") {
				System.Array.Resize(ref ft, ft.Length+1);
				str = str.Substring(str.IndexOf(".")+1);
				ft[ft.Length-1].field = str;
			}
		}		
		
		/// <summary>
		/// Without ColWidths, every column gets "100". Otherwise the comma-separated values are
		/// kept untrimmed, and their count may differ from fieldCount; LoadData applies only as
		/// many widths as both arrays have.
		/// </summary>
		private void setColumnWidthsArray(int fieldCount) {
			string buff = "";
			if(String.IsNullOrEmpty(ColWidths)) {
				System.Array.Resize(ref colWidths, fieldCount);
				for(int i = 0; i < fieldCount; i++) {
					colWidths[i] = "100";
				}
				return;
			}
			buff = ColWidths;
			System.Array.Resize(ref colWidths, 0); 
			while(buff.Contains(",")) {
				System.Array.Resize(ref colWidths, colWidths.Length+1);
				colWidths[colWidths.Length-1] = buff.Substring(0,buff.IndexOf(","));
				buff = buff.Remove(0, buff.IndexOf(",")+1);
			}	
			if(buff.Length > 0) {
				System.Array.Resize(ref colWidths, colWidths.Length+1);
				colWidths[colWidths.Length-1] = buff;
			}				
		}

		private void saveRowRecords(int row) {
			int i = 0;
			int fc = 0;
			string sql = null;
			string value = null;
			sql = "UPDATE " + TableName
				+ " SET "
				;
			for(i = 0; i < fc; i++) {
				if(Rows[row].Cells[i].Value != null) {
					value = Rows[row].Cells[i].Value.ToString();
				}
				else {
					value = "";
				}
				sql = 
					sql + _fieldList[i]
					+ " = "
					+ sqlWorker.getDataValueByType(SqlDataSource
					                               , _fieldList[i]
					                               , TableName
					                               , value
					                               , true
					                              )
					;
				if(i < fc-1) {
					sql = sql + ",";
				}
				else {
					sql = sql
						+ " WHERE "
						+ RecordIdFieldName
						+ " = "
						+ recordIds[row];
					sql = sql + "\r\n";
				}
			}			
		}
		
		/// <summary>
		/// Returns -1 for row -1, when no ids were stored (WantRecordId false), or past the last
		/// id; the totals row, for example, is past the last id and gets -1.
		/// </summary>
		public int GetRecordId(int row) {
			int r = -1;
			if(row != -1 && recordIds.Length != 0 && row < recordIds.Length) {
				r = recordIds[row];
			}
			return r;
		}
		
		/// <summary>
		/// Loads using the list parsed from FieldList.
		/// </summary>
		public bool LoadData() {
			return LoadData(GetFieldList());
		}
		
		/// <summary>
		/// The parse sets RecordIdFieldName, TableName, WherePart and OrderByPart as side effects;
		/// LoadData(string[]) then rebuilds the statement and overwrites SqlStatement.
		/// </summary>
		public bool LoadData(string sql) {
			string[] fieldBuff = getFieldsFromSql(sql);
			SqlDataSource.SqlStatement = sql;
			return LoadData(fieldBuff);
		}
		
		/// <summary>
		/// Works on the lower-cased statement and finds keywords by plain substring search, so
		/// WherePart and OrderByPart come back lower-cased, literals included. Trace for "SELECT
		/// id, name, qty FROM items WHERE qty &gt; 0 ORDER BY name": RecordIdFieldName "id", fields
		/// ["name","qty"], TableName "items", WherePart "qty &gt; 0", OrderByPart "name". Without
		/// WHERE, neither clause property is changed.
		/// </summary>
		private string[] getFieldsFromSql(string sql) {
			string buff = null;
			string[] _fields = new string[0];
			if(sql == null || sql == "") {
				return _fields;
			}
			sql = sql.ToLower();
			string strBuff = sql;
			strBuff = strBuff.ToLower();
			strBuff = strBuff.Replace("select", "");
			strBuff = strBuff.Trim();
			// The first of two or more columns is the record id; a single column is only shown.
			if(strBuff.IndexOf(",") > 0) {
				// With a single column, RecordIdFieldName keeps its earlier value.
				RecordIdFieldName = strBuff.Substring(0, strBuff.IndexOf(","));
				strBuff = strBuff.Replace(RecordIdFieldName + ",", "");
			}
			buff = strBuff.Substring(0, strBuff.IndexOf("from"));
			strBuff.Trim();
			buff = strBuff.Substring(0, strBuff.IndexOf("from")+4);
			buff = buff.Trim();
			strBuff = strBuff.Substring(0, strBuff.IndexOf("from")+4);
			strBuff = strBuff.Trim();
			if(buff.Contains("from")) {
				buff = buff.Replace("from", "").Trim();
			}
			while(buff.Contains(",")) {
				System.Array.Resize(ref _fields, _fields.Length+1);
				_fields[_fields.Length-1] = buff.Substring(0,buff.IndexOf(","));
				buff = buff.Remove(0, buff.IndexOf(",")+1);
				buff = buff.Trim();
			}
			if(buff != "") {
				System.Array.Resize(ref _fields, _fields.Length+1);
				_fields[_fields.Length-1] = buff;
			}
			strBuff = sql.Substring(sql.IndexOf("from")+4);
			strBuff = strBuff.Trim();
			// The table is the first word after "from"; assigning it triggers GetFields when
			// connected.
			TableName = strBuff.Split(' ')[0];
			if(strBuff.Contains("where")) {
				strBuff = strBuff.Substring(strBuff.IndexOf("where")+5);
				strBuff = strBuff.Trim();
				if(strBuff.Contains("order by")) {
					buff = strBuff.Substring(0,strBuff.IndexOf("order"));
					buff = buff.Trim();
					WherePart = buff;
					strBuff = strBuff.Remove(0, strBuff.IndexOf("order")+5);
					strBuff = strBuff.Trim();
					// Strips the "by" left behind after "order" is removed.
					if(strBuff.Substring(0,2) == "by") {
						strBuff = strBuff.Remove(0,2);
					}
					OrderByPart = strBuff.Trim();
				}
				else {
					WherePart = strBuff.Trim();
				}
			}				
			return _fields;
		}
		
		/// <summary>
		/// Rebuilds the columns, builds and runs the query, then adds one row per record. Returns
		/// true only when at least one record was read.
		/// </summary>
		public bool LoadData(string[] fields) {
			string joinClause = "";
			string fieldBuff;
			int fieldCount = fields.Length;
			bool rows = false;
			Color clrbuff = Color.White;
			clrbuff = _rowColor;
			// Widths are prepared before the columns are recreated and applied after the rows are
			// loaded.
			setColumnWidthsArray(fields.Length);
			int i, j;
			// Exact-name match of totals to fields; during reading, col is set again from the
			// unprefixed name.
			if(ft.Length > 0) {
				for(j = 0; j < ft.Length; j++) {
					for(i = 0; i < fields.Length; i++) {
						if(fields[i] == ft[j].field) {
							ft[j].col = i;
							break;
						}
					}
				}
			}
			// Ids are reset so they line up with the rows of this load.
			System.Array.Resize(ref recordIds, 0);
			object dataType = null;
			int recordId = -1;
			// Dropping to zero and back recreates every column, so no columns from an earlier load
			// remain.
			ColumnCount = 0;
			ColumnCount = fieldCount;
			if(RowCount > 0) {
				Rows.Clear();
			}
			// Columns have already been reset at this point; the method returns false without
			// querying.
			if(SqlDataSource == null) {
				MessageBox.Show("SqlSource not set ... "
				                , "Information"
				                , MessageBoxButtons.OK
				                , MessageBoxIcon.Asterisk
				               );
				return rows;
			}
			string[] fieldNames = new string[fieldCount];
			//set sql statement to select all required fields from chosen table
			string sql = "SELECT ";
			// The id column is prepended to the SELECT but is not in fields, so it is read but
			// never shown.
			if(WantRecordId) {
				sql = sql + _tableName + "." + RecordIdFieldName + ", ";
			}
			
			// A field whose name after its table prefix equals a lookup's fieldName is replaced by
			// lookupTable.returnField. The array is written in place, so for LoadData() the change
			// also lands in _fieldList. For example, "orders.custId" becomes "customers.name" and
			// adds "JOIN customers ON orders.custId = customers.id".
			if(lf.Length > 0) {
				for(i = 0; i < lf.Length; i++) {
					for(j = 0; j < fields.Length; j++) {
						fieldBuff = lf[i].fieldName;
						string fieldBuff2 = fields[j];
						fieldBuff = fieldBuff.Substring(fieldBuff.IndexOf(".")+1);
						fieldBuff2 = fieldBuff2.Substring(fieldBuff2.IndexOf(".")+1);
						if(fieldBuff == fieldBuff2) {
							fields[j] = lf[i].getFromTable + "." + lf[i].getFieldName;
						}
					}
				}
				for(i = 0; i < lf.Length; i++) {
					joinClause = joinClause + "\r\nJOIN " + lf[i].getFromTable;
					joinClause = joinClause + " ON " + lf[i].tableName + "." + lf[i].fieldName;
					joinClause = joinClause + " = " + lf[i].getFromTable + "." + lf[i].getFromTableField;
				}
			}
			// Headers come from the name after its table prefix.
			for(i = 0; i < fieldCount; i++) {
				string fb = fields[i];
				if (fb.Contains(".")) {
					fb = fb.Substring(fb.IndexOf(".") + 1);
				}
				Columns[i].HeaderText = common.prettyName(fb,0);
			}
			// Joins the fields with commas and ends the list with " FROM ".
			for(i = 0; i < fieldCount; i++) {
				if(i < fields.Length-1) {
					sql = sql + fields[i] + ",";
				}
				else {
					sql = sql + fields[i] + " FROM ";
				}
			}
			// The main table is always _tableName, whatever prefixes the fields carry.
			sql = sql + _tableName; 
			if(joinClause != "") {
				sql = sql + joinClause;
			}
			if(!String.IsNullOrEmpty(_where)) {
				sql = sql + " WHERE " + _where;
			}
			if(!String.IsNullOrEmpty(_orderBy)) {
				sql = sql + " ORDER BY " + _orderBy;
			}
			// The statement is stored on the source, then a command is built and executed, and the
			// reader is read row by row below.
			SqlDataSource.SqlStatement = sql;
			sq.Command = sq.newCommand(SqlDataSource.ServerSource, sql);
			if (sq.Command != null) {
				if(sq.ExecuteReader(sq.Command)) {
					// Template for a per-column type lookup in SQL Server's system tables; each
					// cell adds a WHERE naming its table and column, limited to user tables (xtype
					// 'U').
					string sqlStat = "SELECT table_name=sysobjects.name, ";
					sqlStat = sqlStat + "column_name=syscolumns.name, ";
					sqlStat = sqlStat + "datatype=systypes.name, ";
					sqlStat = sqlStat + "length=syscolumns.length, ";
					sqlStat = sqlStat + "allownull=syscolumns.isnullable ";
					sqlStat = sqlStat + "FROM sysobjects ";
					sqlStat = sqlStat + "JOIN syscolumns ON sysobjects.id = syscolumns.id ";
					sqlStat = sqlStat + "JOIN systypes ON syscolumns.xtype=systypes.xtype ";
	
					string orderBuff = " ORDER BY sysobjects.name,";
					orderBuff = orderBuff + "syscolumns.colid";
	
					while(sq.read()) {
						rows = true;
						DataGridViewRow dRow = new DataGridViewRow();
						if(SwitchRowColors) {
							if(flipColor) {
								flipColor = false;
								clrbuff = _altRowColor;
								
							}
							else {
								flipColor = true;
								clrbuff = _rowColor;
							}
						}
						if(WantRecordId) {
							System.Array.Resize(ref recordIds,recordIds.Length + 1);
							// The id is read by name and parsed as int; a value that is not an
							// integer throws FormatException.
							recordId = int.Parse(sq.get(RecordIdFieldName));
							recordIds[recordIds.Length-1] = recordId;
						}
						string table = "";
						for(i = 0; i < fields.Length; i++) {
							if(fields[i].Contains(".")) {
								table = fields[i].Substring(0,fields[i].IndexOf("."));
							}
							else {
								table = TableName;
							}
							string where = "WHERE sysobjects.name = '" + table;
							// Name after the first '.', or the whole name when it has none; it is
							// used both for the type lookup and for reading the value.
							fieldBuff = stringPart(false,".",fields[i]);
							where = where + "' AND syscolumns.name = '" + fieldBuff;
							where = where + "' AND sysobjects.xtype='U' ";
							sql = sqlStat  + where + orderBuff;
							// Each cell opens its own source for the type query and terminates it
							// afterwards, so a load costs one metadata query per cell.
							lizardSQLSource typeSource = new lizardSQLSource();
							typeSource.ServerSource = sq.ServerSource;
							typeSource.sqlConnect = true;
							dataType = typeSource.GetSqlDataType(sql, typeSource);
							if(typeSource != null) {
								typeSource.terminate();
							}
							// Type "bit" gives a check box cell without band color or totals;
							// every other type gives a text cell.
							switch(dataType.ToString()) {
								case "bit" :
									DataGridViewCheckBoxCell chk = new DataGridViewCheckBoxCell();
									chk.Value = sq.get(fieldBuff);
									dRow.Cells.Add(chk);
									break;
								default :
									DataGridViewTextBoxCell txt = new DataGridViewTextBoxCell();
									txt.Value = 
										sqlWorker.setValueByDataType(sq.get(fieldBuff)
										                             , dataType
										                             );
									if(ft.Length > 0) {
										for(int y = 0; y < ft.Length; y++) {
											if(ft[y].field == fieldBuff) {
												ft[y].col = i;
												ft[y].total = ft[y].total + System.Convert.ToDouble(txt.Value.ToString());
											}
										}
									}
									dRow.Cells.Add(txt);
									dRow.Cells[dRow.Cells.Count - 1].Style.BackColor = clrbuff;
									// Right-aligns the numeric type names float, double and int;
									// all other types are left-aligned.
									switch(dataType.ToString()) {
										case "float" :
										case "double" :
										case "int" :
											dRow.Cells[dRow.Cells.Count -1 ].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
											break;
										default :
											dRow.Cells[dRow.Cells.Count -1 ].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
											break;
									}
									break;
							}
							fieldNames[i] = sq.get(fieldBuff);
						}
						Rows.Add(dRow);
						// Processes pending UI messages every tenth row so long loads keep the
						// window responsive.
						if(RowCount % 10 == 0) {Application.DoEvents();}
					}
					// Applies widths only up to the smaller of the column count and the width
					// count.
					for(i = 0; i < fieldCount && i < colWidths.Length; i++) {
						Columns[i].Width = int.Parse(colWidths[i]);
					}
					// The totals row is added only when totals are configured and the grid has
					// more than one row.
					if(ft.Length > 0 && Rows.Count > 1) {
						DataGridViewRow dRow = new DataGridViewRow();
						for(i = 0; i < fields.Length; i++) {
							DataGridViewTextBoxCell txt = new DataGridViewTextBoxCell();
							txt.Value = "";
							txt.Style.BackColor = TotalsRowColor;
							dRow.Cells.Add(txt);
						}
						if(ft.Length > 0) {Rows.Add(dRow);}
						for(i = 0; i < ft.Length; i++) {
							// display by user defined column order
							for(j = 0; j < fields.Length ; j++) {
								// Each total goes into its column, formatted, bold and
								// right-aligned; it is then zeroed so the next load starts from 0.
								if(ft[i].col == j) {
									dRow.Cells[j].Value = ft[i].total.ToString(format);
									dRow.Cells[j].Style.Font = new Font(Font, FontStyle.Bold);
									dRow.Cells[j].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
									// clear the variable ready for next query
									ft[i].total = 0;
								}
							}
						}
						// show total label cell
						for(i = 0; i < dRow.Cells.Count; i++) {
							// Puts "Total:" into an empty cell directly left of a filled one. For
							// example, totals in columns 2 and 3 label column 1 only; a total in
							// column 0 gets no label.
							if((string)dRow.Cells[i].Value != "" && i != 0 && (string)dRow.Cells[i - 1].Value == "") {
								dRow.Cells[i - 1].Value = "Total:";
								dRow.Cells[i - 1].Style.Font = new Font(Font, FontStyle.Bold);
								dRow.Cells[i - 1].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
							}
						}
					}
					// The reader source is terminated only after every row and the totals row are
					// built.
					sq.terminate();
				}
			}
			return rows;
		}
		
		/// <summary>
		/// Returns the text before or after the first delim. When delim is absent, the after form
		/// returns the whole value and the before form throws.
		/// </summary>
		internal string stringPart(bool before, string delim, string value) {
			string part;
			if(before) {
				part = value.Substring(0,value.IndexOf(delim));
			}
			else {
				part = value.Substring(value.IndexOf(delim)+1);;
			}
			return part;
		}
		
		public string[] GetFieldList() {return _fieldList;}
	
		/// <summary>
		/// Where and order are set first because the FillControl load reads them, and Connect goes
		/// before FillControl because FillControl loads only when connected.
		/// </summary>
		public void Fill(bool connect, string wherePart, string orderByPart) {
			WherePart = wherePart;
			OrderByPart = orderByPart;
			Connect = connect;
			FillControl = true;
		}
		
		#endregion

		#region structs
		/// <summary>
		/// Holds a field name without its table prefix, its running total, and the grid column it
		/// is shown in.
		/// </summary>
		private struct fieldTotals {
			internal string field;
			internal double total;
			internal int col;
		}
		
		/// <summary>
		/// tableName.fieldName is the column in the main table that is joined to
		/// getFromTable.getFromTableField; getFieldName is the column shown in its place.
		/// </summary>
		private struct linkFields {
			internal string getFromTable;
			internal string getFromTableField;
			internal string getFieldName;
			internal string tableName;
			internal string fieldName;
		}
		#endregion
		
		#region component
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}		
		#endregion

	}

	#region design time licence
	/// <summary>
	/// The constructor rejects a null type; the licence key is that type's GUID as a string.
	/// </summary>
	internal class DesignTimeLicence : License
	{
	   private Type type;

	   /// <summary>
	   /// Holds no resources, so there is nothing to release.
	   /// </summary>
	   public override void Dispose()
	   {}

	   public DesignTimeLicence( Type type )
	   {
		  if ( type == null )
		  {
			 throw new NullReferenceException( "The licensed type reference may not be null." ) ;
		  }
		  this.type = type ;
	   }

	   public override string LicenseKey
	   {
		  get
		  {
			 return type.GUID.ToString() ;
		  }
	   }
	}
	#endregion
	
	#region FieldList property grid editors

	internal class SourceTypePropertyGridLinkFieldEditor : UITypeEditor {
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Offers the shared serverLinkField names as a drop-down list while still allowing free
		/// text.
		/// </summary>
		internal class FieldConverter : StringConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				//true to indicate we support a standard set
				return true;
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				//false to indicate that other values may be entered
				return false;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{

				//return the standard list of field names
				return new StandardValuesCollection(serverLinkField._Names);
			}
		}
		
		internal class FieldsValues
		{
			private string _fieldValues;
		
			[Browsable(true),
			TypeConverter(typeof(FieldConverter))]
			public string FieldNames {
				// Returns the stored value, else the first shared name, else an empty string.
				get {
					string r = "";
					if (_fieldValues != null) {
						r = _fieldValues;
					}
					else if(serverLinkField._Names.Length > 0) {
						r = serverLinkField._Names[0];
					}
					return r;
				}
				set {
					_fieldValues = value;
				}
			}
		}
	}

	/// <summary>
	/// Static name list shared by the converter and FieldsValues.
	/// </summary>
	internal class serverLinkField
	{
		internal static string[] _Names;
	}	
	#endregion
}
