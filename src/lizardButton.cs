#define LICENSE

using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Design;

namespace LizardControls
{
 [ToolboxBitmap(@"C:\Dev\myControls\Resources\button1.png")]
#if LICENSE    
    [LicenseProvider(typeof(lizardLicenceProvider))]
#endif
 public class lizardButton : Button
    {

        public delegate void ButtonClickedHandler(object sender, lizardButtonArgs e);

        [Category("Lizards"),
        Description("The lizardButton Click event with additional EventArgs, ...")]
        public event ButtonClickedHandler ButtonClick
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { d += value; }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { d -= value; }
        }

        public enum bnAction:int
        {
            Abort=0,
            Cancel = 1,
            Close = 2,
            Connect = 3,
            Delete = 4,
            Edit = 5,
            LogonCancel = 6,
            New = 7,
            None = 8,
            RecordLoaded = 9,
            Refresh = 10,
            Save = 11,
            SaveDependancies = 12
        }

        public enum buttonModes : int
        {
            IsEditing=0,
            Insert=1,
            InsertForDependants=2,
            RecordLoaded=3,
            Update=4
        }

   
        private System.ComponentModel.IContainer components = null;
        private System.ComponentModel.License license = null;
        lizardButtonArgs bArgs = new lizardButtonArgs(null, -1);
        internal bool canDesign;
        private lizardControlAgent _agent;
        private object _parent;
        private ButtonClickedHandler d = null;
        internal Label l = new Label();
        private string _fieldAssist;
        private bool _showFieldAssist;
        private int _action;
        private int _buttonMode;
        private string _controlGroup;
        private lizardButton _saveButton;
        internal string _deleteDependants;

        public lizardButton()
        {
            InitializeComponent();

            license = LicenseManager.Validate(typeof(lizardButton), this);

            if (license.GetType().Name == "RunTimeLicence")
            {
                canDesign = false;
            }
            if (license.GetType().Name == "DesignTimeLicence")
            {
                canDesign = true;
            }
            d += new ButtonClickedHandler(lizardButton_ButtonClick);
            this.KeyDown += new KeyEventHandler(lizardButton_KeyDown);

            this.MouseHover += new EventHandler(lizardButton_MouseHover);
            this.MouseLeave+=new EventHandler(lizardButton_MouseLeave);
        }

        ~lizardButton()
        {
            Dispose(false);
        }


        protected override void OnClick(EventArgs e)
        {
            if (Action != bnAction.Abort)
            {
                base.OnClick(e);
                this.OnButtonClick(this, bArgs);
            }
        }

        private void OnButtonClick(object sender, lizardButtonArgs e)
        {
            d(sender, e);
        }


        [Category("Lizards"),
        Description("The lizardButton Click event with additional EventArgs, ...")]
        private void lizardButton_ButtonClick(object sender, lizardButtonArgs e)
        {
            e.Action = (int)this.Action;
            e.Parent = this.Parent;
            this.doAction(e);
        }

