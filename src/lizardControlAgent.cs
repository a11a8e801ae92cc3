/*
 * Groups a form's data-entry controls by their ControlGroup name, moves focus between them when
 * Return is pressed, checks numeric and empty input, and builds and runs SQL INSERT, UPDATE and
 * DELETE text for each group. Setting ThisParent and then FindGroupControls to true scans the
 * parent's child controls. getGroupNames collects the sorted distinct group names,
 * alocateGroupArray makes one GroupObject per name, and getfrmControlFields fills each group's
 * Ctrl array. sortControlsByFieldOrder then orders each group by FieldOrder and calls
 * groupFieldDefs, which reads column types from the SQL Server catalog and stores template
 * statements. Key handlers call MoveNextAllowed, which sets the index fields that FocusNext reads,
 * so FocusNext must come after it. Most helpers cast an object to one of the lizard control types
 * and keep the cast in shared fields such as cb, te and dp, so those fields only hold the control
 * handled last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LizardControls
{
    /// <summary>
    /// The constructor asks LicenseManager to validate against the provider named here, and the
    /// second attribute gives the designer toolbox its icon.
    /// </summary>
    [LicenseProvider(typeof(lizardLicenceProvider))]
    [ToolboxBitmap(@"C:\Dev\myControls\Resources\agentUltd1.png")]
    public class lizardControlAgent : Control
    {
        #region startup
        
        /// <summary>
        /// Created in InitializeComponent and released only on the explicit Dispose path.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Result of LicenseManager.Validate; only the short name of its runtime type is ever read.
        /// </summary>
        private License license;
         /// <summary>
         /// True for a licence whose type is named DesignTimeLicence and false for RunTimeLicence;
         /// a licence of any other type leaves the default false.
         /// </summary>
         internal Boolean canDesign;
        /// <summary>
        /// Index of the first '-' in the control's text with the typed minus appended, computed by
        /// checkNumeric for the current key press.
        /// </summary>
        private int posOfMinus;
        /// <summary>
        /// These typed fields receive a value whenever a helper casts an object to the matching
        /// control type, so each one only reflects the control of that type handled last, not a
        /// fixed control.
        /// </summary>
        internal lizardDataGridView g;
        internal lizardTreeView tv;
        internal lizardComboBox cb;
        internal lizardTextBox te;
        internal lizardCheckBox chk;
        internal lizardListBox lb;
        internal lizardDatePicker dp;
        /// <summary>
        /// Backing field for SqlDataSource; getSqlDataType calls it directly, so it must be set
        /// before groups with table names are found.
        /// </summary>
        internal lizardSQLSource sq;
        internal string duplicateSql = "";
        /// <summary>
        /// Emptied at the start of InsertForDependancies and then filled with every group's INSERT,
        /// one per line, which is sent as a single batch.
        /// </summary>
        internal string compositeSql = "";
        /// <summary>
        /// The groups, one GroupObject per distinct ControlGroup name; the index that
        /// GetControlGroupIndexByName returns is a position in this array.
        /// </summary>
        public lizardGroup.GroupObject[] gn = new lizardGroup.GroupObject[0];
        /// <summary>
        /// Each row is a string[4] whose slot 0 holds a group name and slot 1 that group's control
        /// count as text; rows are sorted by name, and gn is built in the same order.
        /// </summary>
        internal Object[][] groupNameList = new Object[1][];
        internal int[][] processGroup = new Int32[1][];
        /// <summary>
        /// Working array that getfrmControlFields grows one slot at a time while it collects a
        /// group's controls.
        /// </summary>
        internal object[] frmControls;
        internal int groupCount;
        /// <summary>
        /// Index into gn left by the latest pass of getfrmControlFields or
        /// sortControlsByFieldOrder; groupFieldDefs is called with it.
        /// </summary>
        internal int gIndex = 0; //groupName index 
        internal int excludedCount = 0;
        /// <summary>
        /// This field and the four after it are filled by MoveNextAllowed for the control that
        /// raised the key event and read by FocusNext; -1 means not yet computed.
        /// </summary>
        internal int controlGroupIndex = -1;
        internal int controlFieldOrder = -1;
        internal int controlIndex = -1;
        internal int nextControlIndex = -1;
        internal int nextGroupIndex = -1;
        /// <summary>
        /// Copy of the sender's AllowNull taken during the last MoveNextAllowed.
        /// </summary>
        internal Boolean AllowNull = true;
        /// <summary>
        /// Extra text added to the duplicate-record warning in SetGroupValues and shown alone by
        /// InsertForDependancies.
        /// </summary>
        internal string duplicateRecordMessage = "";
        /// <summary>
        /// Container whose child controls are scanned for grouped fields and for lizardButton
        /// controls.
        /// </summary>
        internal Control _frm;
        /// <summary>
        /// The last result of MoveNextAllowed.
        /// </summary>
        internal bool advance = false;
        /// <summary>
        /// Copied into _focusNext when a required field is found empty.
        /// </summary>
        internal int order = 0;
        /// <summary>
        /// Index into gn of the group that FocusNext or SetNextFocusGroup works on.
        /// </summary>
        internal int _focusNext = 0;
        internal bool _findGroups = false;
        /// <summary>
        /// True when the sender was the last control of its group and a group ranked next exists,
        /// so FocusNext jumps to that group.
        /// </summary>
        internal bool focusNextGroup = false;
        /// <summary>
        /// Reset to zero by deleteGroupRecord and then added to by buildMessage; when it stays
        /// zero, the delete runs without asking for confirmation.
        /// </summary>
        int recordsToDelete;
  
       #region Class Life Cycle
        /// <summary>
        /// Releases the component container only when disposing is true; the finalizer passes
        /// false, so that path only reaches base.Dispose.
        /// </summary>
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
        /// Validates the licence before anything else, so a licence that cannot be granted makes
        /// LicenseManager.Validate throw and no agent is created.
        /// </summary>
        public lizardControlAgent()
        {
            InitializeComponent();
            this.license = LicenseManager.Validate(typeof(lizardControlAgent), this);
            // The type name is compared as text, so the check depends on the provider returning
            // licence classes with exactly these names.
            if (license.GetType().Name == "RunTimeLicence")
            {
                this.canDesign = false;
            }
            if (license.GetType().Name == "DesignTimeLicence")
            {
                this.canDesign = true;
            }
            // A small fixed size that fits the icon; the agent has no other visible content.
            Width = 20;
            Height = 22;
            // With ImageLayout.None the image is drawn unscaled at the top-left corner.
            this.BackgroundImageLayout = ImageLayout.None;
            this.BackgroundImage = LizardControls.Properties.Resources.agentUltd11;

          
        }

        /// <summary>
        /// The finalizer routes through Dispose(false), which skips the container and only disposes
        /// the base control.
        /// </summary>
        ~lizardControlAgent()
        {
            Dispose(false);
        }

        #endregion
        #endregion
        #region Properties


        
        
        /// <summary>
        /// The same object is passed to sqlWorker by the catalog lookups, getControlData and
        /// checkExist, so it needs to be assigned before FindGroupControls runs with tables named.
        /// </summary>
        [Category("Lizards")]
        [Description("The lizardSqlSource to use for executing database requests, ...")]
        public lizardSQLSource SqlDataSource
        {
            get { return sq; }
            set { sq = value; }
        }
        
        /// <summary>
        /// Assigning replaces the whole array that every lookup by group name searches; index-based
        /// methods assume gn and groupNameList list groups in the same order.
        /// </summary>
        [Category("Lizards")]
        [Description("An array of collections of the data entry controls identified by a ControlGroup name, ...")]
        public lizardGroup.GroupObject[] Groups
        {
            get { return gn; }
            set { gn = value; }
        }
        
        /// <summary>
        /// Also scanned by SetGroupButtons for lizardButton controls, so any button-state call
        /// needs this set first.
        /// </summary>
        [Category("Lizards")]
        [Description("The container the lizardControlAgent is on, this can be a form, panel other")]
        public Control ThisParent
        {
            get { return _frm; }
            set { _frm = value; }
        }
        
        
        /// <summary>
        /// The setter does the work: setting true with a parent present rebuilds all groups, while
        /// false, or true before ThisParent is set, empties the groups.
        /// </summary>
        [Category("Lizards")]
        [Description("Finds the controls on ThisParent to establish the Groups if any...")]
        public bool FindGroupControls
        {
            get { return _findGroups; }
            set
            {
                _findGroups = value;
                // Both conditions are needed because findFocusControlOrder reads _frm.Controls
                // directly.
                if (_findGroups && _frm != null)
                {
                    findFocusControlOrder();
                    return;
                }
                // Reached for false or when no parent is known yet; GroupObject arrays held
                // elsewhere remain valid, but this agent forgets them.
                gn = new lizardGroup.GroupObject[0];
            }
        }

        /// <summary>
        /// Holds the action as an int, with -1 meaning nothing recorded yet.
        /// </summary>
        private int _lastAction = -1;
        [Category("Lizards")]
        [Description("The last button action performed, ...")]
        public lizardButton.bnAction LastAction
        {
            // The getter casts the stored int back to bnAction without checking that it is a named
            // member.
            get { return (lizardButton.bnAction)this._lastAction; }
            set { this._lastAction = (int)value; }
        }
        #endregion
        #region Group Functions

        
        
        #region Set groups, order, indexes
        
        /// <summary>
        /// Runs the build steps in order: names, empty groups, member controls, then sorting and
        /// SQL templates. A parent with no child controls leaves gn as it was.
        /// </summary>
        internal void findFocusControlOrder()
        {

            if (this._frm.Controls.Count > 0)
            {
                // Starting from empty lets alocateGroupArray append one group per name without
                // leftovers from an earlier scan.
                gn = new lizardGroup.GroupObject[0];
                

                // Must run first, because alocateGroupArray and getfrmControlFields both walk the
                // groupNameList it produces.
                getGroupNames(this._frm.Controls.Count); // builds a list of names and counts
                alocateGroupArray(this._frm.Controls.Count);
                // When no control names a group, there is nothing to fill or sort.
                if (gn.Length > 0)
                {
                    getfrmControlFields(this._frm.Controls.Count);
                    // Sorting needs the Ctrl arrays and GroupCount values set by the previous
                    // step.
                    sortControlsByFieldOrder();
                }
            }
        }

        /// <summary>
        /// Appends one GroupObject per row of groupNameList, so gn[i] and groupNameList[i] describe
        /// the same group.
        /// </summary>
        private void alocateGroupArray(int frmControlCount)
        {
                for (int i = 0; i < groupNameList.Length; i++)
                {
                    Array.Resize(ref gn, gn.Length + 1);
                    gn[gn.Length - 1] = new lizardGroup.GroupObject();
                    gn[gn.Length - 1].ControlGroup = (String)groupNameList[i][0]; //i.e. A group name
                    // The starting rank is the alphabetical position, for example groups named
                    // Address and Customer get ranks 0 and 1; getNextGroupIndex follows these
                    // ranks when focus leaves a group.
                    gn[gn.Length - 1].GroupRank = i;
                }
        }

        /// <summary>
        /// Called from a control's key handler; it returns true only for Return, or a null event,
        /// when the numeric checks pass, the sender has a FieldOrder and a required field is not
        /// empty. It also records the sender's group and position for FocusNext.
        /// </summary>
        public bool MoveNextAllowed(object sender, KeyEventArgs e)
        {
            // Assumed true at the start; later checks clear it when the move must not happen.
            this.advance = true;
            bool _adv = false;
            if (e == null)
            {
                _adv = true;
                e = new KeyEventArgs(Keys.Return); // no key event advances as Return does
            }
            if (e!= null)
            {
                if (e.KeyCode == Keys.Return)
                _adv = true;
            }
            // Backspace never moves focus and shows no message.
            if (e.KeyCode == Keys.Back)
            {
                return false;
            }
            else if (e.KeyCode == Keys.Tab)
            {
                // Marking the event handled stops Tab's default focus change, so only Return moves
                // between fields.
                e.Handled = true;
                MessageBox.Show("Please use the return key to advance.", "Key press Error ...",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
                
            }
            #region force numeric
            // checkNumeric runs for every key, not only Return; when it fails, global.lastError
            // already holds the reason shown here.
            if (!checkNumeric(sender, e))
            {
                // not allowed to use a non digit FocusTo
                MessageBox.Show(global.lastError, "Key press Error ...",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            #endregion
            if (_adv)
            {
                /********************************************************************
                 * so here is the order of things
                 * Get the index of the groupname containing the object from the Setup
                 * Order matters, and since all select fields forced to order 0
                 * the order is sorted at the selections of group get list
                 * There is sort control
                 ********************************************************************/
                this.controlGroupIndex = GetControlGroupIndexByName(ctrlGroupName(sender));
                // Looks for the group whose GroupRank equals the current group's position in gn
                // plus one; position and rank match until SetGroupRank changes a rank.
                this.nextGroupIndex = this.getNextGroupIndex(this.controlGroupIndex);
                // A FieldOrder of -1 marks a control left out of data entry, and such a control
                // never advances focus.
                this.controlFieldOrder = ctrlOrder(sender);

                // The control order MUST be set.

                if (this.controlFieldOrder == -1 )
                {
                    MessageBox.Show("Field not included for data entry...", "Information",
                                   MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                //read order and the next ordering to find the next index
                //Where control is not the field the ordering is based on.
                this.controlIndex = this.getControlIndex(this.controlGroupIndex, sender);
                // The next position is simply controlIndex + 1 whenever the current control has a
                // field order.
                this.nextControlIndex = this.getNextIndexByFieldOrder(this.controlGroupIndex, this.controlIndex, sender);
                AllowNull = this.ctrlAllowNull((Control)sender);
                    // Inside the group, focus stays in the same group; past the last control it
                    // switches only if a next-ranked group exists, otherwise focusNextGroup keeps
                    // its earlier value.
                    if (this.nextControlIndex < this.gn[this.controlGroupIndex].Ctrl.Length)
                    {
                        this.focusNextGroup = false;
                    }
                    else if (this.nextGroupIndex != -1)
                    {
                        this.focusNextGroup = true;
                    }
                    // ctrlIsEmpty also makes the label flash, so the user sees which required
                    // field blocked the move.
                    if (!AllowNull && this.ctrlIsEmpty((Control)sender))
                    {
                        string err;
                        err = getNullErrorMessage(sender);
                        MessageBox.Show(err ,
                                "NULL Value", MessageBoxButtons.OK,  MessageBoxIcon.Exclamation);
                        // Resets the group target to the value of order, which is 0 in this class.
                        this._focusNext = this.order;
                        this.advance = false;

                    }
                

            }
            else
            {
                // Ordinary typing keys return false, so the caller does not move focus while the
                // user is still typing.
                this.advance = false;
            }
            return this.advance;
        }


      

        /// <summary>
        /// Per-key filter for NumericOnly text and combo boxes. It returns false with
        /// global.lastError set to reject a key, and sets _suppressKey on the control so the
        /// control can drop the keystroke; Return is handed to the check of the whole text instead.
        /// </summary>
        internal bool checkNumeric(Object sender, KeyEventArgs e)
        {
            bool _verifyMinus = true, _alpha = false;
            bool _isNumeric = false;
            string _pos = null;
            string fn = null;
            // On Return the whole text is validated instead of the single key.
            if (e.KeyValue == (int)Keys.Return)
            {
                return this.verifyNumericContent(sender);
            }
            if (e.KeyValue != (int)Keys.Return)
            {
                // Controls that are not NumericOnly accept every key.
                if (!getNumeric(sender))
                {
                    return true; //not a numeric field, <number>
                }
                // Letter keys are only flagged here; they are rejected at the end of the method.
                if (e.KeyValue >= (int)Keys.A && e.KeyValue <= (int)Keys.Z) // is between A and Z, indicates, forces form retry
                {
                    _alpha = true;
                }

                if (e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9)
                {
                    if (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9)
                    {
                        _isNumeric = false;
                    }
                    else
                    {
                        _isNumeric = true;
                    }

                }

            }
            //test for a - minus symbol any where and has minus char
            #region minus
            if (sender is lizardTextBox)
            {
                lizardTextBox t = (lizardTextBox)sender;
                fn = t.FieldName;
                // Example: with text "12" the string becomes "12-" and posOfMinus is 2, so the
                // minus is rejected; with empty text it becomes "-" at 0 and is allowed; text
                // already starting with '-' skips the test.
                if (e.KeyValue == (int)Keys.OemMinus && t.Text.IndexOf("-") != 0) //change to non numpad minus char
                {
                    _pos += t.Text + "-";
                    posOfMinus = _pos.IndexOf("-");

                    if (posOfMinus > 0)
                    {
                        global.lastError = "- Cannot appear at this current position.";
                        t._suppressKey = true;
                        return false;
                    }

                }
                // On a text box a letter is suppressed at once; the message about alpha characters
                // is set further down.
                if(_alpha)
                {
                    t._suppressKey= true;
                }
            }
            // Combo boxes get the same leading-minus rule as text boxes.
            if (sender is lizardComboBox)
            {
                lizardComboBox cb = (lizardComboBox)sender;
                fn = cb.FieldName;
                if (e.KeyValue == (int)Keys.OemMinus && cb.Text.IndexOf("-") != 0) //change to non numpad minus char
                {
                    _pos += cb.Text + "-";
                    posOfMinus = _pos.IndexOf("-");

                    if (posOfMinus > 0)
                    {
                        global.lastError = "- Cannot appear at this current position.";
                        cb._suppressKey = true;
                        return false;
                    }
                    
                }
            }
            if (sender is lizardTextBox)
            {
                lizardTextBox t = (lizardTextBox)sender;
                // A period is rejected when the bound column's type, looked up through sqlWorker
                // on every such key, is "int"; float columns accept it.
                if (e.KeyValue == (int)Keys.OemPeriod && (string)sqlWorker.getDataType(this.SqlDataSource, t.FieldName, t.TableName) == "int")
                {
                    global.lastError = "The " + t.PrettyName + " field accepts integers only, it does not accept '.'";
                    t._suppressKey = true;
                    return false;
                }
            
            }
            if (sender is lizardComboBox)
            {
                lizardComboBox t = (lizardComboBox)sender;
                if (e.KeyValue == (int)Keys.OemPeriod && (string)sqlWorker.getDataType(this.SqlDataSource, t.FieldName, t.TableName) == "int")
                {
                    global.lastError = "The " + t.PrettyName + " field accepts integers only, it does not accept '.'";
                    t._suppressKey = true;
                    return false;
                }

            }
            #endregion minus
            //test for Keys.OemPeriod => . Period,[.] numpad, and
            //Keys.OemMinus = - Minus, Keys.Subtract keys numberpad - minus ...
            if (!_isNumeric) //allows probable decimal and minus
            {
                if (e.KeyValue == (int)Keys.OemPeriod || e.KeyValue == (int)Keys.OemMinus) //tested for D0 - D9 range values
                {
                    _isNumeric = true;
                }
            }
            

            if (sender is lizardTextBox)
            {
                lizardTextBox lb = (lizardTextBox)sender;
                if (!_verifyMinus && posOfMinus <= 0)
                {
                    lb._suppressKey = true;
                }
            }

            if(sender is lizardComboBox)
            {
                lizardComboBox cb = (lizardComboBox)sender;
                if (!_verifyMinus && posOfMinus <= 0)
                {
                    cb._suppressKey = true;
                }
            }           
           

            // At this point only a letter key turns the result false, and the message names the
            // control's FieldName.
            if (_verifyMinus)
            {
                if (_alpha)
                {

                    global.lastError = "The " + fn + " field does not accept alpha characters, please enter numerics only. 0 - 9 . -";
                    _verifyMinus = false;
                }
            }

            return _verifyMinus;
        }

        /// <summary>
        /// Checks the whole text when Return is pressed. Date pickers and controls that are not
        /// NumericOnly pass. Otherwise at most one '.', a '-' only at position 0 and only once, and
        /// at least one digit are required; for example "-3.5" passes, "3-5" fails and "." fails.
        /// </summary>
        private bool verifyNumericContent(Object sender)
        {
            Boolean digitsPresent = false;
            string prettyName = "";
            int _lastDash = -1;
            int periodCount = 0;
            int dashCount = 0;
            bool _allowNull = false;
            char c = ' ';
            string str="";
            if (sender is lizardDatePicker)
            {
                return true;
            }
            // When sender is neither a text box nor a combo box, str stays empty and _allowNull
            // stays false, so such a sender fails the digit check below.
            if (sender is lizardTextBox)
            {
                lizardTextBox lb = (lizardTextBox)sender;
                if (!lb.NumericOnly)
                {
                    return true;
                }
                str = lb.Text;
                prettyName = lb.PrettyName;
                _allowNull = lb.AllowNull;
            }
            if (sender is lizardComboBox)
            {
                lizardComboBox cb = (lizardComboBox)sender;
                if (!cb.NumericOnly)
                {
                    return true;
                }
                str = cb.Text;
                prettyName = cb.PrettyName;
                _allowNull = cb.AllowNull;
            }
            // An empty value passes only when nulls are allowed; an empty required value skips the
            // loop and fails with the no-digits message.
            if (String.IsNullOrEmpty(str))
            {
                if (_allowNull)
                    return true;
            }
            for (int i = 0; i < str.Length; i++)
            {
                c = str[i];
                if (Char.IsDigit(c))
                {
                    digitsPresent = true;
                }
                // A second period anywhere rejects the value, so "1.2.3" fails on its second '.'.
                if (c == '.')
                {
                    periodCount++;
                    if (periodCount > 1)
                    {
                        global.lastError = prettyName + " has more than one ' . ', please correct this.";
                        return false;
                    }
                }
                // IndexOf always finds the first dash, so any dash after position 0 makes
                // _lastDash positive and ends the check; "--3" fails on its count of two.
                if (c == '-')
                {
                    _lastDash = str.IndexOf("-");
                    dashCount++;
                    if (_lastDash > 0 || dashCount > 1)
                    {
                        if (_lastDash > 0)
                        {
                            global.lastError = prettyName + " has a ' - ', but is not at position 0, please correct this.";
                            if (dashCount > 0)
                            {
                                global.lastError = prettyName + " has more than one ' - ', please correct this.";
                            }
                        }
                        return false;
                    }
                }
            }
            
            // Text made only of '.' or '-' characters, such as "-", gets here without digits and
            // is refused.
            if (!digitsPresent)
            {
                global.lastError = prettyName + " is not empty but has no valid digits, 0 - 9, please correct this.";
               
            }

            return digitsPresent;
            
        }
               /// <summary>
               /// Moves focus using the state that MoveNextAllowed left. After the last field of a
               /// group that has a DefaultEditButon, focus goes to that button; otherwise it goes
               /// to the control at nextControlIndex in the chosen group.
               /// </summary>
               public void FocusNext()
        {
            /******************************************************
             * Need to allow for the 'next' control being on the 
             * same sector (group)
             ******************************************************/
            if (this.focusNextGroup)
            {
                // When switching groups, focus starts at the first position of the target group's
                // sorted Ctrl array.
                this._focusNext = this.nextGroupIndex;
                this.nextControlIndex = 0;
            }
            else
            {
                this._focusNext = this.controlGroupIndex;
            }
            // Example: in a group of three controls, Return on the third (index 2) gives
            // nextControlIndex 3, equal to the length, so the default button receives focus.
            if (this.nextControlIndex == this.gn[this._focusNext].Ctrl.Length && this.gn[this._focusNext].DefaultEditButon != null)
            {
                this.gn[this._focusNext].DefaultEditButon.Focus();
                return;
            }
            // With no default button, an index past the end falls back to the current control's
            // position, so focus goes back to the control the user was on.
            if (this.nextControlIndex > this.gn[this._focusNext].Ctrl.Length - 1)
            {
                this.nextControlIndex = this.controlIndex;
            }
            object nextControl = this.gn[this._focusNext].Ctrl[this.nextControlIndex];
            setFrmControl((Control)nextControl);
        }

        /// <summary>
        /// Returns the position of the first control in the next-ranked group whose FieldOrder is
        /// not -1, or that group's length when there is none; nextGroupIndex must already be set.
        /// </summary>
        private int getFirstControlNextGroup()
        {
        
            int i = -1;
            int j = -1;
                for (i = 0; i < this.gn[this.nextGroupIndex].Ctrl.Length; i++)
                { 
                    j = ctrlOrder(gn[this.nextGroupIndex].Ctrl[i]);
                    if (j != -1) //a field to do..
                    {
                        break;
                    }
                }
           
            return i;
        }

        /// <summary>
        /// For each group name, walks the parent's controls in collection order and adds every
        /// lizard control whose ControlGroup matches and whose FieldOrder is above -1. Each
        /// addition grows the group's array by one and refreshes its Ctrl and GroupCount.
        /// </summary>
        private void getfrmControlFields(int frmControlCount)
        {
            // So groups are separete collections of form controls
            int controlSequenceWithinARow = 0;
            // Both values describe the groups just created by alocateGroupArray.
            groupCount = gn.Length; //all group names
            gIndex = gn.Length - 1; // -1 indexing
            for (int x = 0; x < groupNameList.Length; x++)
            {
                controlSequenceWithinARow = 0;
                // Resizing to zero gives each group a fresh empty collection.
                System.Array.Resize(ref frmControls, controlSequenceWithinARow);
                for (int i = 0; i < frmControlCount; i++)
                {
                    if (this.isLizardControl(this._frm.Controls[i]))
                    {
                        // ctrlIncluded also sets Enabled to true on every included control as a
                        // side effect.
                        if (ctrlGroupName(this._frm.Controls[i]) == groupNameList[x][0].ToString() && this.ctrlIncluded(this._frm.Controls[i]))
                        {
                            for (int s = 0; s < gn.Length; s++)
                            {
                                if ((String)groupNameList[x][0] == gn[s].ControlGroup)
                                {
                                    if (gn[s].ControlGroup == groupNameList[x][0].ToString())
                                    {
                                        //move all control sequence to group control sequences
                                        controlSequenceWithinARow += 1;

                                        // Array.Resize copies the existing entries into a new,
                                        // longer array, so the only null slot is the new last one,
                                        // which the loop below fills.
                                        System.Array.Resize(ref frmControls, controlSequenceWithinARow);

                                        for (int t = 0; t < frmControls.Length; t++)
                                        {
                                            if (frmControls[t] == null)
                                            {
                                                frmControls[t] = this._frm.Controls[i];
                                                try
                                                {
                                                    gn[s].Ctrl = frmControls;
                                                    // groupNameList is indexed with the gn position s,
                                                    // which works because alocateGroupArray built gn in
                                                    // groupNameList's order; the count is stored as text
                                                    // and parsed back into GroupCount.
                                                    groupNameList[s][1] = controlSequenceWithinARow.ToString(); // num of ctrl for group name.
                                                    gn[s].GroupCount = int.Parse(groupNameList[s][1].ToString());
                                                }
                                                catch (Exception ex)
                                                {
                                                    MessageBox.Show("Error" + ex.Message, "Get Form Controls",
                                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }

                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Points each control's label back at its control through ChildOf, for the five lizard
        /// input types.
        /// </summary>
        private void setLabel(Control c)
        {
           
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                if (chk.ControlLabel != null)
                {
                    chk.ControlLabel.ChildOf = chk;
                }
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (cb.ControlLabel != null)
                {
                    cb.ControlLabel.ChildOf = cb;
                }
             }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                if (te.ControlLabel != null)
                {
                    te.ControlLabel.ChildOf = te;
                }
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                if (dp.ControlLabel != null)
                {
                    dp.ControlLabel.ChildOf = dp;
                }
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                if (lb.ControlLabel != null)
                {
                    lb.ControlLabel.ChildOf = lb;
                }
            }               
            
        }

        /// <summary>
        /// Gives the chosen control focus; a date picker is also remembered in dp.
        /// </summary>
        private void setFrmControl(Control c)
        {
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;

            }

            c.Focus();
        }

        #region sort the controls
        /// <summary>
        /// Combo boxes and text boxes carry NullMessage, which setNullable fills; every other
        /// control yields an empty message.
        /// </summary>
        private string getNullErrorMessage(object c)
        {
            string nullError = "";
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                nullError = cb.NullMessage;
                
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                nullError =  te.NullMessage;

            }
            return nullError;
        }

        /// <summary>
        /// Only combo boxes and text boxes can be NumericOnly; for any other control checkNumeric
        /// lets every key through.
        /// </summary>
        private bool getNumeric(object c)
        {
            bool numeric = false;
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                numeric = cb.NumericOnly;

            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                numeric = te.NumericOnly;

            }
            return numeric;
        }


        /// <summary>
        /// Rebuilds each group's Ctrl so that a control sits at the index equal to its FieldOrder,
        /// and settles the group's TableName. Duplicate or too-large orders prompt the user with a
        /// free number from getNextAvailable. Example: members A, B, C with orders 2, 0, 1 become
        /// Ctrl [B, C, A]. Then SQL templates are built for groups with a table name.
        /// </summary>
        private void sortControlsByFieldOrder()
        {
            int i, j = 0; // should be sorted already but not so
            String msg = "";
            object[] controlFieldOrder = new object[0]; //holds values to sort

            //get the initial order values.
            String st = "";
            for (int x = 0; x < groupNameList.Length; x++)
            {
                st = groupNameList[x][0].ToString();
                for (int y = 0; y < _frm.Controls.Count; y++)
                {
                    // The body runs once for each parent control in the group, and each pass
                    // rebuilds the slot array from the group's current Ctrl.
                    if (st == ctrlGroupName(this._frm.Controls[y]))
                    {
                        gIndex = GetControlGroupIndexByName(st);
                        int cnt = gn[gIndex].GroupCount;
                        // Shrinking to zero and growing again gives an all-null array of exactly
                        // GroupCount slots.
                        Array.Resize(ref controlFieldOrder, 0);
                        Array.Resize(ref controlFieldOrder, cnt);
                        for (i = 0; i < gn[gIndex].Ctrl.Length; i++)
                        {
                            object c = gn[gIndex].Ctrl[i];
                            j = ctrlOrder(c);
                            // The first control sets the group's table; when a later member names
                            // another table the group's table becomes "none".
                            if (gn[gIndex].TableName == "")
                            {
                                gn[gIndex].TableName = getCatalogName(c);
                            }
                            else
                            {
                                if (gn[gIndex].TableName != getCatalogName(c))
                                {
                                    gn[gIndex].TableName = "none";
                                }
                            }
                            // A FieldOrder below GroupCount has a slot of its own; for example an
                            // order of 3 in a group of three controls goes to the else branch.
                            if (j < controlFieldOrder.Length) // if j is less than table's total 
                            {
                                /****************************************************
                                 * How to arrange the field order and check for duplicates
                                 ***************************************************/
                                if (controlFieldOrder[j] == null)
                                {
                                    controlFieldOrder[j] = c;
                                }
                                else
                                {
                                    Control c2 = (Control)controlFieldOrder[j];
                                    string c2name = ctrlName(c2);
                                    int nextTest = getNextAvailable(gIndex, j);
                                    // The user is asked only when a free number exists, the slot
                                    // holds a control with another name, and that control is in
                                    // the same group.
                                    if (nextTest != -1 && c2name != ctrlName(c) && st == ctrlGroupName(controlFieldOrder[j]))
                                    {
                                        msg = "Control Group Name: [ " + gn[gIndex].ControlGroup + " ]\r\n\r\n";
                                        msg += "The field order for " + c2name + " is the same as for field ";
                                        msg += ctrlName(c) + "\r\n\r\nThe next valid integer without conflict is: " + nextTest.ToString();
                                        msg += " would you like to fix the conflict?";
                                        DialogResult diag = MessageBox.Show(msg, "Conflict detected", MessageBoxButtons.YesNoCancel,
                                            MessageBoxIcon.Asterisk);
                                        if (diag == DialogResult.Yes)
                                        {
                                            // Yes writes the new FieldOrder on the control and
                                            // stores it in that slot; No or Cancel leaves this
                                            // control out of the rebuilt array, so its slot stays
                                            // null.
                                            controlFieldOrder[nextTest] = resetCtrlFieldOrder(c, nextTest);
                                        }
                                    }
                                }
                            }

                            else
                            {
                                /******************************************************
                                 * Order value greater than the controls count
                                 * put anywhere since sorting later on, but need to set a
                                 * break point at initial order collection
                                 *****************************************************/
                                string c2name = ctrlName(c);
                                // An order beyond the group size also asks for the next free
                                // number.
                                int nextTest = getNextAvailable(gIndex, j);
                                if (nextTest != -1)
                                {
                                    msg = "Control Group Name: [ " + gn[gIndex].ControlGroup + " ]\r\n\r\n";
                                    msg += "The field order for " + c2name;
                                    msg += " is greater than number of Connect fields in group, would you like to fix this?";
                                    DialogResult diag = MessageBox.Show(msg, "Conflict detected", MessageBoxButtons.YesNoCancel,
                                    MessageBoxIcon.Asterisk);
                                    if (diag == DialogResult.Yes)
                                    {
                                        // The check repeats for every slot, but only the first
                                        // pass can find the slot empty, so at most one assignment
                                        // happens.
                                        for (int t = 0; t < controlFieldOrder.Length; t++)
                                        {
                                            if (controlFieldOrder[nextTest] == null)
                                            {
                                                controlFieldOrder[nextTest] = resetCtrlFieldOrder(c, nextTest);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // From here on Ctrl is the slot array, so a control's position equals its
                        // FieldOrder.
                        gn[gIndex].Ctrl = controlFieldOrder;
                    }
                    // Templates are built whenever the group has any table name, including "none".
                    if (gn != null)
                    {
                        if (gn[gIndex].TableName != "")
                        {
                            groupFieldDefs(this.gIndex);
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Finds a field order number to suggest. The first pass moves x past each following
        /// neighbour whose order equals it; the second pass then prefers the first position whose
        /// control's order differs from its index. Example: orders [0, 1, 1] with x = 1 give 2 in
        /// the first pass, and position 2 holds order 1, so 2 is returned.
        /// </summary>
        private int getNextAvailable(int gIndex, int x)
        {
            int i = 0,
                
                retVal = x;
            for (i = 0; i < gn[gIndex].Ctrl.Length; i++)
            {
                if (i < gn[gIndex].Ctrl.Length - 1)
                {
                    int o = ctrlOrder(gn[gIndex].Ctrl[i + 1]);
                    if (o == x)
                    {
                        retVal = o + 1;
                    }
                    x = retVal;
                }
            }
            for (i = 0; i < gn[gIndex].Ctrl.Length; i++)
            {
                if (ctrlOrder(gn[gIndex].Ctrl[i]) != i)
                {
                    retVal = i;
                    break;
                }
            }

            return retVal;

        }
        private void sortGroupsByRank()
        {
            int i, j;
            lizardGroup.GroupObject[] newGn = new lizardGroup.GroupObject[gn.Length];

            for (i = 0; i < gn.Length; i++)
            {
                for (j = 0; j < newGn.Length; j++)
                {

                    if (gn[i].GroupRank == -1)
                    {
                        excludedCount += 1;
                        continue;
                    }
                    newGn[j] = gn[i];
                }
            }
            if (excludedCount > 0)
            {
                for (i = 0; i < gn.Length; i++)
                {
                    if (gn[i].GroupRank == -1)
                    {
                        newGn[newGn.Length - excludedCount] = gn[i];
                    }
                    excludedCount -= 1;
                }
            }
            gn = newGn;
        }
        /// <summary>
        /// Returns the gn position of the group whose GroupRank is i + 1, or -1 when none has that
        /// rank or i is not below gn.Length.
        /// </summary>
        private int getNextGroupIndex(int i)
        {
            int retVal = -1;

            // gn starts as an empty array, so this message only appears after Groups has been set
            // to null.
            if (gn == null)
            {
                MessageBox.Show("There are no groups to get index", "Group Index",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return retVal;
            }

            if (gn.Length > i)
            {
                for (int s = 0; s < gn.Length; s++)
                {
                    if (gn[s].GroupRank == i + 1)
                    {
                        retVal = s;
                        break;
                    }
                }
            }
            return retVal;

        }


        /// <summary>
        /// Collects each distinct ControlGroup name among the parent's lizard controls, skipping
        /// "(none)" and null, then sorts the names. Example: controls in Orders, Cust, Orders and
        /// (none) give the rows Cust and Orders.
        /// </summary>
        private void getGroupNames(int frmControlCount)
        {
            String cgName = "";
            int i = 0;
            bool saved = false;
            Array.Resize(ref groupNameList, 0);
            Array.Resize(ref groupNameList, 0);
            for (i = 0; i < frmControlCount; i++)
            {
                if (isLizardControl(this._frm.Controls[i]))
                {
                    saved = false;
                    if (this._frm.Controls[i] is lizardCheckBox)
                    {
                        chk = (lizardCheckBox)this._frm.Controls[i];
                        cgName = chk.ControlGroup;
                    }
                    if (this._frm.Controls[i] is lizardDatePicker)
                    {
                        dp = (lizardDatePicker)this._frm.Controls[i];
                        cgName = dp.ControlGroup;
                    }
                    if (this._frm.Controls[i] is lizardComboBox)
                    {
                        cb = (lizardComboBox)this._frm.Controls[i];
                        cgName = cb.ControlGroup;
                    }
                    if (this._frm.Controls[i] is lizardDatePicker)
                    {
                        dp = (lizardDatePicker)this._frm.Controls[i];
                        cgName = dp.ControlGroup;
                    }
                    if (this._frm.Controls[i] is lizardListBox)
                    {
                        lb = (lizardListBox)this._frm.Controls[i];
                        cgName = lb.ControlGroup;
                    }
                    if (this._frm.Controls[i] is lizardTextBox)
                    {
                        te = (lizardTextBox)this._frm.Controls[i];
                        cgName = te.ControlGroup;
                    }

                    for (int j = 0; j < groupNameList.Length; j++)
                    {
                        // Names are compared exactly, so "Orders" and "orders" become two groups.
                        if (cgName == (String)groupNameList[j][0])
                        {
                            saved = true;
                        }
                    }
                    // "(none)" marks a control that belongs to no group.
                    if (cgName == "(none)")
                    {
                        saved = true;
                    }
                    if (!saved && cgName != null)
                    {

                        Array.Resize(ref groupNameList, groupNameList.Length + 1);

                        groupNameList[groupNameList.Length-1]= new string[4];
                        groupNameList[groupNameList.Length - 1][0] = cgName;
                        

                    }
                }
            }

            // Only the names are sorted and written back into slot 0; the other slots of each row
            // are still empty at this point.
            Object[] sortByGroupName = new Object[groupNameList.Length];
            for (int x = 0; x < groupNameList.Length; x++)
            { 
                sortByGroupName[x] = groupNameList[x][0];
            }
            Array.Sort(sortByGroupName);
            for (int y = 0; y < sortByGroupName.Length; y++)
            {
                groupNameList[y][0] = sortByGroupName[y];
            }
        }

        /// <summary>
        /// Linear search returning the first group whose name matches exactly, or -1. Callers that
        /// index gn with the result need a name that exists.
        /// </summary>
        public int GetControlGroupIndexByName(string groupName)
        {
            int retVal = -1;
            if (gn == null)
            {
                MessageBox.Show("There are no groups to get index", "Group Index",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return retVal;
            }
            for (int i = 0; i < gn.Length; i++)
            {
                if (gn[i].ControlGroup == groupName)
                {
                    retVal = i;
                    break;
                }
            }
            return retVal;

        }
        /// <summary>
        /// Stores a parent id on a group; only ids above zero are taken, and buildSqlInsert then
        /// puts it in the first column of a non-dependant group's INSERT.
        /// </summary>
        public bool SetParentRecordId(string groupName, int id)
        {
            int i = -1;
            i = GetControlGroupIndexByName(groupName);
            if (i != -1 && id > 0)
            {
                gn[i].ParentRecordId = id;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the position in group i whose control has the same Name as c, or the array
        /// length when none matches.
        /// </summary>
        private int getControlIndex(int i, object c)
        {
            int retVal = -1;


            if (gn == null)
            {
                MessageBox.Show("There are no groups to get index", "Group Index",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return retVal;
            }
            for (retVal = 0; retVal < gn[i].Ctrl.Length; retVal++)
            {
                object obj = gn[i].Ctrl[retVal];

                if (ctrlName(obj) == ctrlName(c))
                {
                    break;
                }
            }
            return retVal;

        }
        /// <summary>
        /// Returns lastIndex + 1 when the control at lastIndex has a field order, otherwise -1; the
        /// other names it reads do not affect the result.
        /// </summary>
        private int getNextIndexByFieldOrder(int i, int lastIndex, object c)
        {
            int retVal = -1;
            if (gn == null)
            {
                MessageBox.Show("There are no groups to get index", "Group Index",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return retVal;
            }
            object obj = gn[i].Ctrl[lastIndex];
            int currentOrder = ctrlOrder(obj);
            string ctrl = ctrlName(obj);
            string cName = ctrlName(c);
            if (currentOrder != -1)
            {
                retVal = lastIndex + 1;
            }
            return retVal;

        }

        #endregion
        #region Control properties

        /// <summary>
        /// Reads ControlGroup from any of the five lizard input types; other objects give "", so
        /// they never match a group named in getGroupNames.
        /// </summary>
        internal string ctrlGroupName(object c)
        {
            string retVal = "";
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                retVal = chk.ControlGroup;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                retVal = cb.ControlGroup;
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                retVal = dp.ControlGroup;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                retVal = lb.ControlGroup;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                retVal = te.ControlGroup;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the control's Name for the five lizard input types, otherwise ""; INSERT and
        /// UPDATE templates use these names as parameter tokens.
        /// </summary>
        internal string ctrlName(object c)
        {
            string retVal = "";
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                retVal = chk.Name;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                retVal = cb.Name;
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                retVal = dp.Name;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                retVal = lb.Name;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                retVal = te.Name;
            }
            return retVal;
        }

        /// <summary>
        /// A FieldOrder above -1 means the control takes part in data entry; included controls are
        /// also enabled, and excluded ones are left as they are.
        /// </summary>
        internal bool ctrlIncluded(object c)
        {
            bool retVal = false;

            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                if (chk.FieldOrder > -1)
                {
                    retVal = true;
                    chk.Enabled = retVal;
                }
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (cb.FieldOrder > -1)
                {
                    retVal = true;
                    cb.Enabled = retVal;
                }
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                if (dp.FieldOrder > -1)
                {
                    retVal = true;
                    dp.Enabled = retVal;
                }
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                if (lb.FieldOrder > -1)
                {
                    retVal = true;
                    lb.Enabled = retVal;
                }
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                if (te.FieldOrder > -1)
                {
                    retVal = true;
                    te.Enabled = retVal;
                }
            }
            return retVal;
        }


        /// <summary>
        /// Returns FieldOrder for the five lizard input types and -1 for anything else, including a
        /// null slot.
        /// </summary>
        internal int ctrlOrder(object c)
        {
            Int32 retVal = -1;
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                retVal = chk.FieldOrder;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                retVal = cb.FieldOrder;
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                retVal = dp.FieldOrder;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                retVal = lb.FieldOrder;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                retVal = te.FieldOrder;
            }
            return retVal;

        }

        /// <summary>
        /// Writes the new order and returns the same object, so a caller can store it in a slot in
        /// one step.
        /// </summary>
        internal object resetCtrlFieldOrder(object c, int next)
        {

            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                chk.FieldOrder = next;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                cb.FieldOrder = next;
            }

            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                dp.FieldOrder = next;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                lb.FieldOrder = next;
            }

            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                te.FieldOrder = next;
            }

            return c;
        }

        /// <summary>
        /// Check boxes always allow null, combo and text boxes follow their own AllowNull, and
        /// every other control counts as required, though ctrlIsEmpty never reports those other
        /// controls as empty.
        /// </summary>
        internal bool ctrlAllowNull(Control c)
        {
            Boolean allowNull = false;
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                allowNull = true;
            }
                        
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                allowNull = cb.AllowNull;
            }
            
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                allowNull = te.AllowNull;
            }

            return allowNull;


        }

        /// <summary>
        /// Only combo and text boxes can be empty, meaning null or "" text. A required empty one
        /// starts its label flashing; a text box with text stops it; an empty combo box that allows
        /// null also stops it.
        /// </summary>
        internal bool ctrlIsEmpty(Control c)
        {
            bool retv = false;
                                  
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (String.IsNullOrEmpty(cb.Text))
                {
                    retv = true;
                    if (cb.ControlLabel != null)
                    {
                        if (retv && !cb.AllowNull)
                        {
                            cb.ControlLabel.Flash = true;
                        }
                        else
                        {
                            if (cb.ControlLabel.Flash)
                            {
                                cb.ControlLabel.Flash = false;
                            }
                        }
                    }
                }
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                if (String.IsNullOrEmpty(te.Text))
                {
                    retv = true;
                    if (te.ControlLabel != null)
                    {
                        if (retv)
                        {
                            if (!te.AllowNull)
                            {
                                te.ControlLabel.Flash = true;
                            }
                        }
                    }
                }
                else
                {
                    if (te.ControlLabel != null)
                    {
                        if (te.ControlLabel.Flash)
                        {
                            te.ControlLabel.Flash = false;
                        }
                    }
                }
            }

            return retv;


        }
        /// <summary>
        /// Puts a stored value into a control through value.ToString(), so value must not be null.
        /// Check boxes need text Boolean.Parse accepts, such as "True"; "1" throws. Date pickers
        /// need text DateTime.Parse accepts.
        /// </summary>
        internal void ctrlSetValue(Object c, object value)
        {
            int i;
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                chk.Checked = Boolean.Parse(value.ToString());
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (cb.Items.Count > 0)
                {
                    // Lookup combo boxes hand the value to setItemValue; the others pick the first
                    // item whose text starts with the value, or just show the value when nothing
                    // matches or the list is empty.
                    if (cb.IsLookUp)
                    {
                        cb.setItemValue(value.ToString());
                    }
                    else
                    {
                        i = cb.FindString(value.ToString());
                        if (i != -1)
                        {
                            cb.SelectedIndex = i;
                            cb.Text = cb.SelectedItem.ToString();
                        }
                        else
                        {
                            cb.Text = value.ToString();
                        }
                    }
                }
                else
                {
                    cb.Text = value.ToString();
                }
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                dp.Value = DateTime.Parse(value.ToString());
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                // A list box without a matching item keeps its current selection.
                i = lb.FindString(value.ToString());
                //after clear maybe no items to find
                if (i != -1)
                {
                    lb.SelectedIndex = i;
                }
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                te.Text = value.ToString();
            }

        }
        /// <summary>
        /// True only for the five input types; buttons, grids and other controls are ignored by the
        /// scans.
        /// </summary>
        internal Boolean isLizardControl(object c)
        {
            Boolean retVal = false;
            if (c is lizardCheckBox)
            {
                retVal = true;
            }
            if (c is lizardComboBox)
            {
                retVal = true;
            }
            if (c is lizardListBox)
            {
                retVal = true;
            }
            if (c is lizardTextBox)
            {
                retVal = true;
            }
            if (c is lizardDatePicker)
            {
                retVal = true;
            }

            return retVal;

        }
        /// <summary>
        /// Changes a group's rank, which changes the group that getNextGroupIndex picks when focus
        /// leaves a group; it acts on every group with that name.
        /// </summary>
        public void SetGroupRank(String groupName, int rank)
        {
            for (int i = 0; i < gn.Length; i++)
            {
                if (gn[i].ControlGroup == groupName)
                {
                    gn[i].GroupRank = rank;
                }
            }
        }
        /// <summary>
        /// Rank of the named group, or -1 when no group has that name.
        /// </summary>
        public int GetGroupRank(String groupName)
        {
            int retv = -1;
            for (int i = 0; i < gn.Length; i++)
            {
                if (gn[i].ControlGroup == groupName)
                {
                    retv = gn[i].GroupRank;
                }
            }
            return retv;
        }

        /// <summary>
        /// Number of included controls in the named group, or -1 when no group has that name.
        /// </summary>
        public int GetGroupCount(String groupName)
        {
            int retv = -1;
            for (int i = 0; i < gn.Length; i++)
            {
                if (gn[i].ControlGroup == groupName)
                {
                    retv = gn[i].GroupCount;
                }
            }
            return retv;
        }

        /// <summary>
        /// Position of c's group name in groupNameList, or the list's length when not found.
        /// </summary>
        internal int getGroupNameIndex(Control c)
        {
            int retv = 0;
            for (retv = 0; retv < groupNameList.Length; retv++)
            {

                if (ctrlGroupName(c) == (String)groupNameList[retv][0])
                {
                    break;
                }
            }
            return retv;
        }

        /// <summary>
        /// Focuses the first control of a named group that has a field order, finding groups first
        /// if none exist yet. The found order value is used as an index, which matches the
        /// control's position because sortControlsByFieldOrder puts each control at its FieldOrder.
        /// </summary>
        public void SetNextFocusGroup(string groupName) //prior to moveNext
        {
            if (gn.Length == 0)
            {
                findFocusControlOrder();
            }
            _focusNext = GetControlGroupIndexByName(groupName);
            string errmsg;
            // An unknown name only shows an error; no focus change happens.
            if (_focusNext == -1) // no reference to the specified group.
            {
                errmsg = "Cannot focus on Group: " + groupName + ", it does not exist...";
                errmsg += "\r\n\r\nFix this in your method call \n\r(SetNextFocusGroup(groupName) to a group name that does exist or by ";
                errmsg += "renaming a control group to match...";

                MessageBox.Show(errmsg, "Group Name...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int i = -1;
            int j = -1;
            for(i=0; i < gn[_focusNext].Ctrl.Length; i++)
            { 
                j = ctrlOrder(gn[_focusNext].Ctrl[i]);
                if (j != -1) //a field to do..
                {
                    break;
                }
            }
            Control c = (Control)gn[_focusNext].Ctrl[j];
            c.Focus();
        }
        #endregion
        #region build command strings
        /// <summary>
        /// For each control, queries the SQL Server catalog for its column's type name and length
        /// and stores them on the control. If every control has a column name, INSERT and UPDATE
        /// templates are then built for the group.
        /// </summary>
        internal void groupFieldDefs(int gIndex)
        {

            int i = 0;
            String tableName;
            bool proceed = true;
            // sysobjects, syscolumns and systypes are joined by id and type so one row describes
            // one column.
            string sql1 = "SELECT table_name=sysobjects.name, " +
                "column_name=syscolumns.name, " +
                "datatype=systypes.name, " +
                "length=syscolumns.length, " +
                "allownull=syscolumns.isnullable " +
                "FROM sysobjects " +
                "JOIN syscolumns ON sysobjects.id = syscolumns.id " +
                "JOIN systypes ON syscolumns.xtype=systypes.xtype ";
            String where;
            String orderBy = "ORDER BY sysobjects.name,syscolumns.colid";

            for (i = 0; i < gn[gIndex].Ctrl.Length; i++)
            {


                where = "WHERE sysobjects.name = '" + gn[gIndex].TableName;
                where = where + "' AND syscolumns.name = '";
                // tableName here holds the control's column name; an empty one stops the templates
                // from being built.
                tableName = getColumnName(gn[gIndex].Ctrl[i]).ToString();
                if (tableName != "")
                {

                    where = where + getColumnName(gn[gIndex].Ctrl[i]).ToString();
                    where = where + "' AND sysobjects.xtype='U' ";
                    

                    // The xtype 'U' filter limits the search to user tables.
                    string sql = sql1 + where + orderBy;

                    columnDataTypes(gn[gIndex].Ctrl[i], getSqlDataType(sql), true, gn[gIndex].TableName);

                }
                else
                {
                    proceed = false;
                }
            }
            if (proceed)
            {
                buildSqlInsert(gIndex);
                buildSqlUpdate(gIndex);
            }
        }

        internal bool buildSqlInsert(int gIndex)
        {
            int i = 0;
            String tName = "";
            bool gpDependant = false;
            bool b = false;
            int PId = -1;
            string PWhat = null;
            bool dependant = gn[gIndex].GroupDependant;
            // A dependant group takes its parent id from the parent group's GroupRecordId; other
            // groups use their own ParentRecordId, with -1 meaning none.
            if (dependant)
            {
                PId = getGroupRecordId(gn[gIndex].DependantGroupName);
                PWhat = gn[gIndex].GroupDependsOnWhat;
                gpDependant = true;
            }
            else
            {
                if (gn[gIndex].ParentRecordId != -1)
                {
                    PWhat = gn[gIndex].GroupDependsOnWhat;
                }
                PId = gn[gIndex].ParentRecordId;
            }

            tName = "INSERT INTO " + gn[gIndex].TableName + " (";
            string vals = "\r\nVALUES(";
            // The '#' marks a literal id, not a control name, so createInsertWithValues can tell
            // it apart from @ tokens.
            if (gpDependant || PId != -1)
            {
                tName = tName + PWhat + ", ";
                vals = vals + "#" + PId.ToString() + ", ";
            }
            for (i = 0; i < gn[gIndex].Ctrl.Length; i++)
            {


                // All but the last control are followed by commas; the last closes both lists, so
                // the column order and value order always match.
                if (i < gn[gIndex].Ctrl.Length - 1)
                {
                    tName = tName + getColumnName(gn[gIndex].Ctrl[i]);
                    tName = tName + ",";
                    vals = vals + "@" + ctrlName(gn[gIndex].Ctrl[i]) + ",";
                }
                else
                {
                    tName = tName + getColumnName(gn[gIndex].Ctrl[i]);
                    tName = tName + ")";
                    vals = vals + "@" + ctrlName(gn[gIndex].Ctrl[i]) + ")";
                }
            }
            tName = tName + vals;
            if (tName.IndexOf("@") != 0)
            {
                gn[gIndex].GroupSqlInsert = tName;
                b = true;
            }
            return b;
        }

        internal void buildSqlUpdate(int gIndex)
        {
            int i;
            String tName = "UPDATE " + gn[gIndex].TableName + " SET ";

            for (i = 0; i < gn[gIndex].Ctrl.Length; i++)
            {
                if (i < gn[gIndex].Ctrl.Length - 1)
                {
                    tName = tName + getColumnName(gn[gIndex].Ctrl[i]) + "= @";
                    tName = tName + ctrlName(gn[gIndex].Ctrl[i]) + ",";
                }
                else
                {
                    tName = tName + getColumnName(gn[gIndex].Ctrl[i]) + "= @";
                    tName = tName + ctrlName(gn[gIndex].Ctrl[i]);
                }
            }
            gn[gIndex].GroupSqlUpdate = tName;
        }

        /// <summary>
        /// Runs a catalog query through sq and returns "type:length" from the first row, for
        /// example "varchar:50". It returns null when no command can be made or no row comes back.
        /// </summary>
        internal object getSqlDataType(string sql)
        {
            object v = null;
            sq.SqlStatement = sql;
            sq.Command = sq.newCommand(sq.ServerSource, sql);
            if (sq.Command == null)
            {
                return null;
            }
            if (sq.ExecuteReader(sq.Command))
            {
                if (sq.read())
                {
                    v = sq.get("datatype");
                    // Concatenating a string onto the object value gives a plain string, which is
                    // what columnDataTypes splits on ':'.
                    v = v + ":" + sq.get("length");
                }
                // The reader is closed only when it was opened.
                sq.terminate();
            }
            return v;
        }

        /// <summary>
        /// Splits a "type:length" string and applies it to a control. With setValue it stores the
        /// type, its quote token and the table; text and combo boxes also take the length as
        /// MaxLength, with datetime limited to 10 characters.
        /// </summary>
        internal object columnDataTypes(object c, object dataValue, bool setValue, string TableName)
        {

            object retv = null;

            // No catalog row means the control keeps its earlier type and token.
            if (dataValue == null)
            {
                return null;
            }
            string str = (string)dataValue;
            // For "varchar:50", _maxLength becomes "50" and str becomes "varchar".
            string _maxLength = str.Substring(str.IndexOf(":") + 1);
            str = str.Substring(0, str.IndexOf(":"));

            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                if (setValue)
                {
                   chk.FieldDataType = str;
                    chk.token = setToken(chk.FieldDataType);
                    chk.TableName = TableName;
                }
                else
                {
                    retv = chk.FieldDataType;
                }

            }


            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (setValue)
                {
                    cb.FieldDataType = str;
                    cb.token = setToken(cb.FieldDataType);
                    cb.TableName = TableName;
                    cb.MaxLength = int.Parse(_maxLength);
                    if ((String)cb.FieldDataType == "datetime")
                    {
                        cb.MaxLength = 10;
                    }
                }
                // Runs whether or not setValue is set: numeric columns get 32767, the TextBox
                // default limit, since a byte length says nothing about how many digits fit.
                if ((String)cb.FieldDataType == "int" || (String)cb.FieldDataType == "float" || (String)cb.FieldDataType == "double")
                {
                    cb.MaxLength = 32767;
                }
                else
                {
                    retv = cb.FieldDataType;
                }

            }

            // Date pickers always take the new type and token, whatever setValue says.
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                dp.FieldDataType = str;
                dp.token = setToken(dp.FieldDataType);
            }

            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                if (setValue)
                {
                    lb.FieldDataType = str;
                    lb.token = setToken(lb.FieldDataType);
                    lb.TableName = TableName;
                }
                else
                {
                    retv = lb.FieldDataType;
                }
            }

            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;

                if (setValue)
                {
                    te.FieldDataType = str;
                    te.token = setToken(te.FieldDataType);
                    te.TableName = TableName;
                    te.MaxLength = int.Parse(_maxLength);
                    if ((String)te.FieldDataType == "datetime")
                    {
                        te.MaxLength = 10;
                    }
                }
                if ((String)te.FieldDataType == "int" || (String)te.FieldDataType == "float" || (String)te.FieldDataType == "double")
                {
                    te.MaxLength = 32767;
                }
                else
                {
                    retv = te.FieldDataType;
                }


            }
            return retv;
        }

        /// <summary>
        /// Returns the control's TableName, or "none" when it is null or the object is not a lizard
        /// input control.
        /// </summary>
        internal String getCatalogName(object c)
        {
            String retv = null;
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                retv = chk.TableName;

            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                retv = cb.TableName;
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                retv = dp.TableName;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                retv = lb.TableName;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                retv = te.TableName;
            }
            if (retv == null)
            {
                retv = "none";
            }
            return retv;
        }

        /// <summary>
        /// Column that a control writes. A lookup combo box writes the id column: its type becomes
        /// "int" and the part of LinkFieldIdName after the first '.' is used, so "Customers.CustId"
        /// gives "CustId" and a name without a dot is used whole.
        /// </summary>
        internal Object getColumnName(object c)
        {
            String retv = "";

            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                retv = chk.FieldName;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (cb.IsLookUp)
                {
                    cb.FieldDataType = "int";
                    retv = cb.LinkFieldIdName;
                    retv = retv.Substring(retv.IndexOf(".") + 1);
                }
                else
                {
                    retv = cb.FieldName;
                }
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                retv = dp.FieldName;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                retv = lb.FieldName;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                retv = te.FieldName;
            }
            if (retv == null)
            {
                retv = "";
            }
            
            return retv;
        }
        /// <summary>
        /// Only combo boxes flagged IsLookUp count as lookups; list boxes do not.
        /// </summary>
        internal bool isLookup(object c)
        {
            bool retVal = false;
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;

            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (cb.IsLookUp == true)
                {
                    retVal = true;
                }
            }
            return retVal;
        }
        /// <summary>
        /// The quote token stored on the control by columnDataTypes, or "" for other objects.
        /// </summary>
        internal String getColumnToken(object c)
        {
            String retv = "";
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                retv = chk.token;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                retv = cb.token;
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                retv = dp.token;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                retv = lb.token;
            }

            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                retv = te.token;
            }
            return retv;

        }

        /// <summary>
        /// Returns the quote placed around SQL literals: none for int, float and bit, and a single
        /// quote for every other type name, so 42 stays 42 while Smith becomes 'Smith'.
        /// </summary>
        internal String setToken(object dataType)
        {
            String token = "";
            string var = dataType.ToString();



            switch (var)
            {
                case "int":
                case "float":
                case "bit":
                    token = "";
                    break;
                case "varchar":
                case "nvarchar":
                case "nchar":
                case "text":
                case "datetime":
                    token = "'";
                    break;

                default:
                    token = "'";
                    break;

            }
            return token;
        }

        #endregion
        #region Values for whatever
        /// <summary>
        /// Orders objects case-insensitively in descending order by swapping the arguments before
        /// comparing.
        /// </summary>
        internal class reverseSort : IComparer
        {
            int IComparer.Compare(Object x, Object y)
            {
                return (new CaseInsensitiveComparer()).Compare(y, x);
            }
        }
        /// <summary>
        /// Fills a group's template in place without running it: an insert first asks sqlWorker
        /// whether a matching record exists, and an update fills the UPDATE. The group name must
        /// exist, because the index is used without a check.
        /// </summary>
        public Boolean SetGroupValues(String groupName, bool insert)
        {
            Boolean retVal = true;
            if (gn == null)
            {
                   MessageBox.Show("There are no groups to set values", "Group not defined",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            string str;
            /**********************************************
             * index from control group name...
             * ********************************************/
            int i = GetControlGroupIndexByName(groupName);
            if (insert)
            {
                // Only the title differs: partial-match checks say "possible" match.
                if(gn[i].CheckDuplicatesForLike || gn[i].CheckDuplicatesAnywhere)
                {
                    str ="Found possible matching record...";
                }
                else
                {
                    str = "Found matching record(s)...";
                }
                // Filling replaces GroupSqlInsert with the finished statement, so the template
                // must be rebuilt with buildSqlInsert before it can be filled again.
                if (!sqlWorker.checkDuplicateForInsert(this, groupName))
                {
                    createInsertWithValues(groupName);
                }
                else
                {
                    string m = "A record matching the duplicate record condition has been found.\r\n";
                    m += duplicateRecordMessage;
                    m += "\r\nIf this is unintentional, set group property, AllowDuplicates = true.";
                    MessageBox.Show(m, str, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    retVal = false;
                }
            }
            else
            {
                createUpdateWithValues(groupName);
            }
            return retVal;
        }

        /// <summary>
        /// False for an unknown group as well as for one with no record loaded.
        /// </summary>
        public bool IsRecordLoaded(string groupName)
        {
            int i = GetControlGroupIndexByName(groupName);
            if (i != -1 && gn[i].RecordLoaded)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An unknown group is ignored; the flag decides which buttons SetGroupButtons enables on
        /// Cancel, Save and None.
        /// </summary>
        public void SetRecordLoaded(string groupName, bool loaded)
        {
            int i = GetControlGroupIndexByName(groupName);
            if (i != -1)
            {
                gn[i].RecordLoaded = loaded;
            }
        }

        internal String createUpdateWithValues(String groupName)
        {
            int j = GetControlGroupIndexByName(groupName);
            String str = "";
            String remainder = "";
            String token = "";
            String values = "";
            String columnPart = "";
            int i;
            // An empty template gives back an empty string.
            if (gn[j].GroupSqlUpdate != "")
            {
                str = gn[j].GroupSqlUpdate; 
                i = str.IndexOf("SET") + 3;
                str = str.Substring(i); 
                // Each pass removes one "@name" item from the front of str, so the loop ends when
                // no @ is left.
                while (str.IndexOf("@") >= 0)//while properly formatted group sql
                {
                    i = str.IndexOf("@");
                    columnPart = str.Substring(0, i);
                    str = str.Substring(i);
                    i = str.IndexOf("@") + 1;
                    int x = str.IndexOf(",") - 1;
                    // No comma after the token means this is the last item, so the token runs to
                    // the end of str.
                    if (x <= 0)
                    {
                        x = str.Length - 1;
                    }
                    // Example: str "@txtQty,Note= @txtNote" has its comma at 7, so x is 6 and the
                    // token is "txtQty".
                    token = str.Substring(i, x);
                    if (str.IndexOf(",") > 0)
                    {
                        str = str.Remove(i - 1, str.IndexOf(",") + 1);
                    }
                    else
                    {
                        str = str.Remove(i - 1, str.Length);
                    }
                    // getControlData returns the token itself when no control in the group has
                    // that name.
                    values = getControlData(j, token);
                    values = common.checkSingleQuote(values);
                    remainder = remainder + columnPart + values + ","; //fld1=val1, fld2=val2, fld3=val3
                }
                 // Drops the comma added after the last value.
                 if(remainder.Substring(remainder.Length-1,1) == ",")
                {
                    remainder = remainder.Substring(0,remainder.Length-1);
                }
                str = remainder; 
                // Keeps the "UPDATE table " text in front of SET.
                remainder = gn[j].GroupSqlUpdate.Substring(0, gn[j].GroupSqlUpdate.IndexOf("SET"));
                remainder = remainder + "SET " + str + " WHERE " + gn[j].RecordIdFieldName + " = " + gn[j].GroupRecordId;
                gn[j].GroupSqlUpdate = remainder;
            }
            return remainder;
        }
        internal String createInsertWithValues(String groupName)
        {
            int j = GetControlGroupIndexByName(groupName);
            String str = "";
            String remainder = "";
            String token = "";
            String values = "";
            String constValues = "(";
            int i;
            if (gn[j].GroupSqlInsert == null)
            {
                MessageBox.Show("Could not create Insert Statement ..., Aborting", "Stop", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "Aborted";
            }
            if (gn[j].GroupSqlInsert != "")
            {
                bool _dependant = gn[j].GroupDependant;
                if (_dependant)
                {
                    int _PId = getGroupRecordId(gn[j].DependantGroupName);
                }
                else
                {
                    if (gn[j].ParentRecordId != -1)
                    {
                        int _PId = gn[j].ParentRecordId;
                    }
                }
                // Keeps only the text after "VALUES(" and drops the closing bracket.
                str = gn[j].GroupSqlInsert.Substring(gn[j].GroupSqlInsert.IndexOf("VALUES(") + 7);
                if (str.Substring(str.Length - 1, 1) == ")")
                {
                    str = str.Substring(0, str.Length - 1);
                }
                // The id item is the text before the first comma, for example "#7".
                if (str.Contains("#"))
                {
                    //there is a #number that indicates a parent dependacy id number
                    string nm = str.Substring(0, str.IndexOf(","));
                    // Removing the id leaves ", @txtQty,...", so the leading comma is cut below.
                    str = str.Replace(nm, "");
                    str = str.Trim();
                    if (str.Substring(0, 1) == ",")
                    {
                        str = str.Substring(1);
                    }
                    nm = nm.Replace("#", "");
                    constValues = constValues + nm +", ";

                }
                str = str.Trim();
                while (str.IndexOf("@") >= 0)//while properly formatted group sql
                {
                    i = str.IndexOf("@") + 1;
                    int x = str.IndexOf(",") - 1;
                    if (x <= 0)
                    {
                        x = str.Length - 1;
                    }
                    // Same token extraction as in createUpdateWithValues: x is the token length
                    // when a comma follows.
                    token = str.Substring(i, x);
                    if (str.IndexOf(",") > 0)
                    {
                        str = str.Remove(i - 1, str.IndexOf(",") + 1);
                    }
                    else
                    {
                        str = str.Remove(i - 1, str.Length);
                    }
                    values = getControlData(j, token);
                    values = common.checkSingleQuote(values);
                    constValues = constValues + values + ",";
                }

            }
            // The trailing comma after the last value is replaced by the closing bracket.
            if (constValues.Substring(constValues.Length-1,1) == ",")
            {
                constValues = constValues.Remove(constValues.Length-1); 
                constValues = constValues + ")"; 
            }
            else
            {
                constValues = constValues + constValues.Substring(1, constValues.Length - 1) + ")";
            }
            str = constValues;
            // Keeps "INSERT INTO table (columns)\r\n" and adds the finished value list.
            remainder = gn[j].GroupSqlInsert.Substring(0, gn[j].GroupSqlInsert.IndexOf("VALUES"));
            remainder = remainder + "VALUES" + str;
            gn[j].GroupSqlInsert = remainder;
            return remainder;
        }
        /// <summary>
        /// Returns the SQL literal of the first control in the group bound to the given column, or
        /// "" when none is.
        /// </summary>
        internal String getControlValueByColumnName(int gIndex, String FieldName)
        {
            int block = 0;
            Object c;
            String str = "";

            for (block = 0; block < gn[gIndex].Ctrl.Length; block++)
            {
                c = gn[gIndex].Ctrl[block];

                if ((String)getColumnName(c) == FieldName)
                {
                    str = getControlData(c, gn[gIndex].TableName);
                    break;
                }

            }
            return str;
        }

        /// <summary>
        /// Replaces a control name with that control's SQL literal; when no control has that name,
        /// the name comes back unchanged.
        /// </summary>
        internal String getControlData(int gIndex, String value)
        {
            int block = 0;
           
            for (block = 0; block < gn[gIndex].Ctrl.Length; block++)
            {
                if (value == ctrlName(gn[gIndex].Ctrl[block]))
                {
                    value = getControlData(gn[gIndex].Ctrl[block], gn[gIndex].TableName);
                }
            }
            return value;
        }
        /// <summary>
        /// Turns a control's current state into SQL literal text: 1 or 0 for check boxes, a record
        /// id for lookup combo boxes, a formatted date for date pickers and datetime text boxes,
        /// and quoted text otherwise.
        /// </summary>
        internal String getControlData(object c, string tableName)
        {
            String str = "";

            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                if (chk.Checked == true)
                {
                    str = "1";
                }
                else
                {
                    str = "0";
                }
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                string val = cb.Text;
                // Float values pass through common.fixString before being quoted.
                if ((String)cb.FieldDataType == "float")
                {
                    val = common.fixString(cb.Text);

                }
                if (cb.IsLookUp)
                {
                    // checkExist may first add the typed text to the lookup table, so the selected
                    // record id refers to a row that exists.
                    checkExist(cb);
                    str = cb.SelectedRecordId(cb).ToString();
                }
                else
                {
                    str = cb.token + val + cb.token;
                }
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                str = this.setValueByDataType(c, "datetime");
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                // The list box's SelectedValue must not be null here, as ToString is called on it.
                str = lb.token + lb.SelectedValue.ToString() + lb.token;
            }

            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                // The column type is looked up again through sqlWorker on every call, replacing
                // the type stored earlier by columnDataTypes.
                te.FieldDataType = sqlWorker.getDataType(this.SqlDataSource, te.FieldName, tableName);
                string _val = te.Text;
                if ((String)te.FieldDataType == "float")
                {
                    _val = common.fixString(te.Text);
                }
                if ((String)te.FieldDataType == "datetime")
                {
                    str = this.setValueByDataType(c, "datetime");
                }
                else
                {
                    str = te.token + _val + te.token;
                }
            }

            return str;
        }
        /// <summary>
        /// For a lookup combo box whose text is not an item (exact, case-sensitive match), tells
        /// the user, inserts the text into LinkTable's LinkTableField, reloads the items when the
        /// insert succeeds and selects the new entry. For a combo box that is not a lookup, found
        /// stays false, so the insert also runs; getControlData only calls it for lookups.
        /// </summary>
        private void checkExist(lizardComboBox cb)
        {
            bool found = false;
            string msg = "";
            if (cb.IsLookUp)
            {
                if (cb.Items.Count > 0)
                {
                    for (int i = 0; i < cb.Items.Count; i++)
                    {
                        if (cb.Text == cb.Items[i].ToString())
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            if (!found)
            {
                string key = cb.Text;
                msg = cb.PrettyName + " " + key + " does not exist in the " + cb.LinkTable + " table, this will be added now, ...";
                MessageBox.Show(msg, "Add New Record",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                //Insert this record
                String sql = "INSERT INTO " + cb.LinkTable;
                // The column is written table-qualified, for example "INSERT INTO
                // Colours(Colours.Name) VALUES(...)", and the value is formatted by
                // sqlWorker.getDataValueByType.
                sql = sql + "(" + cb.LinkTable + "." + cb.LinkTableField + ") VALUES(";
                sql = sql + sqlWorker.getDataValueByType(this.sq, cb.LinkTableField, cb.LinkTable, key, true) + ")";
                if (sqlWorker.ExecSql(this, sql))
                {
                    cb.LoadData();
                }
                // FindString picks the first item starting with the text; when nothing matches it
                // returns -1, which clears the selection.
                cb.SelectedIndex = cb.FindString(key);
            }
        }
        /// <summary>
        /// For datetime it returns the formatted date literal; for other known types it returns
        /// only the quote character, as setToken does, and "" for unknown type names.
        /// </summary>
        internal string setValueByDataType(object c, object dataType)
        {
            string str = "";

            switch (dataType.ToString())
            {
                case "int":
                case "float":
                case "bit":
                    str = "";
                    break;
                case "varchar":
                case "nvarchar":
                case "nchar":
                case "text":

                    str = "'";
                    break;
                case "datetime":
                    str = dateToSqlFormat(c);
                    break;

            }
            return str;
        }
        /// <summary>
        /// Writes a date as year/month/day without zero padding inside the control's token, so
        /// month 3 and day 5 give "/3/5". Text in combo and text boxes is parsed with
        /// DateTimeConverter, and text it cannot parse throws.
        /// </summary>
        internal string dateToSqlFormat(Object c)
        {
            string str = "";
            System.DateTime dateTaken;
            System.ComponentModel.DateTimeConverter datetimeconverter = new System.ComponentModel.DateTimeConverter();

            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                dateTaken = (DateTime)datetimeconverter.ConvertFromString(cb.Text);
                str = cb.token + dateTaken.Year.ToString();
                str = str + "/" + dateTaken.Month.ToString();
                str = str + "/" + dateTaken.Day.ToString();
                str = str + cb.token;
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                str = dp.token + dp.Value.Year.ToString();
                str = str + "/" + dp.Value.Month.ToString();
                str = str + "/" + dp.Value.Day.ToString();
                str = str + dp.token;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                dateTaken = (DateTime)datetimeconverter.ConvertFromString(te.Text);
                str = te.token + dateTaken.Year.ToString();
                str = str + "/" + dateTaken.Month.ToString();
                str = str + "/" + dateTaken.Day.ToString();
                str = str + te.token;
            }
            return str;

        }
        #endregion
        #region Performs actions lastly...

        /// <summary>
        /// Loads one record into a group through sqlWorker.getRecord, using the given WHERE
        /// condition without its keyword and the id field name. RecordLoaded is true only after a
        /// successful load.
        /// </summary>
        public bool GetGroupRecord(string groupName, string where, string idFieldName)
        {
            String msg = "";
            Boolean retVal = false;
            /**************************************************
             * Lookup the groupName index
             **************************************************/
            int i = GetControlGroupIndexByName(groupName);
            if (i == -1)
            {
                msg = "Cannot get record for Group ( " + groupName + " ) it does not appear  to exist ...";
                MessageBox.Show(msg, "Unknown Group.", MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return retVal;
            }
            // The id field name is kept for the WHERE clause that createUpdateWithValues adds
            // later.
            gn[i].SqlWhereForGet = " WHERE " + where;
            gn[i].RecordIdFieldName = idFieldName;
            gn[i].RecordLoaded = false;
            if (sqlWorker.getRecord(this, i))
            {
                retVal = true;
                gn[i].RecordLoaded = true;
            }
            // The RecordLoaded button layout is applied whether or not the load succeeded.
            SetGroupButtons(groupName, global.btnAction.RecordLoaded); 
            return retVal; 
        }
        /// <summary>
        /// Rebuilds and fills the group's INSERT, asks the user to confirm when a duplicate is
        /// found, then runs it. It returns false on "Aborted", when the user says No, or when the
        /// statement fails.
        /// </summary>
        public bool InsertGroupRecord(string groupName)
        {
            bool retVal = false;
            bool proceed = true;
            // The template is rebuilt first because filling overwrites it; the group name must
            // exist, since the index is not checked.
            buildSqlInsert(GetControlGroupIndexByName(groupName));
            string str = createInsertWithValues(groupName);
            if (str == "Aborted")
            {
                return false;
            }
            if (sqlWorker.checkDuplicateForInsert(this, groupName))
            {
                String _msg = global.lastError;
                _msg += "\r\nDo you want continue with this record, Y / N ";
                if (MessageBox.Show(_msg, "Notice", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    proceed = false;
                }
            }
            if (proceed)
            {
                // On failure global.lastError is expected to hold the database message shown to
                // the user.
                if (!sqlWorker.execute(this, str))
                {
                    string _msg = "Insert Record failed\r\n" + global.lastError;
                    MessageBox.Show(_msg, "Sql Error",
                                      MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    retVal = false;
                }
                else
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        
       
        /// <summary>
        /// Rebuilds and fills the UPDATE and runs it; the WHERE uses RecordIdFieldName and
        /// GroupRecordId, so a record must be loaded or those values set first.
        /// </summary>
        public bool UpdateGroupRecord(string groupName)
        {
            int i = GetControlGroupIndexByName(groupName);
            buildSqlUpdate(i);
            return sqlWorker.execute(this, createUpdateWithValues(groupName));
        }
        /// <summary>
        /// Returns the DependantGroupName of the named group, or "" when there is no such group.
        /// </summary>
        internal String groupParent(String groupName)
        {
            string _childGroup = "";

            for (int i = 0; i < gn.Length; i++)
            {
                if (gn[i].ControlGroup == groupName)
                {
                    _childGroup = gn[i].DependantGroupName;
                }
            }
            return _childGroup;
        }
        /// <summary>
        /// One entry per group built by InsertForDependancies: the group's name, its parent group's
        /// name, its child group's name if any, and the position of the chain group being followed
        /// when the entry was made.
        /// </summary>
        internal struct dependants
        {
            internal int groupIndex;
            internal String GroupName;
            internal String parentGroup;
            internal String childGroupName;
            internal bool hasDependant;

        };
        /// <summary>
        /// Inserts a chain of parent and child groups in one batch. It fills every group's INSERT,
        /// stops at the first duplicate, adds the parent's new identity to each child's INSERT and
        /// runs all statements together. The templates are rebuilt afterwards because filling
        /// overwrote them.
        /// </summary>
        public bool InsertForDependancies(string parentGroupName)
        { 
            bool retv = true;
            bool proceed=true;
            int[] ls = new int[0];
            dependants[] groupDependants = new dependants[0];
            String[] sqlValues = new string[0];
            compositeSql = "";
            Array.Resize(ref ls, ls.Length + 1);
            string _childGroup = null;
            Array.Resize(ref groupDependants, 0);
            // The loop walks all groups in gn order, not only the chain.
            for (int i = 0; i < gn.Length; i++)
            {
                Array.Resize(ref groupDependants, groupDependants.Length + 1);
                groupDependants[groupDependants.Length - 1].parentGroup = null;
                groupDependants[groupDependants.Length - 1].groupIndex = GetControlGroupIndexByName(parentGroupName);
                groupDependants[groupDependants.Length - 1].GroupName = gn[i].ControlGroup;
                groupDependants[groupDependants.Length - 1].parentGroup = gn[i].DependantGroupName; //name of parent group for joins
                _childGroup = gn[i].DependantChildGroup;
                if(_childGroup == "" || _childGroup == "(none)" || _childGroup == null)
                {
                     groupDependants[groupDependants.Length - 1].hasDependant = false;
                     
                }
                else
                {
                    groupDependants[groupDependants.Length - 1].childGroupName = _childGroup;
                    groupDependants[groupDependants.Length - 1].hasDependant = true;
                    // Moving to the child name lets later entries record the chain's next group.
                    parentGroupName = _childGroup;
                    
                }
            }
            if (sqlValues.Length > 0)
            {
                Array.Resize(ref sqlValues, 0);
            }
            Array.Resize(ref sqlValues, groupDependants.Length);
            //Build the actual Insert Sql
            for (int i = 0; i < groupDependants.Length; i++)
            {
                // Groups are filled only when the chain group recorded for them exists in gn.
                if (groupDependants[i].groupIndex != -1)
                {
                    buildSqlInsert(i);
                    sqlValues[i] = createInsertWithValues(gn[i].ControlGroup);
                }
            }
            //check for duplicates
            for (int i = 0; i < groupDependants.Length; i++)
            {
                // retv holds the result of the latest check, and a duplicate ends the loop.
                retv = !sqlWorker.checkDuplicateForInsert(this, groupDependants[i].GroupName);
                if (!retv)
                {
                    MessageBox.Show(duplicateRecordMessage, "Composite SQL Insert",
                              MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    proceed = false;
                    break;
                }
            }
            if (retv)
            {
                string s = "";
                string sv;
                int _indx = -1;
                //it's all good 
                for (int i = 0; i < groupDependants.Length; i++)
                {
                    // The first group is treated as the root; every later group that names a
                    // parent gets a link column.
                    if (i != 0 && groupDependants[i].parentGroup != null)
                    {
                        _indx = GetControlGroupIndexByName(groupDependants[i].parentGroup); //parent Group name, name get index
                        s = gn[i].GroupDependsOnWhat;
                        // GroupDependsOnWhat must contain '='; the text before it is used as the
                        // child's link column, for example "CustId=..." gives "CustId".
                        s = s.Substring(0, s.IndexOf("="));
                        sv = sqlValues[i]; //current 'i' sql value
                        // The link column goes right after the first '(', which is the start of
                        // the column list.
                        sv = sv.Insert(sv.IndexOf("(") + 1, s + ", ");
                        _indx = GetControlGroupIndexByName(groupDependants[i].parentGroup); //parent Group name, name get index
                        
                        if (_indx != -1)
                        {
                            string parentTable = gn[_indx].TableName;
                            // IDENT_CURRENT gives the last identity value made for the parent
                            // table, so the parent's INSERT must come earlier in gn than the
                            // child's for the child to pick up the new parent id.
                            sv = sv.Insert(sv.IndexOf("VALUES(") + 7, "IDENT_CURRENT('" + parentTable + "'),");
                            sqlValues[i] = sv;
                        }
                        else
                        {
                            // An unknown parent group stops the insert; templates are rebuilt
                            // first so partly filled statements do not remain.
                            for (int j = 0; j < groupDependants.Length; j++)
                            {
                                buildSqlInsert(j);
                            }
                            return false;
                        }

                    }
                }
                if (sqlValues.Length > 0)
                {
                    for (int i = 0; i < sqlValues.Length; i++)
                    {
                        compositeSql = compositeSql + sqlValues[i] + "\r\n"; 
                    }
                    // All statements go to the server in one ExecSql call, and its result is
                    // returned.
                    proceed = sqlWorker.ExecSql(this, compositeSql);
                    //reset the composite string
                    for (int i = 0; i < groupDependants.Length; i++)
                    {
                        buildSqlInsert(i);
                    }
                }
            }
                return proceed;
        }
        #endregion
        #endregion
        #region EditMode
        /// <summary>
        /// Copies the group's stored _action onto its text and combo boxes; an unknown group name
        /// changes nothing.
        /// </summary>
        internal void EditMode(global.btnAction mode, string groupName)
        {

            int i = GetControlGroupIndexByName(groupName);
            if (i == -1)  // -> groupname not specified
            {
                return; // controls will not change state, but group button will
            }
            for (int k = 0; k < gn[i].Ctrl.Length; k++)
            {

                if (ctrlGroupName(gn[i].Ctrl[k]) == groupName)
                {
                    
                        setCtrlAction(gn[i].Ctrl[k], gn[i]._action, groupName);
                    
                }
            }
        }

        /// <summary>
        /// Only combo boxes and text boxes carry an _action.
        /// </summary>
        internal void setCtrlAction(object c,global.btnAction mode, string groupName)
        {
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                cb._action = mode;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                te._action = mode;

            }
        }
        #endregion
        #region Groups Buttons
        /// <summary>
        /// Enables or disables the group's lizardButtons on ThisParent for an action. Edit and New
        /// disable New, Edit and Delete; RecordLoaded enables Cancel, Edit, Delete and New; Cancel,
        /// Save and None depend on whether a record is loaded. The group name must exist and
        /// ThisParent must be set.
        /// </summary>
        public void SetGroupButtons(String groupName, global.btnAction what)
        {
            int j = -1;
            /*****************************************************************
             * so, do not want the user to hit cancel for a new action
             * either Save or Cancel only for New actions
             * **************************************************************/
            int i = GetControlGroupIndexByName(groupName);
            lizardButton b = null;
            // The outer loop only finds a button of the group; each inner loop then sets every
            // button of the group, so the same pass repeats once per matching button with the same
            // result.
            for (j = 0; j < ThisParent.Controls.Count; j++)
            {
                if (ThisParent.Controls[j] is lizardButton)
                {
                    b = (lizardButton)ThisParent.Controls[j];
                    if (b.ControlGroup == groupName)
                    {
                        switch (what)
                        {
                            case global.btnAction.Edit:
                            case global.btnAction.New:
                                for (int h = 0; h < ThisParent.Controls.Count; h++)
                                {
                                    if (ThisParent.Controls[h] is lizardButton)
                                    {
                                        b = (lizardButton)ThisParent.Controls[h];
                                        if (b.ControlGroup == groupName)
                                        {
                                            if (b.Action == lizardButton.bnAction.New || b.Action == lizardButton.bnAction.Edit || b.Action == lizardButton.bnAction.Delete)
                                            {
                                                b.Enabled = false;
                                            }
                                            else
                                            {
                                                b.Enabled = true;
                                            }
                                        }
                                    }
                                }
                                break;
                            case global.btnAction.Cancel:
                                for (int h = 0; h < ThisParent.Controls.Count; h++)
                                {
                                    if (ThisParent.Controls[h] is lizardButton)
                                    {
                                        b = (lizardButton)ThisParent.Controls[h];
                                        if (b.ControlGroup == groupName)
                                        {
                                            // With nothing loaded after Cancel, only New and
                                            // actions not listed stay enabled.
                                            if (!gn[i].RecordLoaded)
                                            {
                                                if (b.Action == lizardButton.bnAction.Cancel || b.Action == lizardButton.bnAction.Edit || b.Action == lizardButton.bnAction.Delete || b.Action == lizardButton.bnAction.Save)
                                                {
                                                    b.Enabled = false;
                                                }
                                                else
                                                {
                                                    b.Enabled = true;
                                                }
                                            }
                                            else
                                            {
                                                if (b.Action == lizardButton.bnAction.New || b.Action == lizardButton.bnAction.Cancel || b.Action == lizardButton.bnAction.Edit || b.Action == lizardButton.bnAction.Delete)
                                                {
                                                    b.Enabled = true;
                                                }
                                                else
                                                {
                                                    b.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case global.btnAction.RecordLoaded:
                                for (int h = 0; h < ThisParent.Controls.Count; h++)
                                {
                                    if (ThisParent.Controls[h] is lizardButton)
                                    {
                                        b = (lizardButton)ThisParent.Controls[h];
                                        if (b.ControlGroup == groupName)
                                        {
                                            if (b.Action == lizardButton.bnAction.Cancel || b.Action == lizardButton.bnAction.Edit || b.Action == lizardButton.bnAction.Delete || b.Action == lizardButton.bnAction.New)
                                            {
                                                b.Enabled = true;
                                            }
                                            else
                                            {
                                                b.Enabled = false;
                                            }
                                        }
                                    }
                                }
                                break;
                            case global.btnAction.None:
                            case global.btnAction.Save:
                                for (int h = 0; h < ThisParent.Controls.Count; h++)
                                {
                                    if (ThisParent.Controls[h] is lizardButton)
                                    {
                                        b = (lizardButton)ThisParent.Controls[h];
                                        if (b.ControlGroup == groupName)
                                        {
                                            // With no record loaded, New, Cancel, Edit, Delete and
                                            // Save are enabled; with a record loaded, Cancel,
                                            // Edit, Delete and Save are disabled.
                                            if (!gn[i].RecordLoaded)
                                            {
                                                if (b.Action == lizardButton.bnAction.New || b.Action == lizardButton.bnAction.Cancel || b.Action == lizardButton.bnAction.Edit || b.Action == lizardButton.bnAction.Delete || b.Action == lizardButton.bnAction.Save)
                                                {
                                                    b.Enabled = true;
                                                }
                                                else
                                                {
                                                    b.Enabled = false;
                                                }
                                            }
                                            else
                                            {
                                                if (b.Action == lizardButton.bnAction.Cancel || b.Action == lizardButton.bnAction.Edit || b.Action == lizardButton.bnAction.Delete || b.Action == lizardButton.bnAction.Save)
                                                {
                                                    b.Enabled = false;
                                                }
                                                else
                                                {
                                                    b.Enabled = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                           
                        }
                    }
                }
            }
        }
        
        #endregion
        #region Control functions
        
        /// <summary>
        /// Empties every control of a group and stops its label flashing; an unknown group name is
        /// ignored without a message.
        /// </summary>
        public void ClearControls(string groupName)
        {
            int _indx = GetControlGroupIndexByName(groupName);
            if (_indx == -1)  // -> groupname not specified
            {
                return; // controls will not change state, but group button will
            }

            for (int i = 0; i < gn[_indx].Ctrl.Length; i++)
            {
                if (ctrlGroupName(gn[_indx].Ctrl[i]) == groupName)
                {
                    clearControls(gn[_indx].Ctrl[i]);
                    ctrlLabelFlash((Control)gn[_indx].Ctrl[i], false);
                }
            }
        }

        /// <summary>
        /// Check boxes are unchecked, combo and text boxes emptied, date pickers set to
        /// DateTime.Today (today at midnight), list boxes deselected and grids cleared of rows.
        /// </summary>
        private void clearControls(object c)
        {
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                chk.Checked = false;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                cb.Text = "";
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                dp.Value = DateTime.Today;
            }
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                lb.SelectedIndex = -1;
            }

            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                te.Text = "";

            }

            if (c is lizardDataGridView)
            {
                g = (lizardDataGridView)c;
                g.RowCount = 1;
                g.Rows.Clear();
            }

        }

        /// <summary>
        /// Making a field required also sets its NullMessage from PrettyName, for example "Quantity
        /// cannot be empty, ..."; MoveNextAllowed shows this message when the field is left empty.
        /// </summary>
        internal void setNullable(object c, bool allowNull)
        {
           
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                cb.AllowNull = allowNull;
                if (!allowNull)
                {
                    cb.NullMessage = cb.PrettyName + " cannot be empty, please enter a value or Cancel operation";
                }
            }

                        
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                te.AllowNull = allowNull;
                if (!allowNull)
                {
                    te.NullMessage = te.PrettyName + " cannot be empty, please enter a value or Cancel operation";
                }
            }
        }

        /// <summary>
        /// Turns label flashing on or off for controls that have a label; list boxes are not
        /// included.
        /// </summary>
        internal void ctrlLabelFlash(Control c, bool state)
        {
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                if (chk.ControlLabel != null)
                {
                    chk.ControlLabel.Flash = state;
                    
                }
            }

            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                if (cb.ControlLabel != null)
                {
                    cb.ControlLabel.Flash = state;
                }
            }
            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                if (dp.ControlLabel != null)
                {
                    dp.ControlLabel.Flash = state;
                }
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                if (te.ControlLabel != null)
                {
                    te.ControlLabel.Flash = state;
                }
            }
        }
        #endregion
        #region Helper Functions

        /// <summary>
        /// Asks sqlWorker for the last identity value of the group's table; an unknown group gives
        /// -1.
        /// </summary>
        internal int lastRecordAdded(string groupName)
        {
            int retv = -1;
            int i = -1;
            i = GetControlGroupIndexByName(groupName);
            if (i != -1)
            {
                retv = sqlWorker.returnLastIdent(this, gn[i].TableName);
            }
            return retv;
        }

        /// <summary>
        /// GroupRecordId of the named group, or -1 when the group is unknown or has no record id.
        /// </summary>
        internal int getGroupRecordId(string groupName)
        {
            int i = GetControlGroupIndexByName(groupName);
            int id = -1;

            if (i != -1 && gn[i].GroupRecordId != -1)
            {
                id = gn[i].GroupRecordId;
            }
            return id;
        }

        /// <summary>
        /// Deletes the group's loaded record and, when deleteDependants lists "table.field" entries
        /// split by ';', the child rows whose field equals the id. Example:
        /// "orders.CustId;notes.CustId" with id 12 puts "DELETE FROM orders WHERE CustId=12" and
        /// the notes delete before the parent delete, all in one batch.
        /// </summary>
        internal bool deleteGroupRecord(string groupName, string deleteDependants)
        {
            bool retVal = true;
            bool cancel = false;
            bool dependent = false;
            string resultString = "";
            string deletesql = "";
            int i = GetControlGroupIndexByName(groupName);
            int id = -1;
            // Without a loaded record id nothing is deleted and true is returned.
            if (i != -1 && gn[i].GroupRecordId != -1)
            {
                id = gn[i].GroupRecordId;
                if (!string.IsNullOrEmpty(deleteDependants))
                {
                    deletesql = makeDeleteStatements(deleteDependants, id) + "\r\n";
                    dependent = true;
                }

                resultString = "DELETE FROM " + gn[i].TableName + " WHERE " + gn[i].RecordIdFieldName + " = " + id.ToString();
                if (deletesql != "")
                {
                    // the dependant rows go first, so their foreign keys never point at a deleted row
                    resultString = deletesql + resultString;
                }
                if (dependent)
                {
                    recordsToDelete = 0;
                    // buildMessage counts the child rows and adds them to recordsToDelete while it
                    // builds the warning.
                    string mes = buildMessage(deleteDependants, id);
                    mes = mes + "Do you want to continue, Y/N?";
                    if (recordsToDelete != 0) //overrides the if's entry and cancel always when count equals zero
                    {
                        DialogResult dr = MessageBox.Show(mes, "DELETE Multiple Records!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                        if (dr == DialogResult.No) //spot for user cancel
                        {
                            cancel = true;
                            retVal = false;
                        }
                    }
                }
                if (!cancel)
                {
                    // Runs the whole batch in one ExecSql call, and its result is what the method
                    // returns.
                    retVal = sqlWorker.ExecSql(this, resultString);
                }
            }
            return retVal;

        }
        /// <summary>
        /// Counts the child rows for each "table.field" entry through sqlWorker.GetRecordCount and
        /// writes one warning line per table. recordsToDelete is a running total, so each line
        /// shows the count so far.
        /// </summary>
        private string buildMessage(String s, int id)
        {
            string msg = "";
            string ds = "";
            string semiSplit = ";";
            string sql = "";
            string tableName = "";

            // IndexOf must be above 0, so a list starting with ';' skips the loop.
            while (s.IndexOf(semiSplit) > 0)
            {
                ds = s.Substring(0, s.IndexOf(semiSplit));
                // The table name is the text before the '.', shown with its first letter
                // capitalised, so "orders" is shown as "Orders".
                tableName = ds.Substring(0, ds.IndexOf("."));
                char st = tableName[0];
                string stc = st.ToString();
                stc = stc.ToUpper();
                tableName = stc + tableName.Substring(1);
                string fieldName = ds.Substring(ds.IndexOf(".")+1);
                sql = sql + "SELECT COUNT(" + fieldName + ") AS total FROM  " + tableName ;
                sql = sql + " WHERE " + fieldName + "=" + id.ToString() + "\r\n";
                recordsToDelete = recordsToDelete + sqlWorker.GetRecordCount(this, sql);
                msg = msg + "There are " + recordsToDelete.ToString();
                msg = msg + " records in the " + tableName + " table, these will also be deleted.\r\n";
                // The handled entry is removed from s; a leading ';' left behind is cut next.
                s = s.Replace(ds, "");
                if (s.Substring(0, 1) == semiSplit)
                {
                    s = s.Substring(1);
                }
            }
            // The last entry has no ';' after it, so it is handled once more outside the loop.
            if (s.Length > 0)
            {
                ds = s;
                tableName = ds.Substring(0, ds.IndexOf("."));
                char st = tableName[0];
                string stc = st.ToString();
                stc = stc.ToUpper();
                tableName = stc + tableName.Substring(1);
                string fieldName = ds.Substring(ds.IndexOf(".") + 1);
                sql = sql + "SELECT COUNT(" + fieldName + ") AS total FROM  " + tableName;
                sql = sql + " WHERE " + fieldName + "=" + id.ToString() + "\r\n";
                recordsToDelete = recordsToDelete + sqlWorker.GetRecordCount(this, sql);
                msg = msg + "There are " + recordsToDelete.ToString();
                msg = msg + " records in the " + tableName + " table, these will also be deleted.\r\n";
            }

            return msg;


        }
        /// <summary>
        /// Splits "table.field;table.field" and writes one DELETE per entry, each matching the
        /// field against id; every statement but the last ends with a line break.
        /// </summary>
        internal string makeDeleteStatements(String s, int id)
        {
            string resultString = "";
            string ds = "";
            string dsv = "";
            string tableName = "";
            string fieldName = "";
            string semiSplit = ";";

            while (s.IndexOf(semiSplit) > 0)
            {
                ds = s.Substring(0, s.IndexOf(semiSplit));
                tableName = ds.Substring(0, ds.IndexOf("."));
                fieldName = ds.Substring(ds.IndexOf(".") + 1);
                dsv = resultString + "DELETE FROM " + tableName + " WHERE " + fieldName + "=" + id.ToString() + "\r\n";
                resultString = dsv;
                s = s.Replace(ds, "");
                if (s.Substring(0, 1) == semiSplit)
                {
                    s = s.Substring(1);
                }
            }

            // Handles the final entry, which has no ';' after it.
            if (s.Length > 0)
            {
                ds = s;
                tableName = ds.Substring(0, ds.IndexOf("."));
                fieldName = ds.Substring(ds.IndexOf(".") + 1);
                dsv = resultString + "DELETE FROM " + tableName + " WHERE " + fieldName + "=" + id.ToString();
                resultString = dsv;
            }
            return resultString;

        }

        /// <summary>
        /// Turns field assist on or off for every control in a group; an unknown name only shows a
        /// notice.
        /// </summary>
        public void ShowFieldAssist(String groupName, bool enabled)
        { 
            int j = -1;
            int i = GetControlGroupIndexByName(groupName);
            if (i == -1)  // -> groupname not specified
            {
                MessageBox.Show("No such group exists, ...", "Notice", 
                                   MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;  
            }
            for (j = 0; j < gn[i].Ctrl.Length; j++)
            {
                setMessageAssist(gn[i].Ctrl[j], enabled);
            }
            
        }

        /// <summary>
        /// Only combo boxes, date pickers and text boxes have ShowFieldAssist; the object is
        /// returned unchanged.
        /// </summary>
        internal object setMessageAssist(object c, bool enabled)
        {
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                cb.ShowFieldAssist = enabled;
            }

            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                dp.ShowFieldAssist = enabled;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                te.ShowFieldAssist = enabled;
            }

            return c;
        }
        /// <summary>
        /// Enables or disables every control in a group; an unknown name only shows a notice.
        /// </summary>
        public void EnableGroup(string groupName, bool enabled)
        {
            int j = -1;
            int i = GetControlGroupIndexByName(groupName);
            if (i == -1)  // -> groupname not specified
            {
                MessageBox.Show("No such group exists, ...", "Notice", 
                                   MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            for (j = 0; j < gn[i].Ctrl.Length; j++)
            {
                setEnableGroup(gn[i].Ctrl[j], enabled);
            }

        }


        /// <summary>
        /// Sets Enabled on the five lizard input types and returns the same object.
        /// </summary>
        internal object setEnableGroup(object c, bool enabled)
        {
            if (c is lizardListBox)
            {
                lb = (lizardListBox)c;
                lb.Enabled = enabled;
            }
            if (c is lizardComboBox)
            {
                cb = (lizardComboBox)c;
                cb.Enabled = enabled;
            }
            if (c is lizardCheckBox)
            {
                chk = (lizardCheckBox)c;
                chk.Enabled = enabled;
            }

            if (c is lizardDatePicker)
            {
                dp = (lizardDatePicker)c;
                dp.Enabled = enabled;
            }
            if (c is lizardTextBox)
            {
                te = (lizardTextBox)c;
                te.Enabled = enabled;
            }

            return c;
        }

        /// <summary>
        /// Applies the None button layout to every group that has a DefaultEditButon; with no
        /// record loaded, that enables New, Cancel, Edit, Delete and Save.
        /// </summary>
        internal void InitGroupButtons()
        { 
            if(gn.Length > 0)
            {
                for (int i = 0; i < gn.Length; i++)
                {
                    if (gn[i].DefaultEditButon != null)
                    { 
                        SetGroupButtons(gn[i].ControlGroup, global.btnAction.None); 
                    }
                }
            }
        }

        #endregion




        #endregion
    }
}
