/*
 * Provides a logon user control where the user picks an authentication mode, credentials, server,
 * instance and catalog, and stores the choices in the Server object of a staticServer worker.
 * Setting Execute to true connects the worker and fills the combo boxes through doInitialisation.
 * Setting it to false resets everything through clearControls. The combo box handlers act only on
 * mouse-driven changes, only while Execute is true and only while the static initializing flag is
 * clear; they copy the chosen values into the worker and rebuild its connection string. checkError
 * runs after each stage and copies the shared global error flag into the worker's authenticated
 * and initialized states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LizardControls {
	/// <summary>
	/// The constructor checks the licence through this provider by calling LicenseManager.Validate.
	/// </summary>
	[LicenseProviderAttribute(typeof(lizardLicenceProvider))]
	[ToolboxBitmap(@"C:\Dev\myControls\Resources\logon.png")]
	public class lizardLogon : UserControl {
		private lizardSQLSource sql;
		private lizardControlAgent Agent;
		private lizardTextBox teUser;
		private lizardTextBox tePassword;
		private lizardLabel lbHeader;
		private lizardComboBox cbCatalog;
		private lizardComboBox cbAuthentication;
		private lizardComboBox cbInstance;
		private lizardComboBox cbServer;
		private lizardSQLSource lizardSQLSource1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Holds the licence returned by LicenseManager.Validate; the name of its runtime type sets
		/// canDesign.
		/// </summary>
		private System.ComponentModel.License license = null;

		/// <summary>
		/// Only the constructor sets this, from the licence type name; if the name matches neither
		/// name it checks, the field stays false.
		/// </summary>
		internal bool canDesign;

		/// <summary>
		/// Each control instance has its own worker, which holds the connection flags and the
		/// Server object that every handler reads and writes.
		/// </summary>
		staticServer worker = new staticServer();
		lizardArgs args = new lizardArgs();

		public lizardLogon() {
			InitializeComponent();

			// Validate throws a LicenseException when no valid licence is granted, so construction
			// stops before canDesign or HeaderLabel are set.
			license = LicenseManager.Validate(typeof(lizardLogon), this);

			if (license.GetType().Name == "RunTimeLicence") {
				canDesign = false;
			}

			if (license.GetType().Name == "DesignTimeLicence") {
				canDesign = true;
			}

            // HeaderLabel starts out as the label the designer created; assigning HeaderLabel
            // later only replaces this reference, and lbHeader stays in Controls.
            HeaderLabel = lbHeader;
		}

		~lizardLogon() {
			// Because disposing is false here, Dispose skips components and only the base class
			// cleanup runs.
			Dispose(false);
		}

        private lizardLabel _headerLabel;
        [Category("Lizards"), Description("Heading text, ...")]
        public lizardLabel HeaderLabel {
            get { return _headerLabel; }
            set { _headerLabel = value; }
        }

        private bool _execute = false;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("If true, finds the server(s) on the network and local machine using the credentials given at design time or run time, ..."), Category("Lizards")]
		public bool Execute {
			get { return _execute; }
			set {
				_execute = value;

				// The shared error state is cleared first, so any error seen afterwards comes from
				// this connection attempt.
				if (_execute) {
					global.error = false;
					global.lastError = "";

                    // A connection is attempted only when the worker is neither initialized nor
                    // connected; if either is already true, setting Execute to true only stores
                    // the flag.
                    if (worker.Initialized == false && worker.Server.Connected == false) { 
                        // Raised so that the combo box handlers ignore the selection changes
                        // caused by filling the lists; doInitialisation lowers it again.
                        initializing = true;
						try {
							worker.Connect = true;
							worker.Initialized = true;

                            if (global.error == false) {
                                doInitialisation(worker.Initialized);
                            }
                            else {
                                global.ShowError();
                                initializing = false;
                                // Assigning false re-enters this setter, which runs clearControls
                                // and resets the worker and the inputs.
                                Execute = false;
                            }
						}
                        catch (Exception ex) {
                            global.error = true;
                            global.lastError = ex.Message;
                            checkError();
                            initializing = false;
                            Execute = false;
						}
					}
				}
				else {
					clearControls();
                    initializing = false;
				}
			}
		}

		/// <summary>
		/// Resets the worker flags and credentials, empties all three lists and their text, and
		/// returns authentication to the first entry with the User group disabled.
		/// </summary>
		internal void clearControls() {
			this.worker.Connect = false;
			this.worker.Initialized = false;

			this.worker.Server.InitialCatalog = "";
			this.worker.Server.Password = "";
			this.worker.Server.UserID = "";

			this.cbCatalog.Items.Clear();
			this.cbInstance.Items.Clear();
			this.cbServer.Items.Clear();

            this.cbCatalog.Text = "";
            this.cbInstance.Text = "";
            this.cbServer.Text = "";
            // If the text changes, teUser_TextChanged and tePassword_TextChanged run and store an
            // empty string in both the box and worker.Server.
            this.tePassword.Text = null;
            this.teUser.Text = null;

            this.cbAuthentication.SelectedIndex = 0;
            this.Agent.EnableGroup(tePassword.ControlGroup, false);
        }

        /// <summary>
        /// Static, so every lizardLogon instance shares it; while it is true, the combo box
        /// handlers return at once.
        /// </summary>
        private static bool initializing = false;
        /// <summary>
        /// Does nothing unless Initialized is true. When Servers is null, it adds a single
        /// placeholder: "(local)", selected, if an instance name is known, or "(none found)", left
        /// unselected.
        /// </summary>
        internal void doInitialisation(bool Initialized) {
			if (Initialized) {
				cbServer.Items.Clear();
                if (worker.Server.Servers != null) {
                    cbServer.Items.AddRange(worker.Server.Servers);
                    if (cbServer.Items.Count > 1) {
                        cbServer.SelectedIndex = 0;
                    }
                    else {
                        cbServer.SelectedIndex = 0;
                    }
                }
                else {
                    if (string.IsNullOrEmpty(worker.Server.InstanceName)) {
                        cbServer.Items.Add("(none found)");
                    }
                    else {
                        cbServer.Items.Add("(local)");
                        cbServer.SelectedIndex = 0;
                    }
                }

				cbInstance.Items.Clear();
				if (worker.Server.ServerInstance != null) {
					cbInstance.Items.AddRange(worker.Server.ServerInstance);
					if (cbInstance.Items.Count > 1) {
						cbInstance.SelectedIndex = 0;
					}
					else {
						cbInstance.SelectedIndex = 0;
					}
				}
				else {
					cbInstance.Items.Add("(none found)");
				}

				cbCatalog.Items.Clear();
				cbCatalog.Items.AddRange(worker.Server.Catalogs);
				// With exactly one catalog, no entry is selected.
				if (cbCatalog.Items.Count > 1) {
					cbCatalog.SelectedIndex = 0;
				}

                // Authentication is set to the default only when nothing is chosen, so an earlier
                // choice survives a Refresh.
                if(string.IsNullOrEmpty(cbAuthentication.Text)) {
                    cbAuthentication.SelectedIndex = 0;
                    Agent.EnableGroup(teUser.ControlGroup, false);
                }

                initializing = false;
                this.FindForm().Text = "Connected to: " + worker.SelectedServer;
                // When no error is set, this marks the worker as authenticated and initialized.
                checkError();
            }
        }

        [Category("Lizards"), Description("true, connection to the server established, ...")]
        public bool Connected {
            get { return worker.Connect; }
        }
       
		private void userKeyDown(object sender, KeyEventArgs e) {
			// The Agent decides from the key whether focus moves to the next control in the group.
			if (Agent.MoveNextAllowed(sender, e)) {
				Agent.FocusNext();
			}
		}

		private void teUser_TextChanged(object sender, EventArgs e) {
			// Copies each edit into worker.Server.UserID, and returns at once when there is no
			// Server; empty or null text becomes an empty string in both places.
			if (worker.Server == null) { return; }
			if (!string.IsNullOrEmpty(teUser.Text)) {
				worker.Server.UserID = teUser.Text;
            }
            else {
                worker.Server.UserID = teUser.Text = "";
            }
		}

		private void tePassword_TextChanged(object sender, EventArgs e) {
			// Works like teUser_TextChanged, but for the password.
			if (worker.Server == null) { return; }
			if (!string.IsNullOrEmpty(tePassword.Text)) {
				worker.Server.Password = tePassword.Text;
            }
            else {
                worker.Server.Password = tePassword.Text = "";
            }
		}

		protected void setUserParams() {
			// Index 0 is Windows Authentication, so any other index needs both values; if either
			// is missing, a notice is shown and the worker credentials stay unchanged.
			if (cbAuthentication.SelectedIndex > 0) {
				if (string.IsNullOrEmpty(tePassword.Text) || string.IsNullOrEmpty(teUser.Text)) {
					MessageBox.Show("User name and password is needed.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				
				if (!string.IsNullOrEmpty(tePassword.Text) && !string.IsNullOrEmpty(teUser.Text)) {
					worker.Server.Password = tePassword.Text;
					worker.Server.UserID = teUser.Text;
				}
			}
			else {
				// For Windows Authentication, both boxes are blanked, and if the text changes
				// their TextChanged handlers also blank the worker credentials.
				tePassword.Text = "";
				teUser.Text = "";
			}
		}

        [Category("Lizards"), Description("true, refreshes the list of servers, ...")]
		public new void Refresh() {
			this.Cursor = Cursors.WaitCursor;
            if (Connected == false) {
                Execute = true;
            }
            else {                
                worker.Server.RefreshServers = true;
                worker.Connect = true;
                worker.Server.RefreshServers = false;
                doInitialisation(true);
            }

            checkError();
			this.Cursor = Cursors.Default;
		}

        [Category("Lizards"), Description("true, cancels the logon and sets , ...")]
        public void Cancelled() {
			worker.UserAuthenticated = false;
			worker.Initialized = false;
		}

		/// <summary>
		/// The one place that maps global.error to worker state: on error both flags drop and the
		/// message is shown, otherwise the user counts as authenticated.
		/// </summary>
		private void checkError() {
			if (global.error) {
                worker.UserAuthenticated = false;
                worker.Initialized = false;
                global.ShowError();
            }
            else {
                worker.UserAuthenticated = true;
                worker.Initialized = true;
            }
        }

        private void cbServer_SelectedChanged(object sender, lizardArgs e) {
            // Runs only for mouse-driven changes, outside initialization, with a real server
            // chosen and Execute true.
            if (e.MouseDown == false) { return; }
            if (initializing == true || cbServer.Text == "(none found)") { return; }
            if (Execute == false) { return; }
            
            if (cbServer.Text.Contains("(local)")) {
                // Choosing "(local)" forces Windows Authentication and clears the stored
                // credentials; initializing is raised so that cbAuthentication's handler ignores
                // the index change.
                initializing = true;
                cbAuthentication.SelectedIndex = 0;
                Agent.EnableGroup(tePassword.ControlGroup, false);
                worker.Server.UserID = "";
                worker.Server.Password = "";
                worker.Server.InitialCatalog = "";
                cbCatalog.Items.Clear();
                initializing = false;
            }

			worker.Server.showSplash();

            setUserParams();

            // The server name is stored before GetCatalogs runs; DoEvents lets pending messages,
            // such as painting the splash, run first.
            worker.Server.ServerName = cbServer.Text;
            worker.SelectedServer = cbServer.Text;
            Application.DoEvents();
            // The catalog list is replaced only when GetCatalogs returns true; otherwise the old
            // entries remain.
            if (worker.Server.GetCatalogs()) {
                cbCatalog.Items.Clear();
                cbCatalog.Items.AddRange(worker.Server.Catalogs);
            }

            // With two or more catalogs, index 1 is chosen: for entries A, B and C, B becomes the
            // selected catalog and the connection string is built for it.
            if (cbCatalog.Items.Count > 1) {
                cbCatalog.SelectedIndex = 1;
                worker.SelectedCatalog = cbCatalog.Text;
                worker.Server.BuildConnectionString();
            }

            checkError();
        }

        private void cbInstance_SelectedChanged(object sender, lizardArgs e) {
            if (e.MouseDown == false) { return; }
            if (initializing == true || cbInstance.Text == "(none found)") { return; }
            if (Execute == false) { return; }

            // The wait cursor is shown only when an entry other than the first is picked.
            if (cbInstance.SelectedIndex != 0) {
                this.Cursor = Cursors.WaitCursor;
            }

            worker.SelectedInstance = cbInstance.Text;
            setUserParams();
            if (worker.Server.GetCatalogs()) {
                cbCatalog.Items.Clear();
                cbCatalog.Items.AddRange(worker.Server.Catalogs);
            }

            checkError();
            this.Cursor = Cursors.Default;
        }

        private void cbCatalog_SelectedChanged(object sender, lizardArgs e) {
            if (e.MouseDown == false) { return; }
            if (initializing == true) { return; }
            if (Execute == false) { return; }

            // Index 0 is skipped, so picking the first catalog keeps the previous selection and
            // connection string.
            if (cbCatalog.SelectedIndex != 0) {
                worker.SelectedCatalog = cbCatalog.Text;
                worker.Server.BuildConnectionString();
            }
        }

		private void cbAuthentication_SelectedChanged(object sender, lizardArgs e) {
            if (e.MouseDown == false) { return; }
            if (initializing == true) { return; }
            
            // Any index other than 0 enables the User group and sends focus there; index 0 sets
            // the worker credentials to null and disables the group.
            if (cbAuthentication.SelectedIndex != 0) {
				Agent.EnableGroup(tePassword.ControlGroup, true);
                Agent.SetNextFocusGroup(tePassword.ControlGroup);
            }
            else {
                if (worker.Server != null) {
                    worker.Server.Password = null;
                    worker.Server.UserID = null;
                }

                Agent.EnableGroup(tePassword.ControlGroup, false);
				Agent.ClearControls(tePassword.Text);
            }

            e.MouseDown = false;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(lizardLogon));
			lizardGroup.GroupObject groupObject1 = new lizardGroup.GroupObject();
			this.Agent = new lizardControlAgent();
			this.teUser = new lizardTextBox();
			this.tePassword = new lizardTextBox();
			this.lbHeader = new lizardLabel();
			this.cbCatalog = new lizardComboBox();
			this.cbAuthentication = new lizardComboBox();
			this.cbInstance = new lizardComboBox();
			this.cbServer = new lizardComboBox();
			this.lizardSQLSource1 = new lizardSQLSource();
			this.SuspendLayout();
			// 
			// Agent
			// 
			this.Agent.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Agent.BackgroundImage")));
			this.Agent.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.Agent.FindGroupControls = false;
			groupObject1.Action = LizardControls.global.btnAction.Abort;
			groupObject1.AllowDuplicatesForInsert = false;
			groupObject1.CheckDuplicatesAnywhere = true;
			groupObject1.CheckDuplicatesForLike = true;
			groupObject1.ColumnToCompareForInsert = "";
			groupObject1.ControlGroup = "User";
			groupObject1.DefaultEditButon = null;
			groupObject1.DependantChildGroup = "(none)";
			groupObject1.DependantGroupName = "(none)";
			groupObject1.GroupControls = new object[] {
        this.teUser,
        this.tePassword};
			groupObject1.GroupCount = 2;
			groupObject1.GroupDependant = false;
			groupObject1.GroupDependsOnWhat = null;
			groupObject1.GroupRank = 0;
			groupObject1.GroupSqlInsert = null;
			groupObject1.GroupSqlUpdate = null;
			groupObject1.ParentRecordId = -1;
			groupObject1.RecordIdFieldName = "id";
			groupObject1.SqlWhereForGet = "WHERE ";
			groupObject1.SqlWhereForUpdate = "WHERE ";
			groupObject1.TableName = "none";
			groupObject1.WantGroupRecordId = true;
			this.Agent.Groups = new lizardGroup.GroupObject[] {
        groupObject1};
			this.Agent.LastAction = (lizardButton.bnAction)(-1);
			this.Agent.Location = new System.Drawing.Point(7, 228);
			this.Agent.Name = "Agent";
			this.Agent.Size = new System.Drawing.Size(20, 22);
			this.Agent.SqlDataSource = null;
			this.Agent.TabIndex = 34;
			this.Agent.Text = "lizardControlAgent1";
			this.Agent.ThisParent = this;
			this.Agent.Visible = false;
			// 
			// teUser
			// 
			this.teUser.AllowNull = false;
			this.teUser.ControlGroup = "User";
			this.teUser.ControlLabel = null;
			this.teUser.FieldAssistMessage = null;
			this.teUser.FieldName = null;
			this.teUser.FieldOrder = 0;
			this.teUser.Location = new System.Drawing.Point(93, 70);
			this.teUser.Name = "teUser";
			this.teUser.NullMessage = "Cannot be empty...";
			this.teUser.NumericOnly = false;
			this.teUser.PrettyName = "User";
			this.teUser.RecordIdFieldName = null;
			this.teUser.ShowFieldAssist = false;
			this.teUser.Size = new System.Drawing.Size(135, 20);
			this.teUser.SqlDataSource = null;
			this.teUser.TabIndex = 23;
			this.teUser.TableName = null;
			this.teUser.WantFieldDef = true;
			this.teUser.WantRecordId = true;
			this.teUser.TextChanged += new System.EventHandler(this.teUser_TextChanged);
			this.teUser.KeyDown += new System.Windows.Forms.KeyEventHandler(this.userKeyDown);
			// 
			// tePassword
			// 
			this.tePassword.AllowNull = false;
			this.tePassword.ControlGroup = "User";
			this.tePassword.ControlLabel = null;
			this.tePassword.FieldAssistMessage = null;
			this.tePassword.FieldName = null;
			this.tePassword.FieldOrder = 1;
			this.tePassword.Location = new System.Drawing.Point(93, 97);
			this.tePassword.Name = "tePassword";
			this.tePassword.NullMessage = "Cannot be empty...";
			this.tePassword.NumericOnly = false;
			this.tePassword.PasswordChar = '*';
			this.tePassword.PrettyName = "Password";
			this.tePassword.RecordIdFieldName = null;
			this.tePassword.ShowFieldAssist = false;
			this.tePassword.Size = new System.Drawing.Size(135, 20);
			this.tePassword.SqlDataSource = null;
			this.tePassword.TabIndex = 22;
			this.tePassword.TableName = null;
			this.tePassword.WantFieldDef = true;
			this.tePassword.WantRecordId = true;
			this.tePassword.TextChanged += new System.EventHandler(this.tePassword_TextChanged);
			this.tePassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.userKeyDown);
			// 
			// lbHeader
			// 
			this.lbHeader.AutoSize = true;
			this.lbHeader.BackColor = System.Drawing.SystemColors.Menu;
			this.lbHeader.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbHeader.ChildOf = null;
			this.lbHeader.Flash = false;
			this.lbHeader.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbHeader.Location = new System.Drawing.Point(16, 16);
			this.lbHeader.Name = "lbHeader";
			this.lbHeader.Size = new System.Drawing.Size(98, 16);
			this.lbHeader.TabIndex = 33;
			this.lbHeader.Text = "Logon Control";
			this.lbHeader.WarningTextBold = null;
			this.lbHeader.WarningTextColor = System.Drawing.Color.Empty;
			// 
			// cbCatalog
			// 
			this.cbCatalog.AllowNull = true;
			this.cbCatalog.ControlGroup = "(none)";
			this.cbCatalog.ControlLabel = null;
			this.cbCatalog.FieldAssistMessage = null;
			this.cbCatalog.FieldName = null;
			this.cbCatalog.FieldOrder = -1;
			this.cbCatalog.FollowKeyPress = false;
			this.cbCatalog.FormattingEnabled = true;
			this.cbCatalog.IsLookUp = false;
			this.cbCatalog.LinkFieldIdName = null;
			this.cbCatalog.LinkTable = null;
			this.cbCatalog.LinkTableField = null;
			this.cbCatalog.LinkTableFieldIdName = null;
			this.cbCatalog.Location = new System.Drawing.Point(93, 191);
			this.cbCatalog.Name = "cbCatalog";
			this.cbCatalog.NullMessage = "Cannot be empty...";
			this.cbCatalog.NumericOnly = false;
			this.cbCatalog.PrettyName = "Catalog";
			this.cbCatalog.RecordIdFieldName = null;
			this.cbCatalog.ShowFieldAssist = false;
			this.cbCatalog.Size = new System.Drawing.Size(175, 21);
			this.cbCatalog.SqlDataSource = null;
			this.cbCatalog.TabIndex = 24;
			this.cbCatalog.TableName = null;
			this.cbCatalog.WantRecordId = true;
			this.cbCatalog.Selected_IndexChanged += new LizardControls.lizardComboBox.SelectedHandler(this.cbCatalog_SelectedChanged);
			// 
			// cbAuthentication
			// 
			this.cbAuthentication.AllowNull = true;
			this.cbAuthentication.ControlGroup = "(none)";
			this.cbAuthentication.ControlLabel = null;
			this.cbAuthentication.FieldAssistMessage = null;
			this.cbAuthentication.FieldName = null;
			this.cbAuthentication.FieldOrder = -1;
			this.cbAuthentication.FollowKeyPress = false;
			this.cbAuthentication.FormattingEnabled = true;
			this.cbAuthentication.IsLookUp = false;
			this.cbAuthentication.Items.AddRange(new object[] {
            "Windows Authentication",
            "SQL Server Authentication"});
			this.cbAuthentication.LinkFieldIdName = null;
			this.cbAuthentication.LinkTable = null;
			this.cbAuthentication.LinkTableField = null;
			this.cbAuthentication.LinkTableFieldIdName = null;
			this.cbAuthentication.Location = new System.Drawing.Point(93, 43);
			this.cbAuthentication.Name = "cbAuthentication";
			this.cbAuthentication.NullMessage = "Cannot be empty...";
			this.cbAuthentication.NumericOnly = false;
			this.cbAuthentication.PrettyName = "Authentication";
			this.cbAuthentication.RecordIdFieldName = null;
			this.cbAuthentication.ShowFieldAssist = false;
			this.cbAuthentication.Size = new System.Drawing.Size(175, 21);
			this.cbAuthentication.SqlDataSource = null;
			this.cbAuthentication.TabIndex = 21;
			this.cbAuthentication.TableName = null;
			this.cbAuthentication.WantRecordId = true;
			this.cbAuthentication.Selected_IndexChanged += new LizardControls.lizardComboBox.SelectedHandler(this.cbAuthentication_SelectedChanged);
			// 
			// cbInstance
			// 
			this.cbInstance.AllowNull = true;
			this.cbInstance.ControlGroup = "(none)";
			this.cbInstance.ControlLabel = null;
			this.cbInstance.FieldAssistMessage = null;
			this.cbInstance.FieldName = null;
			this.cbInstance.FieldOrder = -1;
			this.cbInstance.FollowKeyPress = false;
			this.cbInstance.FormattingEnabled = true;
			this.cbInstance.IsLookUp = false;
			this.cbInstance.LinkFieldIdName = null;
			this.cbInstance.LinkTable = null;
			this.cbInstance.LinkTableField = null;
			this.cbInstance.LinkTableFieldIdName = null;
			this.cbInstance.Location = new System.Drawing.Point(93, 164);
			this.cbInstance.Name = "cbInstance";
			this.cbInstance.NullMessage = "Cannot be empty...";
			this.cbInstance.NumericOnly = false;
			this.cbInstance.PrettyName = "Instance";
			this.cbInstance.RecordIdFieldName = null;
			this.cbInstance.ShowFieldAssist = false;
			this.cbInstance.Size = new System.Drawing.Size(175, 21);
			this.cbInstance.SqlDataSource = null;
			this.cbInstance.TabIndex = 20;
			this.cbInstance.TableName = null;
			this.cbInstance.WantRecordId = true;
			this.cbInstance.Selected_IndexChanged += new LizardControls.lizardComboBox.SelectedHandler(this.cbInstance_SelectedChanged);
			// 
			// cbServer
			// 
			this.cbServer.AllowNull = true;
			this.cbServer.ControlGroup = "(none)";
			this.cbServer.ControlLabel = null;
			this.cbServer.FieldAssistMessage = null;
			this.cbServer.FieldName = null;
			this.cbServer.FieldOrder = -1;
			this.cbServer.FollowKeyPress = false;
			this.cbServer.FormattingEnabled = true;
			this.cbServer.IsLookUp = false;
			this.cbServer.LinkFieldIdName = null;
			this.cbServer.LinkTable = null;
			this.cbServer.LinkTableField = null;
			this.cbServer.LinkTableFieldIdName = null;
			this.cbServer.Location = new System.Drawing.Point(93, 137);
			this.cbServer.Name = "cbServer";
			this.cbServer.NullMessage = "Cannot be empty...";
			this.cbServer.NumericOnly = false;
			this.cbServer.PrettyName = "Server";
			this.cbServer.RecordIdFieldName = null;
			this.cbServer.ShowFieldAssist = false;
			this.cbServer.Size = new System.Drawing.Size(175, 21);
			this.cbServer.SqlDataSource = null;
			this.cbServer.TabIndex = 19;
			this.cbServer.TableName = null;
			this.cbServer.WantRecordId = true;
			this.cbServer.Selected_IndexChanged += new LizardControls.lizardComboBox.SelectedHandler(this.cbServer_SelectedChanged);
			// 
			// lizardSQLSource1
			// 
			this.lizardSQLSource1.InheritStaticServer = false;
			this.lizardSQLSource1.ServerSource = null;
			this.lizardSQLSource1.sqlConnect = false;
			this.lizardSQLSource1.SqlStatement = "";
			// 
			// lizardLogon
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.Agent);
			this.Controls.Add(this.lbHeader);
			this.Controls.Add(this.cbCatalog);
			this.Controls.Add(this.teUser);
			this.Controls.Add(this.tePassword);
			this.Controls.Add(this.cbAuthentication);
			this.Controls.Add(this.cbInstance);
			this.Controls.Add(this.cbServer);
			this.Name = "lizardLogon";
			this.Size = new System.Drawing.Size(280, 258);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// components is disposed only by an explicit Dispose call, never from the finalizer.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
