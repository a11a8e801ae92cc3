/*
 * Tests the single controls, the designer-time helpers and the static helpers one at a time, each
 * test building its control from scratch over the seeded Customers, Categories and Orders tables.
 * A control is usually given a source, connected and filled through Execute, LoadData or
 * FillControl, and then its items, selection and record ids are checked. Property-grid lists are
 * read through TypeDescriptor and each property's TypeConverter by the Values helper, and the
 * statement editor is run against the two small designer classes at the end, Context and
 * EditorService, which record what the editor shows and type a reply.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;

namespace LizardControls.Tests
{
    public class ControlTests
    {
        [Fact]
        public void TextBoxFillsFromItsColumnWithNullabilityAndRecordId()
        {
            var text = new lizardTextBox { SqlDataSource = Lizard.Source(), TableName = "Customers", RecordIdFieldName = "CustomerId" };
            // Setting FieldName reads the column's nullability, and Name does not allow null.
            text.FieldName = "Name";
            Assert.False(text.AllowNull);

            text.Execute(true);
            // Execute(true) fills the box with the first row's Name, Alice, and keeps its record
            // id, 1.
            Assert.Equal("Alice", text.Text);
            Assert.Equal(1, text.RecordId());

            // Without a source Connect refuses and stays false.
            text.SqlDataSource = null;
            text.Connect = true;
            Assert.False(text.Connect);
        }

        [Fact]
        public void ComboBoxFillsFromATableWithRecordIds()
        {
            var combo = new lizardComboBox { SqlDataSource = Lizard.Source(), TableName = "Customers", RecordIdFieldName = "CustomerId", FieldName = "Name" };
            Lizard.Form(combo);
            combo.Execute(true);

            Assert.Equal(new object[] { "Alice", "Bob", "Carol" }, new object[] { combo.Items[0], combo.Items[1], combo.Items[2] });
            combo.SelectedIndex = 1;
            // SelectedRecordId maps the selected index to its record id; CurrentRecord goes the
            // other way, record 3 to index 2, and gives -1 for an id not listed.
            Assert.Equal(2, combo.SelectedRecordId());
            Assert.Equal(2, combo.CurrentRecord(3));
            Assert.Equal(-1, combo.CurrentRecord(99));
        }

        [Fact]
        public void LookUpComboBoxFillsFromItsLinkTable()
        {
            var combo = new lizardComboBox { SqlDataSource = Lizard.Source(), IsLookUp = true, LinkTableField = "Name", LinkTableFieldIdName = "CategoryId" };
            combo.Connect = true;
            combo.LinkTable = "Categories";
            // The list fills when FillControl is set, after the combo is connected and given its
            // LinkTable.
            combo.FillControl = true;

            Assert.Equal("Retail", combo.Items[0]);
            // With a null context the link-field converter offers "(none)" followed by the
            // Categories columns.
            Assert.Equal(new[] { "(none)", "CategoryId", "Name" }, System.Linq.Enumerable.Cast<string>(new SourceTypePropertyGridLinkFieldEditor.FieldConverter().GetStandardValues(null)));
            // setItemValue selects by record id, so id 2 shows Trade.
            combo.setItemValue("2");
            Assert.Equal("Trade", combo.Text);
        }

        [Fact]
        public void ComboBoxLoadsFromAStatementAndTakesItsNames()
        {
            var combo = new lizardComboBox { SqlDataSource = Lizard.Source() };
            // The names come from the statement, lower-cased: the first column is the record id,
            // the second the shown field, the FROM table the table. City is NULL for customer 2,
            // so only Leeds and York are listed.
            combo.LoadData("SELECT CustomerId, City FROM Customers WHERE CustomerId < 4 AND City IS NOT NULL ORDER BY City");

            Assert.Equal("customerid", combo.RecordIdFieldName);
            Assert.Equal("city", combo.FieldName);
            Assert.Equal("customers", combo.TableName);
            Assert.Equal(new object[] { "Leeds", "York" }, new object[] { combo.Items[0], combo.Items[1] });

            // With three columns the second, Name, is still taken as the field.
            combo.LoadData("SELECT CustomerId, Name, City FROM Customers");
            Assert.Equal("name", combo.FieldName);
            Assert.Equal("customers", combo.TableName);
            Assert.Equal("Alice", combo.Items[0]);
        }

        [Fact]
        public void NextRecordIdMovesThroughTheListAndStopsAtItsEnds()
        {
            var combo = new lizardComboBox { SqlDataSource = Lizard.Source() };
            // Ordered by name the list is Alice 1, Bob 2, Carol 3; stepping back from the first or
            // on from the last returns the same id, and 99 gives -1.
            combo.LoadData("SELECT CustomerId, Name FROM Customers WHERE CustomerId < 4 ORDER BY Name");

            Assert.Equal(2, combo.NextRecordId(1, true));
            Assert.Equal(1, combo.NextRecordId(2, false));
            Assert.Equal(1, combo.NextRecordId(1, false));
            Assert.Equal(3, combo.NextRecordId(3, true));
            Assert.Equal(2, combo.NextRecordId(0, true));
            Assert.Equal(3, combo.NextRecordId(0, false));
            Assert.Equal(-1, combo.NextRecordId(99, true));

            // With Bob left out, asking from his id 2 still moves on to Carol's 3.
            combo.LoadData("SELECT CustomerId, Name FROM Customers WHERE CustomerId IN (1, 3) ORDER BY Name");
            Assert.Equal(3, combo.NextRecordId(2, true));
        }

        [Fact]
        public void TypingCompletesFromTheList()
        {
            var combo = new lizardComboBox { SqlDataSource = Lizard.Source(), FollowKeyPress = true };
            Lizard.Form(combo);
            combo.LoadData("SELECT CustomerId, Name FROM Customers ORDER BY Name");
            combo.Text = "";

            // With FollowKeyPress the key press completes the text from the list and selects the
            // item it matched.
            Lizard.Raise(combo, "OnKeyPress", new KeyPressEventArgs('C'));
            Assert.Equal("Carol", combo.Text);
            Assert.Equal(2, combo.SelectedIndex);
        }

        [Fact]
        public void MouseSelectionRaisesTheRecordGroupAndIndex()
        {
            var combo = new lizardComboBox { SqlDataSource = Lizard.Source(), ControlGroup = "Cust" };
            combo.LoadData("SELECT CustomerId, Name FROM Customers ORDER BY Name");
            lizardArgs raised = null;
            combo.Selected_IndexChanged += (s, e) => raised = e;

            // The mouse-down is remembered and reported with the next index change, which carries
            // Carol's id 3, the combo's group and index 2.
            Lizard.Raise(combo, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            combo.SelectedIndex = 2;
            Assert.True(raised.MouseDown);
            Assert.Equal(MouseButtons.Left, raised.Button);
            Assert.Equal(new object[] { 3, "Cust", 2 }, new object[] { raised.RecordID, raised.Group, raised.Index });
        }

        [Fact]
        public void ListBoxFillsWithRecordIds()
        {
            var list = new lizardListBox { SqlDataSource = Lizard.Source(), TableName = "Categories", RecordIdFieldName = "CategoryId", FieldName = "Name" };
            Lizard.Form(list);
            list.Execute(true);

            Assert.Equal("Retail", list.Items[0]);
            // Index 1 is Trade, whose id is 2.
            list.SelectedIndex = 1;
            Assert.Equal(2, list.SelectedRecordId());

            list.SqlDataSource = null;
            list.Connect = true;
            Assert.False(list.Connect);
        }

        [Fact]
        public void CheckBoxReadsABitColumn()
        {
            var check = new lizardCheckBox { SqlDataSource = Lizard.Source(), TableName = "Customers", RecordIdFieldName = "CustomerId", FieldName = "Active" };
            check.Connect = true;
            check.FillControl = true;
            check.LoadData();
            Assert.False(check.Checked);

            // Customer 1 is active, so a statement limited to that row checks the box.
            check.SqlDataSource.SqlStatement = "SELECT CustomerId, Active FROM Customers WHERE CustomerId = 1";
            check.LoadData();
            Assert.True(check.Checked);

            // A NULL leaves the box unchecked; a number checks it when it is 1.
            check.SqlDataSource.SqlStatement = "SELECT CustomerId, City AS Active FROM Customers WHERE CustomerId = 2";
            check.LoadData();
            Assert.False(check.Checked);
            check.SqlDataSource.SqlStatement = "SELECT CustomerId, CategoryId AS Active FROM Customers WHERE CustomerId = 1";
            check.LoadData();
            Assert.True(check.Checked);
        }

        [Fact]
        public void DatePickerConnectsOnlyWithASource()
        {
            var date = new lizardDatePicker { SqlDataSource = new lizardSQLSource { ServerSource = Lizard.Server() } };
            // Before sqlConnect is set, Connect shows a question, answered No here; once it is
            // set, Connect loads the table values.
            Lizard.Answering(DialogResult.No, () => date.Connect = true);
            date.SqlDataSource.sqlConnect = true;
            date.Connect = true;
            Assert.True(date.gotTableValues);

            date.SqlDataSource = null;
            date.Connect = true;
            Assert.False(date.Connect);
        }

        [Fact]
        public void LabelTakesItsCaptionFromItsControlAndFlashes()
        {
            var text = new lizardTextBox { Name = "teFirstName" };
            var label = new lizardLabel { WarningTextColor = System.Drawing.Color.Red, ForeColor = System.Drawing.Color.Black };
            // ChildOf links the label both ways and captions it from the control's name,
            // teFirstName giving First Name.
            label.ChildOf = text;
            Assert.Equal("First Name", label.Text);
            Assert.Same(label, text.ControlLabel);

            // Flash swaps ForeColor to WarningTextColor and back; a second Flash true does not
            // overwrite the saved colour, so Black is restored.
            label.Flash = true;
            Assert.Equal(System.Drawing.Color.Red, label.ForeColor);
            label.Flash = false;
            Assert.Equal(System.Drawing.Color.Black, label.ForeColor);
            Assert.True(label.Visible);
            label.Flash = true;
            label.Flash = true;
            label.Flash = false;
            Assert.Equal(System.Drawing.Color.Black, label.ForeColor);
        }

        [Fact]
        public void ComboPanelLoadsOnDemandBesideItsCloseButton()
        {
            var panel = new lizardComboPanel();
            panel.Combo_Box.SqlDataSource = Lizard.Source();
            panel.Combo_Box.SqlDataSource.SqlStatement = "SELECT CategoryId, Name FROM Categories ORDER BY Name";
            panel.Combo_Box.FieldName = "Name";
            panel.Combo_Box.RecordIdFieldName = "CategoryId";
            // Setting LoadCombo fills the inner combo from its source's statement.
            panel.LoadCombo = true;
            Assert.Equal("Retail", panel.Combo_Box.Items[0]);

            // The close button takes the left edge, the combo starts at its width, and the panel
            // widens to hold both.
            panel.ShowCloseButton = true;
            Assert.Equal(panel.Btn.Width, panel.Combo_Box.Left);
            Assert.Equal(panel.Btn.Width + panel.Combo_Box.Width, panel.Width);
        }

        [Fact]
        public void NodeInfoSerializesAndReadsBack()
        {
            var node = new NodeInfo { Name = "n", RecordId = 7, TableName = "Customers", NodeText = "Alice", SqlString = new[] { "a", "b" }, Obj = 3, FieldName = "Name", FieldType = "varchar", FieldLength = 50 };
            var stream = new MemoryStream();
            // A BinaryFormatter round trip; every field, including the string array, must come
            // back.
            new BinaryFormatter().Serialize(stream, node);
            stream.Position = 0;
            var back = (NodeInfo)new BinaryFormatter().Deserialize(stream);

            Assert.Equal(new object[] { "n", 7, "Customers", "Alice", "b", 3, "Name", "varchar", 50 },
                new object[] { back.Name, back.RecordId, back.TableName, back.NodeText, back.SqlString[1], back.Obj, back.FieldName, back.FieldType, back.FieldLength });
        }

        [Fact]
        public void HelpersMakePrettyNamesTextAndQuotes()
        {
            // prettyName drops the lowercase prefix and splits at capitals, leaving an
            // all-lowercase name as it is; PrettyText capitalises each word. checkSingleQuote
            // doubles quotes inside but keeps a pair that wraps the whole text.
            Assert.Equal("First Name", common.prettyName("txtFirstName"));
            Assert.Equal("lower", common.prettyName("lower"));
            Assert.Equal(" First Name", common.prettyName("txtFirstName", 3));
            Assert.Equal("Hello World", common.PrettyText("HELLO WORLD"));
            Assert.Equal("A", common.PrettyText("a"));
            Assert.Equal("it''s", common.checkSingleQuote("it's"));
            Assert.Equal("'it''s'", common.checkSingleQuote("'it's'"));
            Assert.Equal("'a'", common.checkSingleQuote("'a'"));
            Assert.Equal(new object[] { "a", "b" }, common.getValues((object)"a,b", ","));
            Assert.Empty(common.getValues((object)"", ","));
        }

        [Fact]
        public void SettingsChecksNameEachMissingSetting()
        {
            var server = new lizardServer { SqlConnectionString = "" };
            var source = new lizardSQLSource();
            bool ok = true;
            // sqlErrors shows one message per missing setting, each prefixed with the caller's
            // name, and returns false.
            var messages = Lizard.Answering(DialogResult.OK, () => ok = common.sqlErrors(server, source, "grid"));
            Assert.False(ok);
            Assert.Equal(new[] { "grid: Connection string not set", "grid: Database Name not set", "grid: SQL Statement not set" }, messages);

            var combo = new lizardComboBox { FieldName = "", RecordIdFieldName = "" };
            // A combo with empty field and record-id names fails with three messages, while a new
            // text box passes.
            messages = Lizard.Answering(DialogResult.OK, () => ok = common.dataControlError(combo, "cb"));
            Assert.False(ok);
            Assert.Equal(3, messages.Count);
            Assert.True(common.dataControlError(new lizardTextBox(), "te"));
        }

        [Fact]
        public void PropertyGridsOfferServersInstancesCatalogsTablesAndFields()
        {
            // Connecting the text box with TableName Orders gives the FieldName converter the
            // Orders columns, such as Amount.
            var text = new lizardTextBox { SqlDataSource = Lizard.Source() };
            text.Connect = true;
            text.TableName = "Orders";
            var server = TypeDescriptor.GetProperties(typeof(lizardServer));
            var box = TypeDescriptor.GetProperties(typeof(lizardTextBox));

            // Each server property's converter lists what the server offers: host names, instances
            // and catalogs.
            Assert.Contains("localhost", Values(server["ServerName"]));
            Assert.Contains("LIZARD", Values(server["InstanceName"]));
            Assert.Contains("Lizard", Values(server["InitialCatalog"]));
            Assert.Contains("Customers", Values(box["TableName"]));
            Assert.Contains("Amount", Values(box["FieldName"]));
            Assert.Contains("Amount", Values(TypeDescriptor.GetProperties(new SourceTypePropertyGridTableFieldEditor.FieldsValues())["FieldNames"]));

            // Naming the same server again loads its catalogs again.
            Lizard.Server().ServerName = "localhost";
            Assert.Contains("Lizard", Values(server["InitialCatalog"]));
            Assert.Contains("Lizard", Values(TypeDescriptor.GetProperties(new SourceTypePropertyGridDBEditor.DataBasesValues())["DbValues"]));
        }

        [Fact]
        public void TextEditorReturnsWhatWasTyped()
        {
            var property = TypeDescriptor.GetProperties(typeof(lizardSQLSource))["SqlStatement"];
            var editor = (System.Drawing.Design.UITypeEditor)property.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            var service = new EditorService();

            // EditorService types SELECT 2 into the dialog's text box, so the editor returns it;
            // the dialog caption is the property name and the box first shows the old value.
            Assert.Equal("SELECT 2", editor.EditValue(new Context(property), service, "SELECT 1"));
            Assert.Equal("SqlStatement", service.Caption);
            Assert.Equal("SELECT 1", service.Shown);
        }

        [Fact]
        public void EveryControlGetsARunTimeLicence()
        {
            // A control type gets a RunTimeLicence keyed by the type's GUID, and new controls
            // report canDesign false.
            var licence = new lizardLicenceProvider().GetLicense(LicenseManager.CurrentContext, typeof(lizardTreeView), null, true);
            Assert.IsType<RunTimeLicence>(licence);
            Assert.Equal(typeof(lizardTreeView).GUID.ToString(), licence.LicenseKey);
            Assert.False(new lizardDataGridView().canDesign);
            Assert.False(new lizardButton().canDesign);
        }

        static string[] Values(PropertyDescriptor property)
        {
            // Reads a property's standard values through its TypeConverter, with no context.
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<string>(property.Converter.GetStandardValues()));
        }

        /// <summary>
        /// The least ITypeDescriptorContext the editor needs: it carries only the
        /// PropertyDescriptor, answers null for container, instance and services, and allows
        /// changes.
        /// </summary>
        class Context : ITypeDescriptorContext
        {
            public Context(PropertyDescriptor property) { PropertyDescriptor = property; }
            public PropertyDescriptor PropertyDescriptor { get; }
            public IContainer Container => null;
            public object Instance => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
            public object GetService(Type serviceType) => null;
        }

        class EditorService : IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
        {
            public string Caption, Shown;
            /// <summary>
            /// Returning itself for any service lets the editor find the
            /// IWindowsFormsEditorService.
            /// </summary>
            public object GetService(Type serviceType) => this;
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
            /// <summary>
            /// Records the dialog's caption and each TextBox's text, then types SELECT 2 into it
            /// and answers OK as if the user accepted.
            /// </summary>
            public DialogResult ShowDialog(Form dialog)
            {
                Caption = dialog.Text;
                foreach (Control c in dialog.Controls)
                    if (c is TextBox)
                    {
                        Shown = c.Text;
                        c.Text = "SELECT 2";
                    }
                return DialogResult.OK;
            }
        }
    }
}
