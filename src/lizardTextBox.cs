using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.ObjectModel;

namespace LizardControls
{
    /// <summary>
    /// Summary description for lizardTextBox.
    /// </summary>
    [Serializable()]
    [LicenseProvider(typeof(lizardLicenceProvider))]
    [ToolboxBitmap("C:\\Dev\\myControls\\Resources\\textbox.bmp")]
    public class lizardTextBox : TextBox
    {
        private License license;
        /// <summary>
        /// Container for design elements.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Determines whether the control will be editable when run.
        /// </summary>
        internal bool canDesign;
        private int _fieldOrder = -1;
        private string _controlGroup = "(none)";
        private bool _numericOnly;
        internal bool _suppressKey;
        private string _prettyName;
        private string _fieldName;
        private string _tableName;
        private bool _allowNull = true;
        private string _recordIdFieldName;
        private int _recordId;
        private bool _wantRecordId = true;
        private bool _wantFieldDef = true;
        private bool _connect;
        internal object FieldDataType;
        private string _fieldAssist;
        private bool _showFieldAssist;
        private bool _fillControl;
        internal bool gotFieldValues;
        internal bool gotTableValues;
        internal bool gotLinkTable;
        internal string token = "'";
        private lizardSQLSource sq;
        lizardLabel lb;
        private DialogResult result;
        private lizardLabel label = new lizardLabel();
        /// <summary>
        /// The hint label shown under the box. It is a plain Label, reparented and positioned on
        /// every Enter.
        /// </summary>
        internal System.Windows.Forms.Label l = new System.Windows.Forms.Label();
        internal @global.btnAction _action = @global.btnAction.None;
        /// <summary>
        /// Replaced by the field definition from the database when LoadData reads a row and
        /// WantFieldDef is true.
        /// </summary>
        private System.Collections.ObjectModel.Collection<string[, ,]> FieldData = new System.Collections.ObjectModel.Collection<string[, ,]>();
        private bool success = true;
        internal string _nullMessage = "This field cannot be left empty, please enter a value...";
        
        /// <summary>
        /// Initializes a new instance of the lizardTextBox class.
        /// Default handlers for the lizardTextbox control are also set to
        /// capture events. 
        /// </summary>
        public lizardTextBox()
        {
            InitializeComponent();

            license = LicenseManager.Validate(typeof(lizardTextBox), this);
            if (license.GetType().Name == "RunTimeLicence")
            {
                canDesign = false;
            }
            if (license.GetType().Name == "DesignTimeLicence")
            {
                canDesign = true;
            }

            // Enter selects the text and shows the hint. Leave hides the hint. KeyPress applies
            // the one-shot key suppression.
            this.Leave += new EventHandler(lizardTextBox_Leave);
            this.Enter += new EventHandler(lizardTextBox_Enter);
            this.KeyPress += new KeyPressEventHandler(lizardTextBox_KeyPress);
           
        }
        /// <summary>
        /// Finalizes lizardTextBox object.
        /// </summary>
        ~lizardTextBox()
        {
            base.Dispose(false);
        }

        /// <summary>
        /// _suppressKey is one-shot. It swallows the current key except backspace and is
        /// then cleared after every key press, so it must be set again before each key that is to
        /// be suppressed.
        /// </summary>
        internal void lizardTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Set the KeyChar to handled based on the suppress property - .
            if (_suppressKey == true)
            {
                if (e.KeyChar != (char)Keys.Back)
                {
                    e.Handled = true;
                }
            }
            _suppressKey = false;
        }

        private void lizardTextBox_BorderStyleChanged(object sender, EventArgs e)
        {
            return;
        }

