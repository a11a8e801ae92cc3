/*
 * Hosts a scrollable panel and a close button in a form turned into a child window, so it can sit
 * inside another control. The form brings itself to the front when clicked, entered or hovered,
 * and, after setEventHandler runs, when the attached tree view, combo box, list box or data grid
 * is hovered. Assign those controls before calling setEventHandler. The close button passes the
 * form's window handle to the Initiator tree view through handleDestroyed and then closes the
 * form, so Initiator must be set first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LizardControls
{
	/// <summary>
	/// Summary description for lizardFrm.
	/// </summary>
	internal class lizardFrm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel p;
        private lizardButton bnClose;
        private lizardTreeView _treeView;
        private lizardSQLSource sqlSource;
        private lizardDataGridView dataGrid;
        private lizardListBox listbox;
        public lizardButton BtnClose;

        /// <summary>
        /// The tree view that is told when this form closes. It is separate from _treeView, which
        /// is only watched for hover.
        /// </summary>
        private lizardTreeView _initiator;

        /// <summary>
        /// Set once in the constructor and never updated afterwards, so it keeps the handle read
        /// there.
        /// </summary>
        private IntPtr hWnd;

        private lizardComboBox combobox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.p = new System.Windows.Forms.Panel();
            this.bnClose = new LizardControls.lizardButton();
            this.SuspendLayout();
            // 
            // p
            // 
            this.p.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.p.AutoScroll = true;
            this.p.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p.Location = new System.Drawing.Point(4, 3);
            this.p.Name = "p";
            this.p.Size = new System.Drawing.Size(319, 170);
            this.p.TabIndex = 0;
            // 
            // bnClose
            // 
            this.bnClose.Action = LizardControls.lizardButton.bnAction.None;
            this.bnClose.Agent = null;
            this.bnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bnClose.AutoSize = true;
            this.bnClose.ButtonMode = -1;
            this.bnClose.ControlGroup = "";
            this.bnClose.DeleteActionDependants = null;
            this.bnClose.FieldAssistMessage = null;
            this.bnClose.Image = global::LizardControls.Properties.Resources.Exit16;
            this.bnClose.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.bnClose.Location = new System.Drawing.Point(299, 173);
            this.bnClose.Name = "bnClose";
            this.bnClose.SaveButton = null;
            this.bnClose.ShowFieldAssist = false;
            this.bnClose.Size = new System.Drawing.Size(24, 24);
            this.bnClose.TabIndex = 1;
            this.bnClose.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.bnClose.UseVisualStyleBackColor = true;
            this.bnClose.ButtonClick += new lizardButton.ButtonClickedHandler(bnClose_Click);
            // 
            // lizardFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(328, 198);
            this.ControlBox = false;
            this.Controls.Add(this.bnClose);
            this.Controls.Add(this.p);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "lizardFrm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "lizardFrm";
            this.Resize += new System.EventHandler(this.lizardFrm_Resize);
            this.MouseHover += new System.EventHandler(this.lizardFrm_MouseHover);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// bnClose_Click uses this value without a null check, so it must be assigned before the
        /// close button is clicked.
        /// </summary>
        internal lizardTreeView Initiator
        {
            get
            {
                return _initiator;
            }
            set
            {
                _initiator = value;
            }
        }

        public IntPtr HWnd
        {
            get
            {
                return hWnd;
            }
        }

        public lizardDataGridView DataGrid
        {
            get
            {
                return dataGrid;
            }
            set
            {
                dataGrid = value;
            }
        }

        public lizardListBox Listbox
        {
            get
            {
                return listbox;
            }
            set
            {
                listbox = value;
            }
        }

        public lizardComboBox Combobox
        {
            get
            {
                return combobox;
            }
            set
            {
                combobox = value;
            }
        }

        public lizardSQLSource SqlSource
        {
            get
            {
                return sqlSource;
            }
            set
            {
                sqlSource = value;
            }

        }

        public lizardTreeView TV
        {
            get
            {
                return _treeView;
            }
            set
            {
                _treeView = value;
            }
        }

		/// <summary>
		/// Initializes a new instance of the lizardFrm class.
		/// </summary>
        internal lizardFrm()
		{
			InitializeComponent();

            // Reading Handle below forces the window to be created. Doing it after TopLevel is
            // turned off means the stored handle belongs to the window created as a child rather
            // than as a top-level form.
            this.TopLevel = false;
            // Exposes the same button instance the designer code created, so callers can reach the
            // close button.
            BtnClose = bnClose;
            this.Click += new EventHandler(lizardFrm_Click);
            this.MouseEnter += new EventHandler(lizardFrm_MouseEnter);
            hWnd = this.Handle;
		}

        /// <summary>
        /// Only the controls that are non-null at call time are wired, so controls assigned later
        /// get no hover handler. Each extra call adds another subscription to every control that is
        /// set.
        /// </summary>
        internal void setEventHandler()
        {
            if (TV != null)
            {
                TV.MouseHover += new EventHandler(TV_MouseHover);
            }
            if (Combobox != null)
            {
                Combobox.MouseHover += new EventHandler(Combobox_MouseHover); 
            }
            if (Listbox != null)
            {
                Listbox.MouseHover += new EventHandler(Listbox_MouseHover);
            }
            if (dataGrid != null)
            {
                dataGrid.MouseHover += new EventHandler(dataGrid_MouseHover);
            }
        }

        private void lizardFrm_MouseEnter(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        private void lizardFrm_Click(object sender, EventArgs e)
        {
           this.BringToFront();
        }

        private void pbtn_MouseEnter(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        private void pbtn_Click(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        private void dataGrid_MouseHover(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        private void Listbox_MouseHover(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        private void Combobox_MouseHover(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        private void TV_MouseHover(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        public void CloseForm()
        {
            this.Close();
        }

        /// <summary>
        /// The panel is anchored on all four sides and auto-scrolls. Content added to it stretches
        /// with the form and gets scroll bars when it overflows.
        /// </summary>
        public Panel MainPanel
        {
            get { return p; }
        }

        private void lizardFrm_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The handle is stored before Close runs so the Initiator learns which form was dismissed.
        /// If Initiator is null, this line throws and the form stays open.
        /// </summary>
        private void bnClose_Click(object sender, lizardButtonArgs e)
        {
            Initiator.handleDestroyed = hWnd;
            this.Close();
        }

        private void lizardFrm_MouseHover(object sender, EventArgs e)
        {
           this.BringToFront();
        }
    }
}
