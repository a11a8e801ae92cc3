/*
 * Checks the grid and tree controls against the Lizard catalog. Each test builds a control on a
 * source from Lizard.Source and usually puts it on a shown form. It then loads the control from
 * field lists or from a statement and asserts on the cells, colors, widths, record ids and nodes
 * the control built. The Cells helper turns one grid row into an array so that a whole row is
 * compared in one assertion.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace LizardControls.Tests
{
    public class GridTreeTests
    {
        [Fact]
        public void GridLoadsItsFieldsWithLookUpsTotalsBandsAndWidths()
        {
            // The CustomerId entry in FieldList is replaced by the Name of the Customers row with
            // the same CustomerId, which is why column 1 is headed Name. The text after the
            // semicolon in TotalFields matches the two-decimal form of the totals row.
            var grid = new lizardDataGridView { SqlDataSource = Lizard.Source(), TableName = "Orders", RecordIdFieldName = "OrderId", WantRecordId = true,
                FieldList = "Orders.Item,Orders.CustomerId,Orders.Amount", LookUpFields = "Orders.CustomerId,Customers.CustomerId:Name",
                TotalFields = "Orders.Amount;(0.00)", SwitchRowColors = true, DefaultRowColor = Color.White, AltRowColor = Color.Yellow, ColWidths = "90,80,70" };
            Lizard.Form(grid);
            // The where clause and order go in as separate arguments. With OrderId < 4, three
            // orders load in id order, so rows 0 to 2 hold data and row 3 is the added totals row.
            grid.Fill(true, "Orders.OrderId < 4", "Orders.OrderId");

            Assert.Equal(new object[] { "Lamp", "Alice", "12.50" }, Cells(grid, 0));
            Assert.Equal(new object[] { "Chair", "Bob", "40.00" }, Cells(grid, 2));
            // The totals row leaves the first column empty, puts its label in the look-up column
            // and sums the amounts: 12.50 + 80.00 + 40.00 = 132.50.
            Assert.Equal(new object[] { "", "Total:", "132.50" }, Cells(grid, 3));
            // With SwitchRowColors set, row 0 takes AltRowColor and row 1 takes DefaultRowColor.
            Assert.Equal(Color.Yellow, grid.Rows[0].Cells[0].Style.BackColor);
            Assert.Equal(Color.White, grid.Rows[1].Cells[0].Style.BackColor);
            // ColWidths is applied in column order, so its first and third entries land on columns
            // 0 and 2.
            Assert.Equal(new[] { 90, 70 }, new[] { grid.Columns[0].Width, grid.Columns[2].Width });
            Assert.Equal("Name", grid.Columns[1].HeaderText);
            // GetRecordId returns the RecordIdFieldName value of a row. Row 2 is the third order,
            // so it gives id 3; a row index past the four rows gives -1.
            Assert.Equal(3, grid.GetRecordId(2));
            Assert.Equal(-1, grid.GetRecordId(7));
        }

        [Fact]
        public void GridLoadsFromAStatement()
        {
            var grid = new lizardDataGridView { SqlDataSource = Lizard.Source() };
            Lizard.Form(grid);
            // LoadData parses the statement and stores the table and the where conditions in lower
            // case, without the WHERE and ORDER BY keywords.
            grid.LoadData("SELECT CustomerId, Name, City FROM Customers WHERE CustomerId < 4 AND Active = 1 ORDER BY Name");

            Assert.Equal("customers", grid.TableName);
            Assert.Equal("customerid < 4 and active = 1", grid.WherePart);
            // Cells returns two values for three selected columns, so the leading CustomerId
            // column is not among the grid's columns. The rows follow the ORDER BY on Name.
            Assert.Equal(new object[] { "Alice", "Leeds" }, Cells(grid, 0));
            Assert.Equal(new object[] { "Carol", "York" }, Cells(grid, 1));
        }

        [Fact]
        public void GridLoadsStatementsOfAnyShapeAndColumnsOfEachType()
        {
            var grid = new lizardDataGridView { SqlDataSource = Lizard.Source() };
            Lizard.Form(grid);
            // A statement with no WHERE or ORDER BY still yields its table name.
            grid.LoadData("SELECT Name FROM Customers");
            Assert.Equal("customers", grid.TableName);
            Assert.Equal("Alice", grid.Rows[0].Cells[0].Value);

            // Fewer widths than columns; a smallint and a NULL money column.
            grid = new lizardDataGridView { SqlDataSource = Lizard.Source(), ColWidths = "90" };
            Lizard.Form(grid);
            grid.LoadData("SELECT OrderId, Item, Qty, Amount FROM Orders WHERE OrderId = 4");
            // OrderId again takes no grid column. The smallint Qty shows as the text "2" and the
            // NULL Amount as an empty string.
            Assert.Equal(new object[] { "Vase", "2", "" }, Cells(grid, 0));
            // Only one width is given, so only column 0 gets it, and the missing entries raise no
            // error.
            Assert.Equal(90, grid.Columns[0].Width);

            // A bit column named with its table.
            grid = new lizardDataGridView { SqlDataSource = Lizard.Source(), TableName = "Customers", FieldList = "Customers.Name,Customers.Active" };
            Lizard.Form(grid);
            grid.Fill(true, "Customers.CustomerId = 1", "");
            // The bit column reads back as the text True.
            Assert.Equal(new object[] { "Alice", "True" }, Cells(grid, 0));
        }

        /// <summary>
        /// The array is sized by ColumnCount, so it reads every grid column of the given row.
        /// </summary>
        static object[] Cells(DataGridView grid, int row)
        {
            var cells = new object[grid.ColumnCount];
            for (int i = 0; i < cells.Length; i++)
                cells[i] = grid.Rows[row].Cells[i].Value;
            return cells;
        }

        [Fact]
        public void TreePopulatesFromStatementsUnderItsRoot()
        {
            var tree = new lizardTreeView { SqlDataSource = Lizard.Source() };
            Lizard.Form(tree);
            tree.SqlDataSource.SqlStatement = "SELECT Customers.CustomerId, Customers.Name FROM Customers WHERE CustomerId < 4 ORDER BY Name";
            // Execute(true) runs the statement held in SqlDataSource. It hangs one node per row
            // under a root titled Home, and each node is keyed by the first column.
            tree.Execute(true);

            var root = tree.Nodes[0];
            Assert.Equal("Home", root.Text);
            Assert.Equal(new[] { "Alice", "Bob", "Carol" }, new[] { root.Nodes[0].Text, root.Nodes[1].Text, root.Nodes[2].Text });
            // The second customer in name order has CustomerId 2, which becomes that node's record
            // id.
            Assert.Equal(2, tree.GetRecordId(root.Nodes[1]));

            // The @id parameter takes the record id of the given node, 1 here, so that customer's
            // orders below OrderId 4 become its children. Each node's text joins the columns after
            // the first with the separator, and money shows with four decimals.
            Assert.True(tree.PopulateTree(root.Nodes[0], "SELECT OrderId, Item, Amount FROM Orders WHERE CustomerId = @id AND OrderId < 4 ORDER BY OrderId", ", ", true, global.lizardTypes.none));
            Assert.Equal(new[] { "Lamp, 12.5000", "Desk, 80.0000" }, new[] { root.Nodes[0].Nodes[0].Text, root.Nodes[0].Nodes[1].Text });
            Assert.Equal(2, tree.GetRecordId(root.Nodes[0].Nodes[1]));

            // AddNode appends a child that carries the given object type and record id.
            var added = tree.AddNode((lizardTreeNode)root, "New", global.lizardTypes.lizardListBox, 9);
            Assert.Equal(9, tree.GetRecordId(added));
            Assert.Equal(global.lizardTypes.lizardListBox, added.ObjectType);

            // A record id that no row holds highlights nothing.
            tree.PopulateTree(99, global.lizardTypes.none);
            // The root still holds its three children afterwards.
            Assert.Equal(3, tree.Nodes[0].Nodes.Count);
            // The statement overload replaces the root's children with the two customers whose ids
            // are below 3.
            Assert.True(tree.PopulateTree("SELECT DISTINCT CustomerId, Name FROM Customers WHERE CustomerId < 3 ORDER BY Name", global.lizardTypes.none));
            Assert.Equal("Bob", tree.Nodes[0].Nodes[1].Text);
        }

        [Fact]
        public void TreeShowsTheCatalogsTablesAndColumns()
        {
            var tree = new lizardTreeView { SqlDataSource = Lizard.Source() };
            // LoadTablesFieldDefs needs no form. It builds a root named after the catalog, one
            // node per table in name order, one node per column, and under each column its type
            // and length.
            tree.LoadTablesFieldDefs();

            var root = tree.Nodes[0];
            Assert.Equal("Lizard", root.Text);
            Assert.Equal(new[] { "Categories", "Customers", "Orders" }, new[] { root.Nodes[0].Text, root.Nodes[1].Text, root.Nodes[2].Text });
            var name = root.Nodes[1].Nodes[1];
            Assert.Equal(new[] { "Name", "Type: varchar", "Length: 50" }, new[] { name.Text, name.Nodes[0].Text, name.Nodes[1].Text });
        }

        [Fact]
        public void TreePopsAGridOrComboPanelOverANode()
        {
            var tree = new lizardTreeView { SqlDataSource = Lizard.Source() };
            Lizard.Form(tree);
            tree.PopulateTree("SELECT CustomerId, Name FROM Customers WHERE CustomerId < 4 ORDER BY Name", global.lizardTypes.none);
            var node = (lizardTreeNode)tree.Nodes[0].Nodes[0];

            // ShowNodeObject builds a control of the requested type for the node, on a form titled
            // with the caption. It records the node, so GetNodeObject returns that same node.
            var grid = tree.ShowNodeObject(tree.SqlDataSource, node, global.lizardTypes.lizardDataGrid, "Orders");
            Assert.IsType<lizardDataGridView>(grid);
            Assert.Same(node, tree.GetNodeObject(node));
            Assert.Equal("Orders", ((Control)grid).FindForm().Text);

            // A null caption is accepted, and the combo panel comes with a close button.
            var panel = tree.ShowNodeObject(tree.SqlDataSource, tree.Nodes[0].Nodes[1], global.lizardTypes.lizardComboPanel, null);
            Assert.IsType<lizardComboPanel>(panel);
            Assert.True(((lizardComboPanel)panel).ShowCloseButton);
            Assert.IsType<lizardTreeView>(tree.ShowNodeObject(tree.SqlDataSource, tree.Nodes[0].Nodes[1], global.lizardTypes.lizardTreeView, "Tree"));

            // Closing the panel frees its node at once.
            Lizard.Raise(((lizardComboPanel)panel).Btn, "OnClick", System.EventArgs.Empty);
            // ObjectNodeLoaded marks a node that holds a shown object, and clicking the panel's
            // button clears it.
            Assert.False(((lizardTreeNode)tree.Nodes[0].Nodes[1]).ObjectNodeLoaded);
        }
    }
}
