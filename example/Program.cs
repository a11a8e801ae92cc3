/*
 * Builds one Windows Forms window from the LizardControls, with server settings read from
 * environment variables. It holds a logon panel, five Customer fields with labels, action buttons
 * that share one agent, and a grid and a tree of customers. Clicking a grid cell or choosing a
 * tree node passes the record id to Load, which asks the agent for that Customer record. Save and
 * Delete refill the grid and tree through Reload. The connect button first switches the grid's
 * source and the tree's source to InheritStaticServer and then reloads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LizardControls;

namespace LizardExample
{
    /// <summary>
    /// One form that puts the LizardControls together as a caller's program does: a logon panel, a
    /// "Customer" data-entry group with its buttons and agent, and a grid and tree of customers.
    /// Settings come from LIZARD_SERVER, LIZARD_LOGIN and LIZARD_PASSWORD (see run.sh).
    /// </summary>
    class CustomerForm : Form
    {
        /// <summary>
        /// One constant keeps every field, every button and the GetGroupRecord call in Load on the
        /// same group name.
        /// </summary>
        const string Group = "Customer";
        readonly lizardLogon logon = new lizardLogon();
        readonly lizardServer server = new lizardServer();
        /// <summary>
        /// This one object is shared by the grid and by every text box that Field sets up, so
        /// switching it in the connect handler affects all of them.
        /// </summary>
        readonly lizardSQLSource source = new lizardSQLSource();
        readonly lizardControlAgent agent = new lizardControlAgent();
        readonly lizardDataGridView grid = new lizardDataGridView();
        readonly lizardTreeView tree = new lizardTreeView();

        CustomerForm()
        {
            Text = "LizardControls example";
            ClientSize = new Size(900, 620);
            // Each setting falls back to a default when its variable is unset; for example, with
            // no LIZARD_SERVER the server name is localhost.
            server.ServerName = Setting("LIZARD_SERVER", "localhost");
            server.UserID = Setting("LIZARD_LOGIN", "lizard");
            server.Password = Setting("LIZARD_PASSWORD", "");
            server.InitialCatalog = "Shop";
            server.Connect = true;
            source.ServerSource = server;
            source.sqlConnect = true;
            logon.Location = new Point(10, 10);
            Controls.Add(logon);
            // After the logon, the grid and tree read through the server it connected.
            var connect = new lizardButton { Action = lizardButton.bnAction.Connect };
            connect.SetBounds(10, 290, 80, 26);
            connect.ButtonClick += (s, e) =>
            {
                // Both sources are switched before Reload, so the refill that follows already
                // reads through them as switched.
                source.InheritStaticServer = true;
                tree.SqlDataSource.InheritStaticServer = true;
                Reload();
            };
            Controls.Add(connect);

            var lookUp = new lizardSQLSource { ServerSource = server, sqlConnect = true, SqlStatement = "SELECT CategoryId, Name FROM Categories ORDER BY Name" };
            var category = new lizardComboBox { Name = "cbCategory", SqlDataSource = lookUp, IsLookUp = true, LinkTable = "Categories", LinkTableField = "Name",
                LinkTableFieldIdName = "CategoryId", LinkFieldIdName = "Customers.CategoryId", DropDownStyle = ComboBoxStyle.DropDownList };
            // The category list is loaded only here; Reload does not refill it.
            category.LoadData();
            // The order numbers 0 to 4 become each control's FieldOrder and also set its row on
            // the form.
            Field(new lizardTextBox { Name = "teName" }, "Name", 0);
            Field(new lizardTextBox { Name = "teCity" }, "City", 1);
            Field(new lizardCheckBox { Name = "chkActive", Text = "" }, "Active", 2);
            Field(new lizardDatePicker { Name = "dpJoined" }, "Joined", 3);
            // Field sets no FieldName for a combo box, so the "CategoryId" passed here is not used
            // for it.
            Field(category, "CategoryId", 4);

            // Save is created first so that New and Edit can be given it as their SaveButton;
            // place 3 puts it at x = 380 + 3 * 84 = 632.
            var save = Button(lizardButton.bnAction.Save, 3);
            Button(lizardButton.bnAction.New, 0).SaveButton = save;
            Button(lizardButton.bnAction.Edit, 1).SaveButton = save;
            Button(lizardButton.bnAction.Cancel, 2);
            Button(lizardButton.bnAction.Delete, 4).DeleteActionDependants = "Orders.CustomerId";

            agent.Location = new Point(860, 10);
            agent.SqlDataSource = new lizardSQLSource { ServerSource = server, sqlConnect = true };
            agent.ThisParent = this;
            Controls.Add(agent);
            // This is set after ThisParent, after the agent is added to the form, and after every
            // Field and Button call, so all group controls are already on the form by then.
            agent.FindGroupControls = true;

            grid.SetBounds(10, 330, 560, 280);
            grid.SqlDataSource = source;
            grid.TableName = "Customers";
            grid.RecordIdFieldName = "CustomerId";
            grid.WantRecordId = true;
            grid.FieldList = "Customers.Name,Customers.City,Customers.Joined";
            grid.ColWidths = "200,160,120";
            grid.SwitchRowColors = true;
            grid.DefaultRowColor = Color.White;
            grid.AltRowColor = Color.Honeydew;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            // Load skips ids of zero or less, so a click that yields no id does nothing.
            grid.CellClick += (s, e) => Load(grid.GetRecordId(e.RowIndex));
            tree.SetBounds(580, 330, 310, 280);
            tree.SqlDataSource = new lizardSQLSource { ServerSource = server, sqlConnect = true };
            tree.RootName = "Customers";
            tree.AfterSelect += (s, e) => Load(tree.GetRecordId(e.Node));
            Controls.Add(grid);
            Controls.Add(tree);
            // The first fill happens in the constructor, before the logon runs; the connect button
            // fills the views again afterwards.
            Reload();
            // Shown fires once, when the window first appears, so the logon starts only after the
            // form is on screen.
            Shown += (s, e) => logon.Execute = true;
        }

        static string Setting(string name, string fallback)
        {
            // GetEnvironmentVariable gives null for an unset variable, so only then is fallback
            // used.
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        // A group member on Customers with its label, moving on with Enter as the logon does.
        void Field(Control control, string field, int order)
        {
            // Rows are 34 pixels apart starting at y = 20; order 4 gives 20 + 4 * 34 = 156, ending
            // at 180, above the buttons at y = 200.
            int top = 20 + order * 34;
            control.SetBounds(480, top, 200, 24);
            if (control is lizardTextBox text)
            {
                // Only text boxes get the shared source and the Enter handling; the check box and
                // date picker get just table, field, order and group.
                text.TableName = "Customers"; text.SqlDataSource = source; text.FieldName = field;
                text.FieldOrder = order; text.ControlGroup = Group;
                // The agent decides from the key event whether focus may move on, and only then
                // moves it to the next group control.
                text.KeyDown += (s, e) => { if (agent.MoveNextAllowed(s, e)) agent.FocusNext(); };
            }
            else if (control is lizardCheckBox check)
            {
                check.TableName = "Customers"; check.FieldName = field; check.FieldOrder = order; check.ControlGroup = Group;
            }
            else if (control is lizardDatePicker date)
            {
                date.TableName = "Customers"; date.FieldName = field; date.FieldOrder = order; date.ControlGroup = Group;
            }
            else if (control is lizardComboBox combo)
            {
                combo.TableName = "Customers"; combo.FieldOrder = order; combo.ControlGroup = Group;
            }
            var label = new lizardLabel { Location = new Point(380, top + 4), AutoSize = true };
            Controls.Add(control);
            Controls.Add(label);
            // ChildOf is set after both the control and its label are on the form.
            label.ChildOf = control;
            // Text boxes and the check box get no label text here; the date picker and combo box
            // get common.prettyName of their Name.
            if (control is lizardDatePicker || control is lizardComboBox)
                label.Text = common.prettyName(control.Name);
        }

        lizardButton Button(lizardButton.bnAction action, int place)
        {
            var button = new lizardButton { Agent = agent, Action = action, ControlGroup = Group };
            // Buttons sit 84 pixels apart on one row at y = 200, starting at x = 380; place 4
            // gives x = 716.
            button.SetBounds(380 + place * 84, 200, 80, 26);
            button.ButtonClick += (s, e) =>
            {
                // e.Action is an int, so the enum values are cast to compare; only Save and Delete
                // refill the views.
                if (e.Action == (int)lizardButton.bnAction.Save || e.Action == (int)lizardButton.bnAction.Delete)
                    Reload();
            };
            Controls.Add(button);
            return button;
        }

        void Load(int customerId)
        {
            // The id is joined into the condition as a number, so 42 gives "CustomerId = 42".
            if (customerId > 0)
                agent.GetGroupRecord(Group, "CustomerId = " + customerId, "CustomerId");
        }

        void Reload()
        {
            grid.Fill(true, "", "Customers.Name");
            tree.PopulateTree("SELECT CustomerId, Name FROM Customers ORDER BY Name", global.lizardTypes.none);
        }

        /// <summary>
        /// Windows Forms needs its UI thread in a single-threaded apartment, for example for the
        /// clipboard and drag and drop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new CustomerForm());
        }
    }
}
