/*
 * Exercises lizardControlAgent through a form that CustomerForm builds: a Cust group of five
 * fields on Customers with New, Edit, Save, Cancel and Delete buttons, and on request an Ord group
 * of two fields on Orders. Each test first calls CustomerForm, which fills the shared fields and
 * wires the agent, then drives it by button clicks, key events or direct calls and checks the
 * results through Lizard.Scalar and Row. Tests that need a customer to change or delete add one
 * through NewCustomer, leaving seeded rows such as customer 1, Alice of Leeds, as the other tests
 * read them. Tests that make a save or delete fail clear global.error at their end.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace LizardControls.Tests
{
    public class AgentTests
    {
        /// <summary>
        /// Filled by CustomerForm; xUnit makes a new instance for each test, so every test starts
        /// with its own agent and controls.
        /// </summary>
        lizardTextBox teName, teCity, teItem, teAmount;
        lizardCheckBox chkActive;
        lizardDatePicker dpJoined;
        lizardComboBox cbCategory;
        lizardButton bNew, bEdit, bSave, bCancel, bDelete;
        lizardControlAgent agent = new lizardControlAgent();

        // A form with a "Cust" group on Customers and, if asked, an "Ord" group on Orders.
        Form CustomerForm(bool orders = false)
        {
            var source = Lizard.Source();
            teName = new lizardTextBox { Name = "teName", SqlDataSource = source, TableName = "Customers", FieldName = "Name", FieldOrder = 0, ControlGroup = "Cust" };
            teCity = new lizardTextBox { Name = "teCity", SqlDataSource = source, TableName = "Customers", FieldName = "City", FieldOrder = 1, ControlGroup = "Cust" };
            chkActive = new lizardCheckBox { Name = "chkActive", TableName = "Customers", FieldName = "Active", FieldOrder = 2, ControlGroup = "Cust" };
            dpJoined = new lizardDatePicker { Name = "dpJoined", TableName = "Customers", FieldName = "Joined", FieldOrder = 3, ControlGroup = "Cust" };
            cbCategory = new lizardComboBox { Name = "cbCategory", SqlDataSource = Lizard.Source(), TableName = "Customers", IsLookUp = true, LinkTable = "Categories",
                LinkTableField = "Name", LinkTableFieldIdName = "CategoryId", LinkFieldIdName = "Customers.CategoryId", FieldOrder = 4, ControlGroup = "Cust" };
            // Categories below 3 ordered by name give Retail at index 0 and Trade, id 2, at index
            // 1; the insert test sets index 1 and reads CategoryId 2 back.
            cbCategory.SqlDataSource.SqlStatement = "SELECT CategoryId, Name FROM Categories WHERE CategoryId < 3 ORDER BY Name";
            cbCategory.LoadData();
            bSave = new lizardButton { Action = lizardButton.bnAction.Save, Agent = agent, ControlGroup = "Cust" };
            bNew = new lizardButton { Action = lizardButton.bnAction.New, Agent = agent, ControlGroup = "Cust", SaveButton = bSave };
            bEdit = new lizardButton { Action = lizardButton.bnAction.Edit, Agent = agent, ControlGroup = "Cust", SaveButton = bSave };
            bCancel = new lizardButton { Action = lizardButton.bnAction.Cancel, Agent = agent, ControlGroup = "Cust" };
            // Each "Table.Column" in DeleteActionDependants names rows deleted with the record, so
            // deleting customer 5 also runs DELETE FROM Orders WHERE CustomerId=5.
            bDelete = new lizardButton { Action = lizardButton.bnAction.Delete, Agent = agent, ControlGroup = "Cust", DeleteActionDependants = "Orders.CustomerId" };
            var form = Lizard.Form(teName, teCity, chkActive, dpJoined, cbCategory, bNew, bEdit, bSave, bCancel, bDelete, agent);
            if (orders)
            {
                teItem = new lizardTextBox { Name = "teItem", SqlDataSource = source, TableName = "Orders", FieldName = "Item", FieldOrder = 0, ControlGroup = "Ord" };
                teAmount = new lizardTextBox { Name = "teAmount", SqlDataSource = source, TableName = "Orders", FieldName = "Amount", FieldOrder = 1, ControlGroup = "Ord" };
                // The Ord controls join the form after it is built but before FindGroupControls is
                // set, so the agent finds them as Groups[1], after Cust.
                form.Controls.AddRange(new Control[] { teItem, teAmount });
            }
            agent.SqlDataSource = Lizard.Source();
            agent.ThisParent = form;
            // Set after ThisParent, so the agent gathers the groups from this form at once, which
            // is why tests can read agent.Groups straight after CustomerForm.
            agent.FindGroupControls = true;
            return form;
        }

        /// <summary>
        /// The click's outcome in the args is dropped; tests that check Action or RecordId build
        /// and keep their own lizardButtonArgs.
        /// </summary>
        static void Click(lizardButton button)
        {
            button.Button_Click(new lizardButtonArgs(null, 0));
        }

        static int NewCustomer(string name)
        {
            // Three statements in one batch, separated only by line breaks: the customer, one
            // 'Mug' order pointing at it through IDENT_CURRENT, and a select of the new id, which
            // is returned. That one order is what the delete tests count as a dependant.
            return Convert.ToInt32(Lizard.Scalar("INSERT INTO Customers (Name, City, Active, Joined, CategoryId) VALUES ('" + name + "', 'Ely', 0, '2020/2/2', 1)\r\n"
                + "INSERT INTO Orders (CustomerId, Item) VALUES (IDENT_CURRENT('Customers'), 'Mug')\r\nSELECT IDENT_CURRENT('Customers')"));
        }

        [Fact]
        public void AGroupIsFoundBuiltAndLoadedFromItsTable()
        {
            CustomerForm();

            // The templates name the columns in FieldOrder and take one parameter per control,
            // named after it.
            Assert.Equal("Customers", agent.Groups[0].TableName);
            Assert.Equal("INSERT INTO Customers (Name,City,Active,Joined,CategoryId)\r\nVALUES(@teName,@teCity,@chkActive,@dpJoined,@cbCategory)", agent.Groups[0].GroupSqlInsert);
            Assert.Equal("UPDATE Customers SET Name= @teName,City= @teCity,Active= @chkActive,Joined= @dpJoined,CategoryId= @cbCategory", agent.Groups[0].GroupSqlUpdate);

            Assert.True(agent.GetGroupRecord("Cust", "CustomerId = 1", "CustomerId"));
            // cbCategory shows the category's name, Retail, while GroupRecordId holds the key read
            // through the CustomerId column.
            Assert.Equal(new object[] { "Alice", "Leeds", true, new DateTime(2023, 1, 15), "Retail", 1 },
                new object[] { teName.Text, teCity.Text, chkActive.Checked, dpJoined.Value.Date, cbCategory.Text, agent.Groups[0].GroupRecordId });
            Assert.False(teName.AllowNull);
            Assert.True(bEdit.Enabled && bNew.Enabled && bDelete.Enabled);
            Assert.False(bSave.Enabled);

            // Filling the update keeps the insert template for a later insert.
            Assert.True(agent.SetGroupValues("Cust", false));
            Assert.Contains("Name= 'Alice'", agent.Groups[0].GroupSqlUpdate);
            Assert.EndsWith("WHERE CustomerId = 1", agent.Groups[0].GroupSqlUpdate);
            // With true the values go into the insert template instead, written inline and quoted
            // where the parameters stood.
            Assert.True(agent.SetGroupValues("Cust", true));
            Assert.StartsWith("INSERT INTO Customers (Name,City,Active,Joined,CategoryId)\r\nVALUES('Alice'", agent.Groups[0].GroupSqlInsert);
        }

        [Fact]
        public void NewThenSaveInsertsTheTypedRecord()
        {
            CustomerForm();
            Click(bNew);
            Assert.Equal("", teName.Text);
            Assert.True(bSave.Enabled && bCancel.Enabled);
            Assert.False(bNew.Enabled || bEdit.Enabled || bDelete.Enabled);

            teName.Text = "Dave";
            teCity.Text = "Hull";
            chkActive.Checked = true;
            dpJoined.Value = new DateTime(2024, 3, 5);
            cbCategory.SelectedIndex = 1;
            var args = new lizardButtonArgs(null, 0);
            // Save is clicked with kept args so the new row's key can be read back from
            // args.RecordId.
            bSave.Button_Click(args);

            Assert.Equal("Dave|Hull|True|03/05/2024 00:00:00|2", Row("SELECT Name, City, Active, Joined, CategoryId FROM Customers WHERE CustomerId = " + args.RecordId));
            Assert.Equal((int)lizardButton.bnAction.Save, args.Action);
            Assert.True(agent.SqlDataSource.Reader.IsClosed);
        }

        [Fact]
        public void EditThenSaveUpdatesTheLoadedRecord()
        {
            int id = NewCustomer("Eve");
            CustomerForm();
            agent.GetGroupRecord("Cust", "CustomerId = " + id, "CustomerId");
            Click(bEdit);
            // The apostrophe checks that the update escapes quotes; the row reads it back
            // unchanged.
            teCity.Text = "O'Bath";
            Click(bSave);

            Assert.Equal("Eve|O'Bath", Row("SELECT Name, City FROM Customers WHERE CustomerId = " + id));
            Assert.Equal(lizardButton.bnAction.Edit, agent.LastAction);

            // A name another customer holds is refused: the save is reported aborted and can be retried.
            Click(bEdit);
            teName.Text = "Alice";
            var args = new lizardButtonArgs(null, 0);
            // said holds the texts of the dialogs shown, in order; the first is the failed
            // update's message.
            var said = Lizard.Answering(DialogResult.OK, () => bSave.Button_Click(args));
            Assert.StartsWith("Update Failed", said[0]);
            Assert.Equal((int)lizardButton.bnAction.Abort, args.Action);
            Assert.True(bSave.Enabled);
            // global.error is static, so it is cleared here to keep this failed save from showing
            // in later tests.
            global.error = false;
        }

        [Fact]
        public void DeleteRemovesTheRecordWithItsDependants()
        {
            int id = NewCustomer("Fay");
            CustomerForm();
            agent.GetGroupRecord("Cust", "CustomerId = " + id, "CustomerId");
            // Yes answers every prompt; the second one counts the orders that go with the
            // customer, the single 'Mug' from NewCustomer.
            var asked = Lizard.Answering(DialogResult.Yes, () => Click(bDelete));

            Assert.Contains("There are 1 records in the Orders table, these will also be deleted.", asked[1]);
            Assert.Equal(0, (int)Lizard.Scalar("SELECT COUNT(*) FROM Customers WHERE CustomerId = " + id));
            Assert.Equal(0, (int)Lizard.Scalar("SELECT COUNT(*) FROM Orders WHERE CustomerId = " + id));
        }

        [Fact]
        public void DeleteAnsweredNoKeepsTheRecord()
        {
            int id = NewCustomer("Gus");
            CustomerForm();
            agent.GetGroupRecord("Cust", "CustomerId = " + id, "CustomerId");
            Lizard.Answering(DialogResult.No, () => Click(bDelete));

            Assert.Equal(1, (int)Lizard.Scalar("SELECT COUNT(*) FROM Customers WHERE CustomerId = " + id));

            // Only Enter on the button acts, once.
            var asked = Lizard.Answering(DialogResult.No, () =>
            {
                Lizard.Raise(bDelete, "OnKeyDown", new KeyEventArgs(Keys.A));
                Lizard.Raise(bDelete, "OnKeyDown", new KeyEventArgs(Keys.Return));
            });
            Assert.Single(asked);

            // Without its dependants the customer's orders keep it: the delete fails and says so.
            bDelete.DeleteActionDependants = null;
            var args = new lizardButtonArgs(null, 0);
            Lizard.Answering(DialogResult.Yes, () => bDelete.Button_Click(args));
            Assert.Equal((int)lizardButton.bnAction.Abort, args.Action);
            Assert.Equal(1, (int)Lizard.Scalar("SELECT COUNT(*) FROM Customers WHERE CustomerId = " + id));
            global.error = false;
        }

        [Fact]
        public void EnterMovesOnButRefusesEmptyAndNonNumericFields()
        {
            CustomerForm();
            agent.GetGroupRecord("Cust", "CustomerId = 1", "CustomerId");
            Assert.True(agent.MoveNextAllowed(teName, null));
            var enter = new KeyEventArgs(Keys.Return);
            Assert.True(agent.MoveNextAllowed(teName, enter));
            // FocusNext moves to the next field by FieldOrder, from teName (0) to teCity (1).
            agent.FocusNext();
            Assert.Equal(1, agent.nextControlIndex);
            Assert.True(teCity.Focused);

            // Name may not be null, so an empty Name blocks Enter and shows the message below.
            teName.Text = "";
            bool moved = true;
            var said = Lizard.Answering(DialogResult.OK, () => moved = agent.MoveNextAllowed(teName, enter));
            Assert.False(moved);
            Assert.Equal(new[] { "Name cannot be empty, please enter a value or Cancel operation" }, said);

            // NumericOnly makes a letter key refuse the move; the error text is kept in
            // global.lastError.
            teCity.NumericOnly = true;
            Lizard.Answering(DialogResult.OK, () => moved = agent.MoveNextAllowed(teCity, new KeyEventArgs(Keys.A)));
            Assert.False(moved);
            Assert.Contains("does not accept alpha characters", global.lastError);
        }

        [Fact]
        public void EnterAtTheEndOfAGroupFocusesItsEditButton()
        {
            CustomerForm(true);
            // cbCategory is the last Cust field by FieldOrder, so Enter on it sends focus to the
            // group's DefaultEditButon instead of another field.
            agent.Groups[0].DefaultEditButon = bEdit;
            agent.SetGroupRank("Ord", -1);
            agent.GetGroupRecord("Cust", "CustomerId = 1", "CustomerId");
            Assert.True(agent.MoveNextAllowed(cbCategory, new KeyEventArgs(Keys.Return)));
            agent.FocusNext();
            Assert.True(bEdit.Focused);
        }

        [Fact]
        public void GroupsCanBeDisabledClearedAndGivenHints()
        {
            var form = CustomerForm();
            var stray = new lizardButton { Action = lizardButton.bnAction.Edit };
            form.Controls.Add(stray);
            // An unknown group name raises one message and the button keeps an empty ControlGroup;
            // an existing group name such as Cust is kept.
            Assert.Single(Lizard.Answering(DialogResult.OK, () => stray.ControlGroup = "Nope"));
            Assert.Equal("", stray.ControlGroup);
            stray.ControlGroup = "Cust";
            Assert.Equal("Cust", stray.ControlGroup);
            // Asked to find its groups before it knows its form, an agent finds them when told to focus one.
            var late = new lizardControlAgent { SqlDataSource = Lizard.Source(), FindGroupControls = true, ThisParent = form };
            late.SetNextFocusGroup("Cust");
            Assert.Equal("Customers", late.Groups[0].TableName);

            agent.GetGroupRecord("Cust", "CustomerId = 1", "CustomerId");
            agent.EnableGroup("Cust", false);
            Assert.False(teName.Enabled || chkActive.Enabled || dpJoined.Enabled || cbCategory.Enabled);
            agent.ShowFieldAssist("Cust", true);
            Assert.True(teCity.ShowFieldAssist && dpJoined.ShowFieldAssist);
            agent.ClearControls("Cust");
            Assert.Equal(new object[] { "", "", false }, new object[] { teName.Text, cbCategory.Text, chkActive.Checked });
        }

        [Fact]
        public void DuplicateCheckMatchesWithLikeAnywhere()
        {
            CustomerForm();
            // The duplicate check compares the Name column with LIKE: by default the typed text
            // must start the value, so "Ali" finds Alice but "lic" does not until
            // CheckDuplicatesAnywhere allows a match anywhere in it.
            agent.Groups[0].ColumnToCompareForInsert = "Name";
            agent.Groups[0].CheckDuplicatesForLike = true;
            teName.Text = "Ali";
            Assert.True(sqlWorker.checkDuplicateForInsert(agent, "Cust"));
            Assert.Contains("- Name = Alice", agent.duplicateRecordMessage);

            teName.Text = "lic";
            Assert.False(sqlWorker.checkDuplicateForInsert(agent, "Cust"));
            agent.Groups[0].CheckDuplicatesAnywhere = true;
            Assert.True(sqlWorker.checkDuplicateForInsert(agent, "Cust"));
            Assert.True(agent.SqlDataSource.Reader.IsClosed);
            // Customer 1 has two seeded orders; the count must also leave the reader closed.
            Assert.Equal(2, sqlWorker.GetRecordCount(agent, "SELECT COUNT(*) AS total FROM Orders WHERE CustomerId = 1"));
            Assert.True(agent.SqlDataSource.Reader.IsClosed);
        }

        [Fact]
        public void DeleteStatementsNameEachDependant()
        {
            // Dependants are separated by ';', each "Table.Column" becomes one DELETE with the
            // record id, and the statements are joined by CRLF.
            Assert.Equal("DELETE FROM Orders WHERE CustomerId=5\r\nDELETE FROM Notes WHERE CustomerId=5",
                agent.makeDeleteStatements("Orders.CustomerId;Notes.CustomerId", 5));
        }

        [Fact]
        public void AnInsertTakesItsParentRecordId()
        {
            CustomerForm(true);
            // Parent id 3 goes into the Ord insert as the column named by GroupDependsOnWhat,
            // ahead of the group's own fields; the typed values are inserted as quoted text, and
            // Amount reads back as 2.5000.
            agent.SetParentRecordId("Ord", 3);
            agent.Groups[1].GroupDependsOnWhat = "CustomerId";
            teItem.Text = "Pen";
            teAmount.Text = "2.5";
            Assert.True(agent.InsertGroupRecord("Ord"));

            Assert.Equal("INSERT INTO Orders (CustomerId, Item,Amount)\r\nVALUES(3, 'Pen','2.5')", agent.Groups[1].GroupSqlInsert);
            Assert.Equal("3|2.5000", Row("SELECT CustomerId, Amount FROM Orders WHERE Item = 'Pen'"));
        }

        [Fact]
        public void SaveWithDependantsInsertsParentAndChildTogether()
        {
            CustomerForm(true);
            // Ord is made dependent on Cust through "CustomerId=", so SaveDependancies on an Ord
            // button inserts the customer and an order tied to that customer's id.
            agent.Groups[1].DependantGroupName = "Cust";
            agent.Groups[1].GroupDependsOnWhat = "CustomerId=";
            var saveAll = new lizardButton { Action = lizardButton.bnAction.SaveDependancies, Agent = agent, ControlGroup = "Ord" };
            // A plain Save first fills the group's insert; Save+Dependants must still build its own.
            Click(bNew);
            teName.Text = "Ida";
            cbCategory.SelectedIndex = 1;
            Click(bSave);
            Assert.Equal(1, (int)Lizard.Scalar("SELECT COUNT(*) FROM Customers WHERE Name = 'Ida'"));
            teName.Text = "Hal";
            cbCategory.SelectedIndex = 0;
            teItem.Text = "Ink";
            teAmount.Text = "4";
            Click(saveAll);

            Assert.Equal("Ink|Hal", Row("SELECT Item, Customers.Name FROM Orders JOIN Customers ON Orders.CustomerId = Customers.CustomerId WHERE Item = 'Ink'"));
            teName.Text = "Alice";
            // Alice already exists, so the dependency insert is refused and returns false.
            Assert.False(agent.InsertForDependancies("Cust"));
            global.error = false;
        }

        static string Row(string sql)
        {
            // Reads only the first row through a fresh source, joining each column's text with
            // '|', and terminates the source so no reader stays open.
            var source = Lizard.Source();
            var command = source.newCommand(source.ServerSource, sql);
            source.ExecuteReader(command);
            source.read();
            var values = new string[source.Reader.FieldCount];
            for (int i = 0; i < values.Length; i++)
                values[i] = source.Reader[i].ToString();
            source.terminate();
            return string.Join("|", values);
        }
    }
}
