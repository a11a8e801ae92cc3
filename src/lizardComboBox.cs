/*
 * A Windows Forms combo box that fills its list from a database query through a lizardSQLSource
 * and keeps an integer record id for each list entry, so a selected item can be mapped back to its
 * row. Setting Connect checks or activates the data source and fetches table names. Setting
 * FillControl then builds a SELECT from either the primary table or a link table (IsLookUp), and
 * LoadData reads the rows into Items and _recordIds. Selection changes are raised again through
 * Selected_IndexChanged with one shared lizardArgs, which the control's own first handler fills
 * after a mouse press. Helpers map ids to list positions and step to neighbouring ids, and an
 * optional hint label sits below the control while it has focus.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Drawing.Design;

namespace LizardControls
{
    /// <summary>
    /// The constructor's call to LicenseManager.Validate goes through the lizardLicenceProvider
    /// named here, and that call throws if no valid licence is granted.
    /// </summary>
    [LicenseProvider(typeof(lizardLicenceProvider)), ToolboxBitmap("C:\\Dev\\myControls\\Resources\\combobox.bmp")]
    public class lizardComboBox : System.Windows.Forms.ComboBox
    {
        private License license = null;
        /// <summary>
        /// Set in the constructor from the class name of the granted licence object; it stays false
        /// for any licence type other than the two names checked there.
        /// </summary>
        internal bool canDesign;
        bool _isLookUp;
        bool _numericOnly;
        /// <summary>
        /// Set from outside the class and consumed by the KeyPress handler.
        /// </summary>
        internal bool _suppressKey;

        /// <summary>
        /// Occurs when SelectedIndexChanged but the call is made with additional arguments
        /// </summary>
        [Category("Lizards"), Description("Selected Index changed with additional EventArgs, ...")]
        public event SelectedHandler Selected_IndexChanged
        {
            // The event has no field of its own; subscribers are stored in the delegate h, so
            // raising the event means invoking h.
            add { h += value; }
            remove { h -= value; }
        }
        public delegate void SelectedHandler(object sender, lizardArgs e);

        bool _followKeyPress;
        string _prettyName;
        private int _fieldOrder = -1;
        private string _group = "(none)";
        string _fieldName;
        string _linkTable;
        string _linkTableField;
        string _linkFieldIdName;
        string _linkTableIdName;
        private lizardSQLSource sq;
        /// <summary>
        /// Holds the record id of each list entry at the same position as the entry in Items.
        /// SelectedRecordId, CurrentRecord, NextRecordId and setItemValue all depend on this
        /// one-to-one alignment.
        /// </summary>
        private int[] _recordIds;
        /// <summary>
        /// The next free slot in _recordIds while LoadData is reading rows.
        /// </summary>
        private int element;
        bool _allowNull = true;
        bool _wantRecordId = true;
        string _recordIdFieldName;
        internal string token = "'";
        internal object FieldDataType;
        internal string _nullMessage = "Cannot be empty...";
        internal @global.btnAction _action = @global.btnAction.None;

        string _tableName;

        /// <summary>
        /// The field-assist hint label, created once per control and moved onto the parent
        /// container on each Enter. It is separate from lb, which is the label exposed as
        /// ControlLabel.
        /// </summary>
        lizardLabel l = new lizardLabel();
        string _fieldAssist;
        bool _showFieldAssist;

        bool _connect;
        bool _exec;
        internal bool gotFieldValues;
        internal bool gotTableValues;
        internal bool gotLinkTable;

        /// <summary>
        /// A single args object reused for every Selected_IndexChanged raise, so its values,
        /// including MouseDown, persist from one selection change to the next.
        /// </summary>
        lizardArgs cArgs = new lizardArgs();
        listScan scan = new listScan();
        lizardLabel lb;
        lizardComboBox.SelectedHandler h;
        private System.Windows.Forms.DialogResult result;
        /// <summary>
        /// Kept as a field and not as a local, so when the Connect setter shows neither prompt, the
        /// earlier outcome (true at start) decides whether table names are fetched.
        /// </summary>
        private bool success = true;
        private System.ComponentModel.IContainer components;

        
        public lizardComboBox()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            license = LicenseManager.Validate(typeof(lizardComboBox), this);
            if (license.GetType().Name == "RunTimeLicence") { canDesign = false; }
            if (license.GetType().Name == "DesignTimeLicence") { canDesign = true; }
            this.Leave += new EventHandler(lizardComboBox_Leave);
            this.Enter += new EventHandler(lizardComboBox_Enter);
            this.KeyPress += new KeyPressEventHandler(lizardComboBox_KeyPress);
            this.MouseDown += new MouseEventHandler(lizardComboBox_MouseDown);
            // Subscribing here, before any outside code can, puts this handler first in the
            // invocation list, so it fills the shared cArgs before later subscribers read it.
            this.Selected_IndexChanged += new SelectedHandler(lizardComboBox_Selected_IndexChanged);
        
        }

        void lizardComboBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Records the button and flags a mouse press on the shared cArgs, so the next
            // selection change can be told apart from one made only from code.
            cArgs.Button = e.Button;
            cArgs.MouseDown = true;
        }

        void lizardComboBox_Selected_IndexChanged(object sender, lizardArgs e)
        {
            if (e.MouseDown)
            {
                // Only filled when a mouse press has been recorded. Otherwise RecordID, Group and
                // Index keep whatever values the shared cArgs last held.
                e.RecordID = this.SelectedRecordId();
                e.Group = this.ControlGroup;
                e.Index = this.SelectedIndex;
            }

        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // Every selection change, including the SelectedIndex = 0 that LoadData sets, reaches
            // the Selected_IndexChanged subscribers with the shared cArgs instead of plain
            // EventArgs.
            this.OnSelected_IndexChanged(this, cArgs);
        }

        private void OnSelected_IndexChanged(object sender, lizardArgs e)
        {
            h(sender, e);
        }
        ~lizardComboBox()
        {
            // The finalizer passes false, so only the base class cleanup runs and the components
            // container is left alone.
            this.Dispose(false);
        }

        void lizardComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Before any suppression applies, the key is handed to the listScan helper so it can
            // move the list to the closest match.
            if (this.FollowKeyPress) { scan.TrackKeyPress(this, e.KeyChar); }
            // _suppressKey blocks a single key press and is cleared after every press. Whoever
            // sets it must set it again for each key. Backspace always gets through.
            if (_suppressKey && e.KeyChar != (char)Keys.Back) { e.Handled = true; }
            _suppressKey = false;
        }

        void lizardComboBox_Leave(object sender, EventArgs e)
        {
            // Hides the hint as focus moves away; Enter sets it up and shows it again on the next
            // visit.
            if (l.Visible) { l.Hide(); }
        }

        void lizardComboBox_Enter(object sender, EventArgs e)
        {
            if (this.ShowFieldAssist)
            {
                // The label joins the combo box's own container, so this.Bottom and this.Left are
                // valid coordinates for it. For example, with Left 100, Width 200 and Bottom 40,
                // it appears at Left 150, Top 40, directly under the box and a quarter of its
                // width in.
                l.Parent = this.Parent;
                l.BringToFront();
                l.AutoSize = true;
                l.BorderStyle = BorderStyle.FixedSingle;
                l.BackColor = Color.LightYellow;
                l.Text = this.FieldAssistMessage;
                l.Top = this.Bottom;
                l.Left = this.Left + (this.Width / 4);
                l.Show();
            }
        }


        [Category("Lizards"), Description("A message to show user what is required in the field, ...")]
        public string FieldAssistMessage
        {
            get { return _fieldAssist; }
            set { _fieldAssist = value; }
        }
        
        [Description("true, searches the list of items for the closest matching item as you press keys in the text portion of the combo box."), Category("Lizards")]
        public bool FollowKeyPress
        {
            get { return _followKeyPress; }
            set { _followKeyPress = value; }
        }
        
        [Category("Lizards"), Description("true, should only accept numeric keys, including the . and - keys only, ...")]
        public bool NumericOnly
        {
            get { return _numericOnly; }
            set { _numericOnly = value; }
        }
        
        [Category("Lizards"), Description("true, combo box is used as a lookup list where it is filled with data from one table and the record id of the selected item is used as the link in another table, ...")]
        public bool IsLookUp
        {
            get { return _isLookUp; }
            set { _isLookUp = value; }
        }

        [Category("Lizards"), Description("true, Show the FieldAssistMessage, ...")]
        public bool ShowFieldAssist
        {
            get { return _showFieldAssist; }
            set { _showFieldAssist = value; }
        }

        [Description("The message to show if AllowNull is false, ...")]
        [Editor(typeof(lizardEditor), typeof(UITypeEditor))]
        [Category("Lizards")]
        public string NullMessage
        {
            get { return _nullMessage; }
            set { _nullMessage = value; }
        }

        [Description("Field can be left empty if allowed by the database field definition, ...")]
        [Category("Lizards")]
        public bool AllowNull
        {
            get { return _allowNull; }
            set { _allowNull = value; }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Lizards"), Description("true, gets table and field names to choose from, must have SqlDataSource set...")]
        public bool Connect
        {
            // True only after a successful set with a data source assigned. FillControl and the
            // TableName setter check it before they go to the database.
            get { return _connect; }
            set 
            {
                // Without a data source the new value is not stored, and the rest of the setter
                // works with the value already held.
                if (sq != null)
                    _connect = value;

                if (_connect)
                {
                        // Asks first whether to activate the server source and then whether to
                        // open the SQL connection. Answering No to either leaves success false, so
                        // no table names are fetched.
                        if (!sq.ServerSource.Connect)
                        {
                            string msg = sq.ServerSource.GetType().Name + ": ";
                            msg = msg + "Property for " + sq.GetType().Name + ": ";
                            msg += " Connect is False, activate Y/N?";
                            result = MessageBox.Show(msg, "Database Server Not Activated", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            if (result == System.Windows.Forms.DialogResult.Yes)
                            {
                                this.SqlDataSource.ServerSource.Connect = true;
                                success = true;
                            }
                            else
                                success = false;
                        }

                        if (!sq.sqlConnect)
                        {
                            string msg = sq.GetType().Name + ": ";
                            msg += "Property SqlConnect is False, connect Y/N?";
                            result = MessageBox.Show(msg, "Database Connect", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            if (result == System.Windows.Forms.DialogResult.Yes)
                            {
                                sq.sqlConnect = true;
                                success = true;
                            }
                            else
                                success = false;
                        }

                        if (success)
                        {
                            // The result of GetTables is copied into gotLinkTable as well, which
                            // lets later LinkTable assignments load that table's field names.
                            gotTableValues = @global.GetTables(SqlDataSource.ServerSource);
                            gotLinkTable = gotTableValues;
                        }
                }
                else
                    this.clearValues();
            }
        }


        internal void clearValues()
        {
            // Goes through the FillControl setter, which also clears Items and Text.
            this.FillControl = false;
            gotFieldValues = false;
            gotLinkTable = false;
            gotTableValues = false;
            this.TableName = null;
            this.FieldName = null;
            this.LinkFieldIdName = null;
            this.LinkTable = null;
            this.RecordIdFieldName = null;
            this.Items.Clear();
            this.Text = null;
        }

        [Category("Lizards"), Description("true, fills the control with values from the database, ...")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public bool FillControl
        {
            // Reads the loaded state; it can only stay true while Connect is true.
            get { return _exec; }
            set
            {
                _exec = value;
                // Builds the statement before loading, because LoadData() runs whatever
                // sq.SqlStatement holds. When Connect is false the flag is forced back to false
                // and the list is emptied, even if true was requested.
                if (_exec && _connect)
                {
                    makeSqlStatement();
                    LoadData();
                }
                else
                {
                    _exec = false;
                    this.Items.Clear();
                    this.Text = null;
                }
            }
        }

        [TypeConverter(typeof(SourceTypePropertyGridTableEditor.TableConverter))]
        [Category("Lizards"), Description("A list of database table names, SqlDataSource must be set and connect must be true...")]
        public string TableName
        {
            get { return _tableName; }
            set {
                _tableName = value;
                // While connected, each new table name fetches that table's field list through
                // GetFields, so the FieldName and RecordIdFieldName pickers show the current
                // table's fields.
                if (this._connect)
                {
                    gotFieldValues = @global.GetFields(_tableName, SqlDataSource.ServerSource);
                }
            }
        }

        [Description("A list of field names within the table selected in TableName property, SqlDataSource must be set to an instance of lizardSQLSource, connect must also be true...")]
        [TypeConverter(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
        [Category("Lizards")]
        public string FieldName
        {
            get { return _fieldName;}
            set { _fieldName = value; }
        }

        [Category("Lizards"), Description("The Name of identity column within the table selected in thye TableName property...")]
        [TypeConverter(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
        public string RecordIdFieldName
        {
            get { return _recordIdFieldName; }
            set { _recordIdFieldName = value; }
        }

        [Category("Lizards"), Description("The rank order for the field when moving from one to the next, this is zero based and does NOT need to be in the same order as in the database table...")]
        public int FieldOrder
        {
            get { return _fieldOrder; }
            set { _fieldOrder = value; }
        }

        [Category("Lizards"), Description("A unique name you give to a collection of controls for the purpose of data entry, ...")]
        public string ControlGroup
        {
            get { return _group; }
            set { _group = value; }
        }

        [Description("A Label asssociated with this control, provides visual prompts for the control..."), Category("Lizards")]
        public lizardLabel ControlLabel
        {
            get { return lb; }
            set { lb = value; }
        }

        [Category("Lizards"), Description("A stylized version of the control name, eg. teCustomerName converts to Customer Name, ...")]
        public string PrettyName
        {
            // Always worked out from the control's Name when read. The setter ignores the assigned
            // value, so the property cannot be overridden.
            get { return common.prettyName(this.Name); }
            set {_prettyName = common.prettyName(this.Name);}
        }

        [Description("The lizardSqlSource associated with this control, this will be used to get data from the selected database..."), Category("Lizards")]
        public lizardSQLSource SqlDataSource
        {
            get { return sq; }
            set { sq = value; }
        }

        [Category("Lizards"), Description("returns the record id for the selected list item, ...")]
        internal int SelectedRecordId(lizardComboBox c)
        {
            if (c.WantRecordId && c.SelectedIndex != -1)
            {
                return c._recordIds[c.SelectedIndex];
            }
            else
                return -1;
        }
        private void makeSqlStatement()
        {
            // Lookup mode reads from the link table, and the normal mode reads from TableName. For
            // example, LinkTable "Colours", LinkTableFieldIdName "Id" and LinkTableField "Name"
            // give "SELECT Colours.Id, Colours.Name From Colours ORDER BY Name".
            if (this.IsLookUp)
            {
                // The table name, the id column name and the data source are checked. If any of
                // them is missing, sq.SqlStatement is left as it was and LoadData runs the earlier
                // statement.
                if (!string.IsNullOrEmpty(_linkTable) && sq != null && !string.IsNullOrEmpty(_linkTableIdName))
                {
                    string s = "SELECT " + _linkTable + "." + _linkTableIdName;
                    s = s + ", " + _linkTable + "." + LinkTableField;
                    s = s + " From " + _linkTable + " ORDER BY " + _linkTableField;
                    sq.SqlStatement = s;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(_tableName) && sq != null && !string.IsNullOrEmpty(_recordIdFieldName))
                {
                    string x = "SELECT " + _tableName + "." + _recordIdFieldName;
                    x = x + ", " + _tableName + "." + FieldName;
                    x = x + " From " + _tableName + " ORDER BY " + _fieldName;
                    sq.SqlStatement = x;
                }
            }
        }

        [Description("returns the record id for the selected list item, ...")]
        [Category("Lizards")]
        public int SelectedRecordId()
        {
            // Gives -1 when ids aren't wanted, nothing is selected, or no ids have been loaded
            // yet. Otherwise the id stored at the selected position is returned.
            if (WantRecordId && SelectedIndex != -1)
            {
                if (_recordIds != null)
                    return _recordIds[SelectedIndex];
                else
                    return -1;
            }
            else
                return -1;
        }

        [Description("true, Stores the record id for use when needed, ...")]
        [Category("Lizards")]
        public bool WantRecordId
        {
            get { return _wantRecordId; }
            set { _wantRecordId = value; }
        }

        [TypeConverter(typeof(SourceTypePropertyGridTableEditor.TableConverter))]
        [Category("Lizards"), Description("If used as look up, the 2nd Table where data will come from, ...")]
        public string LinkTable
        {
            get { return _linkTable;}
            set { 
                _linkTable = value;
                // gotLinkTable is set by the Connect setter. Only then are the link table's fields
                // fetched and the names in serverTableField copied to serverLinkField after the
                // GetFields call.
                if (this.gotLinkTable)
                {
                    @global.GetFields(_linkTable, SqlDataSource.ServerSource);
                    serverLinkField._Names = serverTableField._Names;
                }
            }
        }

        [Category("Lizards"), Description("The field name in the link table where data will be retrieved from, ...")]
        [TypeConverter(typeof(SourceTypePropertyGridLinkFieldEditor.FieldConverter))]
        public string LinkTableField
        {
            get { return _linkTableField; }
            set
            {
                _linkTableField = value;
            }
        }

        [TypeConverter(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
        [Category("Lizards"), Description("The name of the field in the primary table that links to a field in the linked table, (should be an int field)...")]
        public string LinkFieldIdName
        {
            get { return _linkFieldIdName; }
            set { _linkFieldIdName = value; }
        }

        [TypeConverter(typeof(SourceTypePropertyGridLinkFieldEditor.FieldConverter))]
        [Category("Lizards"), Description("The record ID field name in the link table for the association, eg LinkTableFieldIdName = LinkFieldIdName ...")]
        public string LinkTableFieldIdName
        {
            get { return _linkTableIdName; }
            set { _linkTableIdName = value; }
        }


        public void LoadData(string sql)
        {
            // Parsing sets RecordIdFieldName, FieldName and TableName, and the TableName setter
            // fetches field names if connected. Because LoadData() reads the columns by those
            // names, parsing has to come before loading.
            this.setProperties(sql);
            SqlDataSource.SqlStatement = sql;
            LoadData();
        }

        public void LoadData()
        {
            if (sq == null)
            {
                // No data source means nothing can be loaded; the user is told and the list is
                // left as it was.
                MessageBox.Show(this.Name + " SQL Data Source not set..", "lizardControl Association", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            else
            {
                // Every load starts from an empty list, so repeated loads replace entries instead
                // of adding to them.
                this.Items.Clear();
                if (Items.Count > 0 && _recordIds != null && _recordIds.Length > 0)
                {
                    return;
                }
                else
                {
                    // When the SQL connection is not open the method returns without a message,
                    // leaving the list empty.
                    if (sq.sqlConnect)
                    {
                        if (WantRecordId)
                        {
                            // Resets the write position, and the array is resized row by row.
                            // Three rows leave _recordIds at length 3, each id matching the item
                            // added in the same pass.
                            Array.Resize<int>(ref _recordIds, 1);
                            element = 0;
                        }

                        // The command is built from the statement currently stored on the data
                        // source; a null command skips the read entirely.
                        sq.Command = sq.newCommand(sq.ServerSource, sq.SqlStatement);
                        if (sq.Command != null)
                        {
                            if (sq.ExecuteReader(sq.Command)){
                            while(sq.read()){
                                if (this.IsLookUp) { 
                                    // The column names passed to sq.get are the same ones
                                    // makeSqlStatement selects, in lookup mode the link table's
                                    // display field and id field.
                                    Items.Add(sq.get(LinkTableField));
                                    if (WantRecordId)
                                    {
                                        Array.Resize<int>(ref _recordIds, element + 1);
                                        // The id column value must be an integer string, because
                                        // Int32.Parse throws a FormatException for anything else.
                                        _recordIds[element] = Int32.Parse(sq.get(_linkTableIdName));
                                        element += 1;
                                    }
                                }
                                else
                                {
                                    Items.Add(sq.get(FieldName));
                                    if (WantRecordId)
                                    {
                                        Array.Resize<int>(ref _recordIds, element + 1);
                                        _recordIds[element] = Int32.Parse(sq.get(RecordIdFieldName));
                                        element += 1;
                                    }
                                }

                            }
                            // Ends the reader before the selection is set, so the
                            // selection-changed handlers run after the read has finished.
                            sq.terminate();
                            if (this.Items.Count > 0)
                            {
                                // Selecting the first row raises Selected_IndexChanged, and the
                                // text box shows that row. With no rows, a placeholder message is
                                // shown instead.
                                this.SelectedIndex = 0;
                                this.Text = this.SelectedItem.ToString();
                            }
                            else
                            {
                                this.Text = "<Data not available...>";
                            }
                            }
                        }
                    }
                    else
                        return;
                }
            }
        }

        /// <summary>
        /// Expects "select id, field from table ...". For "SELECT CustId, Name FROM Customers ORDER
        /// BY Name" it sets RecordIdFieldName "custid", FieldName "name" and TableName "customers",
        /// all lower-cased. The statement must contain a comma and "from".
        /// </summary>
        private void setProperties(string sql)
        {
            // Works on a lower-cased copy, so the names it assigns are lower-case whatever the
            // case of the original statement.
            string s = sql;
            string x = null;
            s = s.ToLower();
            s = s.Replace("select", "");
            s = s.Trim();
            // The id column is the text before the first comma, and removing it with its comma
            // leaves the display field at the front of what remains.
            RecordIdFieldName = s.Substring(0, s.IndexOf(","));
            s = s.Replace(RecordIdFieldName + ",", "");
            // If "from" or the comma is missing, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            x = s.Substring(0, s.IndexOf("from"));
            s = s.Remove(0, (s.IndexOf("from") + 4));
            s.Trim();
            // When more than two columns are listed, only the first after the id is used as
            // FieldName.
            if (x.Contains(","))
                FieldName = x.Substring(0, x.IndexOf(",")).Trim();
            else
                FieldName = x.Trim();

            s = s.Trim();
            // The table is the first word after "from", so any ORDER BY or WHERE text after it is
            // dropped.
            TableName = s.Split(' ')[0];

        }

        /// <summary>
        /// Gives the list position of the first entry whose stored id equals recordId, or -1 if
        /// there is none. The result can be used as SelectedIndex.
        /// </summary>
        public int CurrentRecord(int recordId)
        {
            int theIndex = -1;
            int match = -1;
            for (theIndex = 0; theIndex < _recordIds.Length; theIndex++)
            {
                if (_recordIds[theIndex] == recordId)
                {
                    match = theIndex;
                    break;
                }

            }
            return match;
        }

        /// <summary>
        /// With ids [5, 8, 12]: from 8, forward gives 12 and back gives 5. From 12, either way
        /// gives 12. From 5, back gives 5. For an id not in the list, such as 6, forward gives 12
        /// (the entry after the first larger one, or that one when it is the last) and back gives
        /// 12 (the last larger one). With no larger id the result is -1. The ids are in list order,
        /// which is not necessarily numeric order.
        /// </summary>
        public int NextRecordId(int recordId, bool forward)
        {
            bool match = false;
            int nextId = -1;
            // The first pass only tests whether the id is present, and the search that follows
            // takes one of two different paths depending on the answer.
            for (int i = 0; i < _recordIds.Length; i++)
            {
                if (_recordIds[i] == recordId)
                {
                    //first check if the given record id actually exists....
                    match = true;
                }
            }
            if (match) { 
                for (int i = 0; i < _recordIds.Length; i++)
                {
                    if (_recordIds[i] == recordId)
                    {
                        if (i < _recordIds.Length - 1)
                        {
                            if (forward)
                            {
                                nextId = _recordIds[i + 1];
                                break;
                            }
                            else
                            {
                                nextId = i > 0 ? _recordIds[i - 1] : _recordIds[i];
                                break;
                            }
                        }
                        else
                        {
                            // When the match is at the last position the loop does not break, so a
                            // later duplicate of the same id could still set the result.
                            nextId = _recordIds[i];
                        }
                    }
                }
            }
            if (!match){
                //no string id eg "aa" or "ab" default to integer behaviour
                for (int i = 0; i < _recordIds.Length; i++)
                {
                    // Forward stops at the first larger id, while backward keeps overwriting
                    // nextId as the scan goes on.
                    if (_recordIds[i] > recordId)
                    {
                        if (forward)
                        {
                            if (i < _recordIds.Length - 1)
                            {
                                nextId = _recordIds[i + 1];
                                break;
                            }
                            else
                            {
                                nextId = _recordIds[i];
                                break;
                            }
                        }
                        else
                        {
                            nextId = _recordIds[i];
                        }
 
                    }
                }
            }
            return nextId;
        }

        public int LastIdent(lizardControlAgent agent, string table)
        {
            // Passes both arguments to sqlWorker.returnLastIdent and hands back its result
            // unchanged.
            return sqlWorker.returnLastIdent(agent, table);
        }

        internal void setItemValue(string value)
        {
            // The value must parse as an integer, because Int32.Parse throws otherwise. It is
            // compared with stored record ids, not list text.
            int val = Int32.Parse(value);
            int index = -1;
            // With an empty list nothing changes. An id that is not found selects the first entry
            // instead of clearing the selection.
            if (this.Items.Count > 0)
            {
                for (int i = 0; i < _recordIds.Length; i++)
                {
                    if (_recordIds[i] == val)
                    {
                        index = i;
                        break;
                    }
                }
                if (index != -1)
                    this.SelectedIndex = index;
                else if (_recordIds.Length > 0)
                    this.SelectedIndex = 0;
            }
        }

        internal void SetFocus()
        {
            this.Focus();
        }

        public void Execute(bool connect)
        {
            if (connect)
            {
                // Connect has to be set first, because FillControl only loads while Connect is
                // true. Passing false does nothing.
                this.Connect = true;
                this.FillControl = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it was created; base.Dispose always runs, for both
            // explicit disposal and finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only suspends and resumes layout and never creates components, so Dispose(true) finds it
        /// null.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
    }
}