        private void lizardButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
                return;
            lizardButtonArgs bArgs = new lizardButtonArgs(this.Parent, _action);
            bArgs.Parent = this;
            bArgs.Action= _action;
            this.lizardButton_ButtonClick(sender,  bArgs);
        }

        private void lizardButton_MouseLeave(object sender, EventArgs e)
        {
            if (l.Visible)
            {
                l.Hide();
            }
        }

        private void lizardButton_MouseHover(object sender, EventArgs e)
        {
          if(!ShowFieldAssist)
          {
            return;
          }

          
          if (this.Parent is Form)
          {
              l.Parent = this.Parent;
          }
          else
          {
              l.Parent = this.Parent.Parent;
          }
          l.BringToFront();
          l.AutoSize = true;
          l.BorderStyle = BorderStyle.FixedSingle;
          l.BackColor = Color.LightYellow;
          l.Text = FieldAssistMessage;
          l.Top = this.Bottom;
          l.Left = this.Left / 4;
          l.Show();
        }

        #region Button Properties

        [Category("Lizards"),
         Description("The tables in a one to many relationship which depends on the records from one table exists in another table, prototype < linkTableName.link_ID_Field;linkTableName.link_ID_Field >, ...")]
           [Editor(typeof(lizardEditor), typeof(UITypeEditor))]
        public string DeleteActionDependants
        {
            get { return this._deleteDependants; }
            set { this._deleteDependants = value; }
        }

        [Category("Lizards"),
        Description("The Save Button to associated with a (New) or (Edit) button action, ...")]
        public lizardButton SaveButton
        {
            get { return this._saveButton; }
            set { this._saveButton = value; }
        }

        [Category("Lizards"),
        Description(", ...")]
        public int ButtonMode
        {
            get { return this._buttonMode; }
            set { this._buttonMode = value; }
        }

        [Category("Lizards"),
        Description("The message to show users what the Button does, ...")]
        public string FieldAssistMessage
        {
            get { return this._fieldAssist; }
            set { this._fieldAssist = value; }
        }

        [Category("Lizards"),
         Description("true, Show the FieldAssistMessage, ...")]
        public bool ShowFieldAssist
        {
            get { return this._showFieldAssist; }
            set { this._showFieldAssist = value; }
        }

        [Category("Lizards"),
         Description("The lizardControl agent associated with this control, ...")]
        public lizardControlAgent Agent
        {
            get { return this._agent; }
            set { this._agent = value; }
        }


        [Category("Lizards"),
        Description("The name of a group associated with this button, ...")]
        public string ControlGroup
        {
            get { return this._controlGroup; }
            set
            {
                this._controlGroup = value;
                validateGroup();
            }
        }

        [Category("Lizards"),
         Description("enum, The button Action to perform, ...")]
        public bnAction Action
        {
            get { return (lizardButton.bnAction)this._action; }

            set 
            {
                this._action = (int)value;
                this.setButtonText();

                if (this._action == (int)lizardButton.bnAction.Save)
                {
                    this.Enabled = false;
                }
            }
        }
        #endregion

        #region Button Functions
       
        private void doAction(lizardButtonArgs e)
        {
            if (Agent == null || string.IsNullOrEmpty(ControlGroup))
            {
                return;
            }

            switch ((lizardButton.bnAction)this._action)
            {
                case lizardButton.bnAction.New:

                    global.processKey = false;
                    if (this.SaveButton != null)
                    {
                        this.SaveButton.ButtonMode = (int)lizardButton.buttonModes.Insert;
                        this.SaveButton.Enabled = true;
                    }
                    e.Action= (int)lizardButton.bnAction.New;
                    Agent.LastAction = lizardButton.bnAction.New;
                    Agent.gn[Agent.GetControlGroupIndexByName(ControlGroup)].RecordLoaded = false;
                    Agent.EditMode(global.btnAction.New, ControlGroup);

                    Agent.ClearControls(ControlGroup);
                    Agent.SetGroupButtons(this.ControlGroup, global.btnAction.New);
                    Agent.SetNextFocusGroup(ControlGroup);
                    break;

                case lizardButton.bnAction.Edit:

                    global.processKey = false;
                    if (this.SaveButton != null)
                    {
                        this.SaveButton.ButtonMode = (int)lizardButton.buttonModes.Update;
                        this.SaveButton.Enabled = true;
                    }
                    e.Action = (int)lizardButton.bnAction.Edit;
                    Agent.LastAction = lizardButton.bnAction.Edit;
                    e.RecordId = Agent.getGroupRecordId(ControlGroup);

                    Agent.EditMode(global.btnAction.Edit, ControlGroup);
                    Agent.SetGroupButtons(this.ControlGroup, global.btnAction.Edit);
                    Agent.SetNextFocusGroup(ControlGroup);
                    break;

                case lizardButton.bnAction.Delete:

                    global.processKey = true;
                    const string message = "Are you sure you want to delete the selected record Y/N?";
                    const string title = "Delete Record";
                    var result = MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        e.Action = (int)lizardButton.bnAction.Delete;
                        Agent.LastAction = lizardButton.bnAction.Delete;

                        Agent.EditMode(global.btnAction.Delete, ControlGroup);

                        if (!(Agent.deleteGroupRecord(ControlGroup, DeleteActionDependants)))
                        {
                            e.Action = (int)lizardButton.bnAction.Abort;
                        }
                        Agent.SetGroupButtons(this.ControlGroup, global.btnAction.None);

                    }
                    else
                    {
                        e.Action = (int)lizardButton.bnAction.Abort;
                        Agent.LastAction = (lizardButton.bnAction)(-1);
                    }
                    break;

                case lizardButton.bnAction.Save:

                    global.processKey = true;

                    if ((lizardButton.buttonModes)ButtonMode == lizardButton.buttonModes.Insert)
                    {
                        if (!Agent.InsertGroupRecord(ControlGroup))
                        {
                            e.Action = (int)lizardButton.bnAction.Abort;
                            break;
                        }
                        Agent.SetGroupButtons(this.ControlGroup, global.btnAction.None);
                        e.Action = (int)lizardButton.bnAction.Save;
                        e.RecordId = Agent.lastRecordAdded(ControlGroup);
                    }
                    else if ((lizardButton.buttonModes)ButtonMode == lizardButton.buttonModes.Update)
                    {

                        if(!Agent.UpdateGroupRecord(ControlGroup))
                        {
                            string updateErrorMessage = "Update Failed ...\r\n\r\n" +
                                                               @global.lastError;                            
                            MessageBox.Show(updateErrorMessage, "Update Failure",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.Action = (int)lizardButton.bnAction.Abort;
                            break;
                        }

                        Agent.SetGroupButtons(this.ControlGroup, global.btnAction.Save);
                        e.RecordId = Agent.getGroupRecordId(ControlGroup);
                        e.Action = (int)lizardButton.bnAction.Save;
                    }

                    ButtonMode = -1;
                    this.Enabled = false;
                    break;

                case lizardButton.bnAction.Cancel:

                    global.processKey = true;

                    Agent.LastAction = lizardButton.bnAction.Cancel;

		           if (!(Agent.gn[Agent.GetControlGroupIndexByName(ControlGroup)].RecordLoaded))
                    {
                        Agent.ClearControls(ControlGroup);
                    }

                    Agent.SetGroupButtons(this.ControlGroup, global.btnAction.Cancel);
                    Agent.EditMode(global.btnAction.None, ControlGroup);
                    break;

                case lizardButton.bnAction.None:

                    global.processKey = true;

                    Agent.EditMode(global.btnAction.None, ControlGroup);
                    Agent.LastAction = lizardButton.bnAction.None;
                    break;

                case lizardButton.bnAction.SaveDependancies:

                    global.processKey = true;

                    Agent.EditMode(global.btnAction.None, ControlGroup);
                    Agent.InsertForDependancies(Agent.groupParent(ControlGroup));
                    Agent.LastAction = lizardButton.bnAction.None;
                    break;

                case lizardButton.bnAction.Connect:
                    
                    global.processKey = true;
                    
                    e.Action = (int)lizardButton.bnAction.Connect;
                    break;
                case lizardButton.bnAction.LogonCancel:
                    
                    global.processKey = true;
                    
                    e.Action = (int)lizardButton.bnAction.LogonCancel;
                    break;

                case lizardButton.bnAction.Refresh:
                
                    global.processKey = true;
                    
                    e.Action = (int)lizardButton.bnAction.Refresh;
                    break;
            }
        }

        private void setButtonText()
        {
            switch ((bnAction)this._action)
            {
                case bnAction.Cancel:
                    this.Text = "&Cancel";
                    break;
                case bnAction.Delete:
                    this.Text = "&Delete";
                    break;
                case bnAction.Edit:
                    this.Text = "&Edit";
                    this.ButtonMode = -1;
                    break;
                case bnAction.New:
                    this.Text = "&New";
                    break;                
                case bnAction.None:
                    this.ButtonMode = -1;
                    break;
                case bnAction.Save:
                    this.Text = "&Save";
                    this.ButtonMode = -1;
                    break;
                case bnAction.SaveDependancies:
                    this.Text = "&Save+ Dependants";
                    this.FieldAssistMessage = "Save ALL or None";
                    this.ButtonMode = -1;
                    break;
                case bnAction.Connect:
                    this.Text = "Connect";
                    this.ButtonMode = -1;
                    break;
                case bnAction.LogonCancel:
                    this.Text = "Cancel";
                    this.ButtonMode = -1;
                    break;
                case bnAction.Refresh:
                    this.Text = "Refresh";
                    this.ButtonMode = -1;
                    break;
                case bnAction.Close:
                    this.Text = "Close";
                    this.ButtonMode = -1;
                    break;
                default:
                    this.Text = "lizardButton";
                    this.ButtonMode = -1;
                    break;
            }
        }

        private void validateGroup()
        {

            int i = 0;
            bool groupFound = false;

            if(this.Parent==null)
                return;

            for (i = 0; i < this.Parent.Controls.Count; i++)
            {
                string strCtrlGroupName = this.ctrlGroupName(this.Parent.Controls[i]);
                if (strCtrlGroupName != "(none)" && strCtrlGroupName == this.ControlGroup)
                {
                    groupFound = true;
                    break;
                }
            }

            if (!groupFound && this.ControlGroup != "")
            {
                string msg = "There are no lizard controls matching group name " + this.ControlGroup;
                msg += ". Please enter a valid group name";
                MessageBox.Show(msg, "Group not found ...", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);

                this.Action = lizardButton.bnAction.None;
                this.ControlGroup = "";
            }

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
            this.components = new System.ComponentModel.Container();
        }


        internal string ctrlGroupName(object c)
        {
            lizardComboBox lc;
            lizardTextBox lt;
            lizardCheckBox lCh;
            lizardListBox lL;
            string retval = "";

            if (c is lizardCheckBox)
            {
                lCh = (lizardCheckBox)c;
                retval = lCh.ControlGroup;
            }
            if (c is lizardComboBox)
            {
                lc = (lizardComboBox)c;
                retval = lc.ControlGroup;
            }
            if (c is lizardListBox)
            {
                lL = (lizardListBox)c;
                retval = lL.ControlGroup;
            }
            if (c is lizardTextBox)
            {
                lt = (lizardTextBox)c;
                retval = lt.ControlGroup;
            }
            return retval;
        }

        public void Button_Click(lizardButtonArgs e)
        {
            this.OnButtonClick(this, e);
        }


        public void SetAction(object sender, int action)
        {
            this._action = action;
            this._parent = sender;
            lizardButtonArgs b = new lizardButtonArgs(this._parent, this._action);
            d(sender, b);
        }

        public int GetAction()
        {
            return this._action;
        }

        public object GetParent()
        {
            return this._parent;
        }

        #endregion

    }
}
