using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace LizardControls
{
    /// <summary>
    /// A DateTimePicker which allows attaching a lizardSqlSource to retrieve database values 
    /// from the attached lizardSqlSource.
    /// It also has a fieldAssist message that appears below the control to guide the user into 
    /// the correct entries for the control.
    /// </summary>
    [Serializable()]
    [LicenseProvider(typeof(lizardLicenceProvider))]
    [ToolboxBitmap("C:\\Dev\\myControls\\Resources\\dateTime.png")]
    public class lizardDatePicker : DateTimePicker
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set from the licence type name in the constructor; any licence type other than the two
        /// checked there leaves it false.
        /// </summary>
        internal bool canDesign;
        private License license;
        private bool _numericOnly;
        internal bool _suppressKey;
        private string _prettyName;
        private string _fieldName;
        private lizardSQLSource sq;
        private string _recordIdFieldName;
        internal object FieldDataType;
        private string _tableName;
        /// <summary>
        /// -1 means no rank is assigned. Ranks chosen in the designer start at zero.
        /// </summary>
        private int _fieldOrder = -1;
        private string _group = "(none)";
        private string _fieldAssist;
        private bool _showFieldAssist;
        private bool _connect;
        internal bool gotFieldValues;
        internal bool gotTableValues;
        internal bool gotLinkTable;
        internal string token = "'";
        lizardLabel lb;

        private DialogResult result;

        /// <summary>
        /// One hint label per picker. It is reparented and repositioned on every Enter.
        /// </summary>
        private lizardLabel l = new lizardLabel();
        internal @global.btnAction _action = @global.btnAction.None;
        private bool success = true;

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
            this.components = new System.ComponentModel.Container();
        }
        
        /// <summary>
        /// Initializes a new instance of the lizardDatePicker class.
        /// </summary>
        public lizardDatePicker()
        {
            InitializeComponent();
            // LicenseManager.Validate throws a LicenseException when no valid licence is granted,
            // so the picker cannot be constructed without one.
            license = LicenseManager.Validate(typeof(lizardDatePicker), this);
            if (license.GetType().Name == "RunTimeLicence")
            {
                canDesign = false;
            }
            if (license.GetType().Name == "DesignTimeLicence")
            {
                canDesign = true;
            }
            
            // Enter shows the hint label and Leave hides it, so the hint appears only while this
            // picker has focus.
            this.Leave += new EventHandler(lizardDatePicker_Leave);
            this.Enter += new EventHandler(lizardDatePicker_Enter);

            // These values are set in the constructor, so values the designer serializes are
            // applied afterwards and replace them.
            this.Format = DateTimePickerFormat.Short;
            this.Width = 85;

        }

        /// <summary>
        /// Finalizes the lizardDatePicker object.
        /// </summary>
        ~lizardDatePicker()
        {
            base.Dispose(false);
        }

        private void lizardDatePicker_Leave(object sender, EventArgs e)
        {
            if (l.Visible)
            {
                l.Hide();
            }
            
        }
        /// <summary>
        /// This runs on every Enter so the hint follows the picker if it has been moved or
        /// reparented. The label joins the picker's parent rather than the picker so it can draw
        /// outside the picker's bounds. BringToFront keeps it above sibling controls. Nothing
        /// happens while ShowFieldAssist is false.
        /// </summary>
        private void lizardDatePicker_Enter(object sender, EventArgs e)
        {
            if (ShowFieldAssist == true)
            {
                l.Parent = this.Parent;
                l.BringToFront();
                l.AutoSize = true;
                l.BorderStyle = BorderStyle.FixedSingle;
                l.BackColor = Color.LightYellow;
                l.Text = FieldAssistMessage;
                // Setting Top to the picker's Bottom places the label just below it. Left is
                // shifted by a quarter of the width using integer division; e.g. Left 10 and Width
                // 85 give 10 + 21 = 31.
                l.Top = this.Bottom;
                l.Left = this.Left + this.Width / 4;
                l.Show();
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
        /// Determines whether the list of tables fo the attached lizardSqlSource will
        /// be listed in the TableName dropdown box in the Property editor.
        /// The lizardSqlSource must be openned and active.
        /// </summary>
        [CategoryAttribute("Lizards"),
          DescriptionAttribute("true, gets table and field names to choose from, must have SqlDataSource set...")]
        public bool Connect
        {
            get { return _connect; }
            // A value is stored only while SqlDataSource is set; otherwise _connect is false.
            // When true, it asks in turn to activate the server source and then to open the SQL
            // connection. Tables are listed only if the last prompt shown was answered Yes, or
            // when no prompt is shown.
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
                    // Check if the lizardSqlSource is set to True.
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
                    // At this point we should have the lizardSqlSource open and ready for use.
                    // Set the SqlConnect to True in the lizardSqlSource, which will
                    // connect to the serverSource.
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
                        // GetTables reports whether the table list was loaded. gotLinkTable is set
                        // whatever that result is.
                        gotTableValues = @global.GetTables(SqlDataSource.ServerSource);
                        gotLinkTable = true;
                    }
                }
                else
                {
                    // Turning Connect off drops the table, field and record id names chosen
                    // earlier.
                    clearValues();
                }
            }
        }
        
        private void setServer()
        {
        }

        /// <summary>
        /// When called with _connect false, as from Connect, setting TableName to null does not ask
        /// the server for fields.
        /// </summary>
        internal void clearValues()
        {
            gotTableValues = false;
            TableName = null;
            FieldName = null;
            RecordIdFieldName = null;
        }

        /// <summary>
        /// Gets or sets the tablename for the lizardDatePicker instance.
        /// TableName is used with the FieldName in the SqlDataSource, both
        /// properties are used to load the control.ex:
        /// SELECT recordId, tableName.fieldName FROM tableName ORDER BY fieldName.
        /// </summary>
        [TypeConverter(typeof(SourceTypePropertyGridTableEditor.TableConverter))]
        [DescriptionAttribute("A list of database table names, SqlDataSource must be set and connect must be true...")]
        [Category("Lizards")]
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                // While connected, each new table name refreshes the field list for that table.
                // The result of GetFields is not kept.
                _tableName = value;
                if (_connect == true)
                {
                    @global.GetFields(_tableName, SqlDataSource.ServerSource);
                }
            }
        }

        /// <summary>
        /// Gets or sets the fieldname for this instance of the lizardDateTimePicker control.
        /// FieldName is used with the FieldName in the SqlDataSource, both
        /// properties are used to load the control.ex:
        /// SELECT recordId, tableName.fieldName FROM tableName ORDER BY fieldName.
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
            }
        }

        /// <summary>
        /// Gets or sets the identity fieldname for this instance of the lizardDateTimePicker.
        /// RecordIdFieldName is used with the FieldName in the SqlDataSource, both properties
        /// are used to load the control.ex:
        /// SELECT recordId, tableName.fieldName FROM tableName ORDER BY fieldName.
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
            }
        }

        /// <summary>
        /// Gets or sets the tabbing rank order for this instance of the lizardDateTimePicker in relation to other 
        /// lizardDateTimepicker toplevel and child controls in the same collection.
        /// Works with the Enter keypress event.
        /// </summary>
        [CategoryAttribute("Lizards"),
        DescriptionAttribute("The rank order for the field when moving from one to the next, this is zero based and does NOT need to be in the same order as in the database table...")]
        public int FieldOrder
        {
            get
            {
                return _fieldOrder;
            }
            set
            {
                _fieldOrder = value;
            }
        }

        /// <summary>
        /// Gets or sets the group label for the lizardDateTimePicker.
        /// </summary>
        [
        CategoryAttribute("Lizards"),
        DescriptionAttribute("A unique name you give to a collection of controls for the purpose of data entry, ...")
        ]
        public string ControlGroup
        {
            get
            {
                return _group;
            }
            set
            {
                _group = value;
            }
        }

        /// <summary>
        /// Gets or sets the lizardLabel associated to this instance of the lizardDateTimePicker.
        /// This control retrieves the description of the fields associated controls for display
        /// to the user.
        /// </summary>
        [DescriptionAttribute("A Label asssociated with this control, provides visual prompts for the control...")]
        [Category("Lizards")]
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

        [DescriptionAttribute("A stylized version of the control name, eg. teCustomerName converts to Customer Name, ...")]
        [Category("Lizards"), 
        ]
        public string PrettyName
        {
            get
            {
                // Always derived from the control's Name. The value passed to the setter is not
                // used.
                return common.prettyName(this.Name);
            }
            set
            {
                _prettyName = common.prettyName(this.Name);
            }
        }        


        /// <summary>
        /// Gets or Sets the SqlDataSource for the lizardControl.
        /// This must be set for live use.
        /// </summary>
        [DescriptionAttribute("The lizardSqlSource associated with this control, this will be used to get data from the selected database...")]
        [Category("Lizards")]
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
        /// Fills RecordIdFieldName, FieldName and TableName from a statement shaped like "select
        /// id, field from table ...". Example: "SELECT id, name FROM people ORDER BY name" gives
        /// RecordIdFieldName "id", FieldName "name" and TableName "people". The text is lowercased
        /// first, so all three names come out in lowercase.
        /// </summary>
        private void setProperties(string sql)
        {            
            string f = sql;
            string w = null;

            f = f.ToLower();
            // Every occurrence of "select" is removed, not only the leading keyword.
            f = f.Replace("select", "");
            f = f.Trim();

            // The statement needs a comma after the first column, the word "from", and a space
            // after the table name. If any is missing, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            RecordIdFieldName = f.Substring(0, f.IndexOf(","));
            // Removes every occurrence of the id name followed by a comma. The rest is then split
            // at the first "from".
            f = f.Replace(RecordIdFieldName + ",", "");

            w = f.Substring(0, f.IndexOf("from"));
            f = f.Remove(0, f.IndexOf("from") + 4);
            f.Trim();

            // When more columns follow the field, only the text before the next comma becomes
            // FieldName.
            if (w.Contains(","))
            {
                FieldName = w.Substring(0, w.IndexOf(","));
            }
            else
            {
                FieldName = w.Trim();
            }
            f = f.Trim();
            // The table name ends at the first space, so some clause must follow it.
            TableName = f.Substring(0, f.IndexOf(" "));
        }

        /// <summary>
        /// Sets focus to thie instance of the lizardDateTimePicker.
        /// The focus is only called internally when saving a new data record.
        /// </summary>
        internal void SetFocus()
        {
            this.Focus();
        }


    }
}