        private void lizardTextBox_Leave(object sender, EventArgs e)
        {
            if (l.Visible == true)
            {
                l.Hide();
            }
        }
        private void lizardTextBox_Enter(object sender, EventArgs e)
        {
            // Selecting all on entry lets the first typed key replace the existing value.
            this.SelectAll();

            // 2012-04-21- Determines whether the hint label l is visible or not, based on the
            // ShowFieldAssist property.
            if (ShowFieldAssist == true)
            {
                l.Parent = this.Parent;
                l.BringToFront();
                l.AutoSize = true;              
                l.BorderStyle = BorderStyle.FixedSingle;
                l.BackColor = Color.LightYellow;
                l.Text = FieldAssistMessage;
                l.Top = this.Bottom;
                l.Left = this.Left + this.Width / 4;
                l.Show();
            }
        }

        /// <summary>
        /// Determines whether the loadData method is executed to fill the control with data.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [CategoryAttribute("Lizards"),
         DescriptionAttribute("true, fills the control with values from the database, ...")]
        public bool FillControl
        {
            get
            {
                return _fillControl;
            }
            set
            {
                // Filling runs only while connected. In every other case the flag is forced back
                // to false and the text is cleared, so setting true before Connect does not stick.
                _fillControl = value;                
                // makeSqlStatement must run before LoadData, which executes sq.SqlStatement. If
                // the field, record id or source is missing, the previous statement is left in
                // place and runs instead.
                if ((_fillControl == true) && (_connect == true))
                {
                    // If the control filled property (_fillControl) is checked to True,
                    // Execute the SqLstatement from the attached lizardSqlSource.
                    makeSqlStatement();
                    // Execut the Select statement to fill the lizardTextBox.
                    LoadData();
                }
                else
                {
                    _fillControl = false;
                    this.Text = null;
                }
            }
        }

        /// <summary>
        /// Executes the lizardTextBox.LoadData() method which fills the lizardTextBox control with database
        /// data.
        /// </summary>
        /// <param name="connect">true, Executes the loading method of the lizardTextBox control.</param>
        public void Execute(bool connect)
        {
            // Connect is set first so that FillControl sees the new _connect. Execute(false)
            // clears the flags and the text.
            Connect = connect;
            FillControl = connect;
        }
        
        /// <summary>
        /// Determines whether the control only accept numbers including the . and -.
        /// </summary>
        [DescriptionAttribute("true, should only accept numeric keys, including the . and - keys only, ...")]
        [CategoryAttribute("Lizards")]
        public bool NumericOnly
        {
           get
            {
                return _numericOnly;
            }
            set
            {
                _numericOnly = value;
            }
        }

        /// <summary>
        ///  A message to show the user what is required in the fields, also shows when the field
        ///  has the focus.
        /// </summary>
        [DescriptionAttribute("A message to show user what is required in the field, ...")]
        [Category("Lizards")]
        public string FieldAssistMessage
        {
            get
            {
                return _fieldAssist;
            }
            set
            {
                _fieldAssist = value;
            }
        }

        /// <summary>
        /// Determines whether the lizardFieldAssist control is displayed or not.
        /// Note: In development it gets everywhere so it may have to be turned off until
        /// the user is ready. 
        /// </summary>
        [DescriptionAttribute("true, Show the FieldAssistMessage, ...")]
        [Category("Lizards")]
        public bool ShowFieldAssist
        {
            get
            {
                return _showFieldAssist;
            }
            set
            {
                _showFieldAssist = value;
            }
        }

        /// <summary>
        /// Gets or sets the tabbing rank order for this instance of the lizardTextBox in relation to other 
        /// lizardTextbox toplevel and child controls in the same collection.
        /// Works with the Enter keypress event.
        /// </summary>
        [DescriptionAttribute("The rank order for the field when moving from one to the next, this is zero based and does NOT need to be in the same order as in the database table...")]
        [CategoryAttribute("Lizards")]
        public int FieldOrder
        {
            get
            {
                return _fieldOrder;
            }
            set
            {
                _fieldOrder = value;
                // -1 disables the box; any other value enables it, including other negative
                // numbers. The -1 default comes from a field initializer and does not run this
                // setter, so a new box stays enabled until FieldOrder is assigned.
                if (_fieldOrder == -1)
                {
                    this.Enabled = false;
                }
                else
                {
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Determines whether the list of tables fo the attached lizardSqlSource will
        /// be listed in the TableName dropdown box in the Property editor.
        /// The lizardSqlSource must be openned and active.
        /// </summary>
        [DescriptionAttribute("true, gets table and field names to choose from, must have SqlDataSource set...")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [CategoryAttribute("Lizards")]
        public bool Connect
        {
            get { return _connect; }
            // A value is stored only while SqlDataSource is set, else Connect is false. The prompts
            // run in order: activate the server source, then open the SQL connection. Tables are
            // listed only if the last prompt shown was answered Yes, or when no prompt is shown.
            // Unlike the date picker, gotLinkTable is not set here.
            set
            {
                // Set the lizardSqlSource instance pointer - sq.
                if (sq != null)
                {
                    _connect = value;
                }
                else
                {
                    _connect = false;
                }
                if (_connect == true)
                {
                    success = true;
                    // Check if the binding source is set to True.
                    if (sq.ServerSource.Connect == false)
                    {
                        // Ask to set lizardSqlSource to True - Yes or No?
                        string s = sq.ServerSource.GetType().Name + ": ";
                        s = s + "Property for " + sq.GetType().Name + ": ";
                        s = s + " Connect is False, activate Y/N?";
                        result = MessageBox.Show(s, "Database Server Not Activated",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Yes - activate the lizardSqlSource, so the data from the serverSource
                            // will be available.
                            SqlDataSource.ServerSource.Connect = true;
                            success = true;
                        }
                        else
                        {
                            // No?
                            success = false;
                        }
                    }
                    // At this point the lizardSqlSource is open and ready?
                    // Set the SqlConnect, which will connect to the serverSource.
                    if (sq.sqlConnect == false)
                    {
                        // Ask the user to do the same thing as above, made to SqlConnect
                        // to server to prepare for data.
                        string s = sq.GetType().Name + ": ";
                        s = s + "Property SqlConnect is False, connect Y/N?";
                        result = MessageBox.Show(s, "Database Connect",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            sq.sqlConnect = true;
                            success = true;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    // The lizardSqlSource is set--Now populate the list of tables from the 
                    // lizardSqlSource string.
                    if (success == true)
                    {
                        // GetTables reports whether the table list was loaded.
                        gotTableValues = @global.GetTables(SqlDataSource.ServerSource);
                    }
                }
                else
                {
                    clearValues();
                }
            }
        }

        internal void clearValues()
        {
            // Goes through the FillControl setter, which also clears the text. The table, field
            // and record id names are kept.
            FillControl = false;
            gotFieldValues = false;
            gotLinkTable = false;
            gotTableValues = false;
        }

        /// <summary>
        /// Gets or sets whether the this instance of the lizardTextBox will accept 
        /// a field with a null value.
        /// If the property is False, then the message notifies user to enter a value in the field.
        /// </summary>
        [Description("Field can be left empty if allowed by the database field definition, ...")]
        [Category("Lizards")]
        public bool AllowNull 
        {
            get
            {
                return _allowNull;
            }
            set
            {
                 _allowNull = value;
            }
        }

        /// <summary>
        /// Gets or sets the message to display when calliung the FiledValidateControl method
        /// of lizardTextBox.
        /// </summary>
        [Editor(typeof(lizardEditor), typeof(UITypeEditor))]
        [DescriptionAttribute("The message to show if AllowNull is false, ...")]
        [CategoryAttribute("Lizards")]
        public string NullMessage
        {
            get
            {
                return _nullMessage;
            }
            set
            {
                _nullMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets the group label for the lizardTextbox.
        /// </summary>
        [DescriptionAttribute("A unique name you give to a collection of controls for the purpose of data entry, ...")]
        [Category("Lizards")]
        public string ControlGroup
        {
            get
            {
                return _controlGroup;
            }
            set
            {
                _controlGroup = value;
                if (!string.IsNullOrEmpty(_controlGroup) && _controlGroup == "")
                {
                    _controlGroup = null;
                }
                // Any non-empty group, including "(none)", turns filling off. The field is written
                // directly, so text already loaded stays.
                if (!string.IsNullOrEmpty(_controlGroup))
                {
                    _fillControl = false;
                }
            }
        }

        [DescriptionAttribute("A stylized version of the control name, eg. teCustomerName converts to Customer Name, ...")]
        [Category("Lizards")]
        public string PrettyName
        {
            get
            {
                
               // Always derived from Name. The setter ignores the assigned value.
               return common.prettyName(this.Name);
               
            }
            set
            {
                _prettyName = common.prettyName(this.Name);
            }
        }

        /// <summary>
        /// Gets or sets the TableName used when loading the lizardTextBox.
        /// Ex:
        /// SqlStatement = "SELECT Name FROM Employee ORDER BY Name";
        /// Employee is the selctable table name.
        /// </summary>
        [TypeConverter(typeof(SourceTypePropertyGridTableEditor.TableConverter))]
        [DescriptionAttribute("A list of database table names, SqlDataSource must be set and connect must be true...")]
        [CategoryAttribute("Lizards")]
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                // While connected, each new table name refreshes the field list for that table.
                _tableName = value;
                if (_connect == true)
                {
                    @global.GetFields(_tableName, SqlDataSource.ServerSource);
                }
            }
        }
        /// <summary>
        /// Gets or sets the FieldName used when loading the lizardTextBox.
        /// Ex: SqlStatement = "SELECT Name FROM Employee ORDER BY Name";
        /// Name is the selectable field name.
        /// </summary>
        [TypeConverter(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
        [DescriptionAttribute("A list of field names within the table selected in TableName property, SqlDataSource must be set to an instance of lizardSQLSource, connect must also be true...")]
        [Category("Lizards")]
        public string FieldName
        {
            get
            {
                return _fieldName;
            }
            set
            {
                _fieldName = value;
                // Refreshes AllowNull from the database definition of the field. Nothing happens
                // until TableName and SqlDataSource are set, so TableName should be assigned
                // before FieldName.
                setFieldParams();
            }
        }

        /// <summary>
        /// Gets or sets the RecordIdFieldName for the lizardTextBox.
        /// The RecordID is important for saving a loaded record, because it is used to locate
        /// the database criteria for selecting, saving or updating.
        /// </summary>
        [TypeConverter(typeof(SourceTypePropertyGridTableFieldEditor.FieldConverter))]
        [DescriptionAttribute("The Name of identity column within the table selected in thye TableName property...")]
        [Category("Lizards")]
        public string RecordIdFieldName
        {
            get
            {
                return _recordIdFieldName;
            }
            set
            {
                _recordIdFieldName = value;
                // Also refreshes AllowNull, which is looked up for FieldName rather than for the
                // id field.
                setFieldParams();
            }
        }

        /// <summary>
        /// Gets or sets whether the lizardTextBox saves the record id to the control 
        /// record id field; Ex:
        /// lizardTextBox1.Record = RecordID
        /// true, Stores the recordid within the control.
        /// If the control is going to be used to give data then set the control to true.
        /// Can still return the RecordId method for later retrieval if needed.
        /// </summary>
        [DescriptionAttribute("true, Stores the record id for use when needed, ...")]
        [CategoryAttribute("Lizards")]
        public bool WantRecordId
        {
            get
            {
                return _wantRecordId;
            }
            set
            {
                _wantRecordId = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the definition of the field from the Field Definition table is 
        /// loaded or not.
        /// </summary>
        [DescriptionAttribute("true, (default) gets the field definition for the field associated with this control, ...")]
        [CategoryAttribute("Lizards")]
        public bool WantFieldDef
        {
            get
            {
                return _wantFieldDef;
            }
            set
            {
                _wantFieldDef = value;
            }
        }

        /// <summary>
        /// Gets or Sets the SqlDataSource for the lizardControl.
        /// This must be set for live use.
        /// </summary>
        [DescriptionAttribute("The lizardSqlSource associated with this control, this will be used to get data from the selected database...")]
        [CategoryAttribute("Lizards")]
        public lizardSQLSource SqlDataSource
        {
            get
            {
                return sq;
            }
            set
            {
                sq = value;
            }
        }

        /// <summary>
        /// Gets or sets the lizardLabel associated to this instance of the lizardTextBox.
        /// This control retrieves the description of the fields associated controls for display
        /// to the user.
        /// </summary>
        [DescriptionAttribute("A Label asssociated with this control, provides visual prompts for the control...")]
        [CategoryAttribute("Lizards")]
        public lizardLabel ControlLabel
        {
            get
            {
                return lb;
            }
            set
            {
                lb = value;
            }
        }

        /// <summary>
        /// Retrieves the recordId from the instance of lizardTextBox.
        /// </summary>
        /// <returns></returns>
        [CategoryAttribute("Lizards"),
         DescriptionAttribute("Returns the database id for the loaded record, ...")]
        public int RecordId()
        {
            // Returns -1 when WantRecordId is false, whatever id is stored.
            if (WantRecordId == true)
            {
                return _recordId;
            }
            return -1;
        }

        /// <summary>
        /// Builds the statement that LoadData runs. E.g. TableName "Employee", RecordIdFieldName
        /// "Id" and FieldName "Name" give "SELECT Employee.Id, Employee.Name From Employee ORDER BY
        /// Name". TableName is not checked, and the names are inserted without quoting.
        /// </summary>
        private void makeSqlStatement()
        {
            if (!string.IsNullOrEmpty(_fieldName) && sq != null && !string.IsNullOrEmpty(_recordIdFieldName))
            {
                sq.SqlStatement = "SELECT "   + TableName + "." + _recordIdFieldName + ", " 
                    + TableName + "." + _fieldName + " From " + TableName + " ORDER BY " + _fieldName;
            }
        }

        /// <summary>
        /// Loads the field with data based upon the tablename and field name given in the component properties.
        /// No sql statement necessary which is built based upon the  properties of the control.
        /// </summary>
        public void LoadData()
        {
            // Each failed step returns silently. With no source, the current text is kept; from
            // the next step on, the text has already been cleared.
            if (SqlDataSource == null)
            {
                return;
            }

            this.Text = "";
            if (sq.sqlConnect == false)
            {
                return;
            }

            this.Clear();//New record could be loaded while form is open.
            // A fresh command is built from the current SqlStatement on every load.
            sq.Command = sq.newCommand(sq.ServerSource, sq.SqlStatement);

            if (sq.Command == null)
            {
                return;
            }

            if (sq.ExecuteReader(sq.Command) == false)
            {
                return;
            }
            
            // The reader has the values so populate only the selected field in one string.
            if (sq.read() == true)
            {
                // Only the first row is read, even though the statement returns the whole table
                // ordered by the field.
                this.Text = sq.get(_fieldName);
                if (_wantRecordId && !string.IsNullOrEmpty(_recordIdFieldName))
                {
                    _recordId = int.Parse(sq.get(_recordIdFieldName));
                }
                if (_wantFieldDef == true)
                {
                    // Field definitions are fetched only when a row was read.
                    FieldData = sq.FieldData(TableName, FieldName, sq.ServerSource);
                }
            }
            // Reached only when ExecuteReader succeeded, whether or not a row was read.
            sq.terminate();
        }

        private void setFieldParams()
        {
            // AllowNull comes from the database only when a table name and a source are set;
            // otherwise the current value stays.
            if (String.IsNullOrEmpty(_tableName) == false && SqlDataSource != null)
            {
                AllowNull = sq.AllowNull(_tableName, _fieldName, SqlDataSource);                
            }
        }

        private void SetFocus()
        {
            this.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // lizardTextBox
            // 
            this.ResumeLayout(false);
        }
    }
}
