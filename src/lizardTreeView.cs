/*
 * Extends the WinForms TreeView to fill itself from SQL queries run through lizardSQLSource
 * objects, giving each result row a child node whose first column becomes the node's record id. It
 * can also build a schema tree of user tables, their columns and each column's type and length
 * from the SQL Server system catalog. A node click stores the node's position, and the show
 * methods use it to place popup forms or a combo panel beside that node. Each popup form is
 * recorded in the nodeObject array and removed when its form is disposed. panelCount counts open
 * combo panels, so a new panel opens only while none is open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace LizardControls
{
	[ToolboxBitmap(@"C:\Dev\myControls\Resources\treeview.bmp"), Serializable, LicenseProvider(typeof(lizardLicenceProvider))]
	public class lizardTreeView : System.Windows.Forms.TreeView
	{
		/// <summary>
		/// Grows by one entry per popup through the internal SetNodeObject and is rebuilt smaller
		/// by DeleteNodeObject, so an index returned by SetNodeObject stays valid only until the
		/// next delete.
		/// </summary>
		private nodeObjects[] nodeObject = new nodeObjects[] {};
		private PictureBox img = new System.Windows.Forms.PictureBox();
		private System.ComponentModel.License license = null;
		/// <summary>
		/// Set in the constructor from the class name of the validated license; any other license
		/// class leaves it false.
		/// </summary>
		internal bool canDesign = false;
		private bool _wantRecordId = true;
		private string _rootName = "Home";
		/// <summary>
		/// frm_Disposed passes this handle to DeleteNodeObject; this class reads it but never
		/// assigns it.
		/// </summary>
		internal IntPtr handleDestroyed;
		/// <summary>
		/// Offset of the last clicked node inside this control; show methods add it to the
		/// control's Left and Top to place popups.
		/// </summary>
		private int nodeY = 0;
		private int nodeX = 0;
		private bool _connect = false;
		private string _prettyName = null;

		private lizardSQLSource sq;
		private lizardSQLSource _sqlR;
		private lizardLabel lb = null;

		/// <summary>
		/// -1 means no row is highlighted; set by PopulateTree(int, type) and kept for later full
		/// populates.
		/// </summary>
		private int selectedRecordId = -1;
		private string populateTreeSql = null;
		/// <summary>
		/// Outcome of the last Connect prompts; it keeps its previous value when no prompt is
		/// shown.
		/// </summary>
		private bool success = true;

		private lizardTreeNode objectNode;
		private lizardTreeNode lastNode;
		private lizardTreeNode selectedNode;
		
		private global lizardType = new global();
		private lizardComboPanel p;
		/// <summary>
		/// Number of open combo panels; ShowNodeObject opens a panel only at zero and resets a
		/// negative count to zero.
		/// </summary>
		private int panelCount = 0;
		private lizardFrm frm;
		private DialogResult result;

		/// <summary>
		/// One open popup: the node it belongs to, its kind, and the form and window handle used to
		/// find and remove it.
		/// </summary>
		private struct nodeObjects
		{
			public lizardTreeNode node;
			public global.lizardTypes type;
			internal IntPtr hWnd;
			internal System.Windows.Forms.Form frm;
		}

		public lizardTreeView()
		{
			InitializeComponent();
			// LicenseManager.Validate throws a LicenseException when no valid license is granted,
			// so construction fails without one.
			license = LicenseManager.Validate(typeof(lizardTreeView), this);

			if (license.GetType().Name == "RunTimeLicence") canDesign = false;
			if (license.GetType().Name == "DesignTimeLicence") canDesign = true;			

			this.NodeMouseClick +=new TreeNodeMouseClickEventHandler(lizardTreeView_NodeMouseClick);
		}

		~lizardTreeView()
		{
			base.Dispose(false);
		}

		/// <summary>
		/// Handles both left and right clicks: records the clicked node and its position, and
		/// closes an open combo panel when the click lands on a different node.
		/// </summary>
		private void lizardTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if((e.Button == MouseButtons.Right) || (e.Button == MouseButtons.Left))
			{
				if(e.Node is lizardTreeNode)
				{
					objectNode = (lizardTreeNode) e.Node;
					
					// Places popups a quarter of a row below the node's top and 10 px in, e.g.
					// Bounds Y 40 and height 16 give nodeY 44.
					nodeY = e.Node.Bounds.Location.Y + (e.Node.Bounds.Height / 4);
					nodeX = e.Node.Bounds.Location.X + 10;

					// b_Click closes the open panel and Btn_Click lowers panelCount, so a panel
					// never stays open beside a node other than its own.
					if(objectNode != lastNode)
						if ( panelCount != 0 )
						{
							p.b_Click(this, null);
							Btn_Click(this, null);
						}
				}
			}

			// The node that owned a panel loses its ObjectNodeLoaded flag and the count drops
			// again; ShowNodeObject resets the count if it goes below zero.
			if(lastNode != null && objectNode != lastNode && lastNode.ObjectNodeLoaded == true)
			{ 
				lastNode.ObjectNodeLoaded = false;				
				panelCount--;
			}

			// objectNode also changes inside PopulateTree, so lastNode follows the last node
			// touched by either path.
			lastNode = objectNode;
		}

		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("true, gets table and field names to choose from, must have SqlDataSource set..."), Category ("Lizards")]
		internal bool Connect
		{
			get {return _connect;}
			// Without a SqlDataSource the value is forced back to false. Otherwise the user is
			// asked to activate the server and then the connection, and the tree is filled only
			// when both answers allow it.
			set
			{
				_connect = value;

				if (this.SqlDataSource == null)
				{
					_connect = false;
					return;
				}

				if (this != null)
				{
					if(this.SqlDataSource.ServerSource.Connect == false)
					{
						string prompt = SqlDataSource.ServerSource.GetType().Name + ": ";
						prompt += "Property for " + this.SqlDataSource.GetType().Name + ": ";
						prompt += " Connect is False, activate Y/N?";

						this.result = MessageBox.Show(prompt, "Database Server Not Activated", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						if(result == DialogResult.Yes)
						{
							SqlDataSource.ServerSource.Connect = true;
							this.success = true;
						}
						else
							this.success = false;				
					}

					if(this.SqlDataSource.sqlConnect == false)
					{
						string prompt = this.SqlDataSource.GetType().Name + ": ";
						prompt += "Property SqlConnect is False, connect Y/N?";

						this.result = MessageBox.Show(prompt, "Database Connect", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						if(result == DialogResult.Yes)
						{
							this.SqlDataSource.sqlConnect = true;
							this.success = true;
						}
						else
							this.success = false;				
					}

					// A refused prompt or a false value empties the tree instead of populating it.
					if(this.success && _connect == true)
						PopulateTree(SqlDataSource.SqlStatement, global.lizardTypes.none);
					else
						this.Nodes.Clear();
				}
			}
		}

		private void setServer()
		{}

		[Category ("Lizards"), Description("The lizardSqlSource associated with this control, this will be used to get data from the selected database...")]
		public lizardSQLSource SqlDataSource
		{
			get {return sq;}
			set{sq = value;}
		}

		[Category ("Lizards"), Description("A stylized version of the control name, eg. teCustomerName converts to Customer Name, ...")]
		public string PrettyName
		{
			// The value always comes from the control's Name; the setter ignores what is assigned.
			get {return common.prettyName(this.Name);}
			set {_prettyName = common.prettyName(this.Name);}
		}

		[Category ("Lizards"), Description("A Label asssociated with this control, provides visual prompts for the control...")]
		public lizardLabel ControlLabel
		{
			get {return lb;}
			set {lb = value;}
		}
		
		[Category ("Lizards"), Description("true, Stores the record id for use when needed, ...")]
		public bool WantRecordId
		{
			get{return _wantRecordId;}
			set{_wantRecordId = value;}
		}

		[Category ("Lizards"), Description("The text to show at root level, ...")]
		public string RootName
		{
			get{return _rootName;}
			set{_rootName = value;}
		}

		#endregion

		/// <summary>
		/// Rebuilds the tree as catalog, then one node per user table (xtype 'U'), each with one
		/// node per column carrying Type and Length children, in table and column-id order.
		/// </summary>
		public void LoadTablesFieldDefs()
		{
			string tb = "";
			this.Nodes.Clear();
			lizardTreeNode r = new lizardTreeNode();
					
			r.Text = sq.ServerSource.InitialCatalog;
			this.Nodes.Add(r);
			this.SelectedNode = r;

			lizardTreeNode NodeTable = new lizardTreeNode();

			string tableDef = "SELECT table_name=sysobjects.name, ";
			tableDef += "column_name=syscolumns.name, ";
			tableDef += "datatype=systypes.name, ";
			tableDef += "length=syscolumns.length, ";
			tableDef += "allownull=syscolumns.isnullable ";
			tableDef += "FROM sysobjects ";
			tableDef += "JOIN syscolumns ON sysobjects.id = syscolumns.id ";
			tableDef += "JOIN systypes ON syscolumns.xtype=systypes.xtype ";
			tableDef += "WHERE sysobjects.xtype='U' ";
			tableDef += "ORDER BY sysobjects.name,syscolumns.colid"; 

			sq.SqlStatement = tableDef;

			// With sqlConnect false, only the catalog root is left, although SqlStatement has
			// already been replaced.
			if (sq.sqlConnect == false) return;
			
			sq.Command = sq.newCommand(sq.ServerSource, tableDef);

			if(sq.Command == null) return;
			if(sq.ExecuteReader(sq.Command) == false) return;

			string lastTableName = "";
			string rowTableName = "";
			while(sq.read())
			{
				rowTableName = sq.get("table_name");
				
				this.SelectedNode = r;

				// Rows come sorted by table name, so a new table node starts whenever the name
				// changes and later columns attach to it.
				if(lastTableName == "" || lastTableName != rowTableName)
				{
					NodeTable = new lizardTreeNode();
					NodeTable.Node_Table = rowTableName;
					NodeTable.Text = NodeTable.Node_Table;
					r.Nodes.Add(NodeTable);
					lastTableName = NodeTable.Node_Table;
				}

				// tb is never reassigned, so every row adds a column node under the current table
				// node.
				if(tb == "" || tb != sq.get("table_name"))
				{

					this.SelectedNode = NodeTable;

					lizardTreeNode TblNodeFieldDef = new lizardTreeNode();

					TblNodeFieldDef.FieldDef_FieldName = sq.get("column_name");
					TblNodeFieldDef.Text = TblNodeFieldDef.FieldDef_FieldName;
					NodeTable.Nodes.Add(TblNodeFieldDef);

					this.SelectedNode = TblNodeFieldDef;

					lizardTreeNode TblNodeFieldType = new lizardTreeNode();

					TblNodeFieldType.FieldDef_FieldType = sq.get("datatype");
					TblNodeFieldType.Text = "Type: " + TblNodeFieldType.FieldDef_FieldType;
					TblNodeFieldDef.Nodes.Add(TblNodeFieldType);

					lizardTreeNode TblNodeFieldLength = new lizardTreeNode();
					// int.Parse throws a FormatException if the length column is not an integer.
					TblNodeFieldLength.FieldDef_FieldLength = int.Parse(sq.get("length"));
					TblNodeFieldLength.Text = "Length: " + TblNodeFieldLength.FieldDef_FieldLength.ToString();
					TblNodeFieldDef.Nodes.Add(TblNodeFieldLength);
				}

				this.SelectedNode	= r;
			}

			sq.terminate();
		}

		/// <summary>
		/// Loads child rows under one node on demand and returns whether the query gave any rows.
		/// An empty tree first gets a RootName root, which a null node then means.
		/// </summary>
		public bool PopulateTree(TreeNode node, string sql, string delimiter, bool append, global.lizardTypes type)
		{
			lizardTreeNode n;
			lizardTreeNode ftNode = null;

			if(this.Nodes.Count == 0)
			{
				ftNode = new lizardTreeNode();
				ftNode.Text = this.RootName;
				this.Nodes.Add(ftNode);
				this.SelectedNode = ftNode;
			}

			// Lowercases the whole statement, including any literals in it, before it is parsed
			// and sent.
			sql = sql.ToLower();

			if(node == null)
				node = ftNode;

			string tableName = null;
			// Takes the first word after the first "from" as the table name, e.g. "select id, name
			// from staff where x" gives "staff"; it is only used for the datetime lookup.
			if(sql.IndexOf("from") > 0)
			{
				 tableName = sql.Substring(sql.IndexOf("from") + 4);
				tableName = tableName.Trim();

				if(tableName.IndexOf(" ") > 0)
					tableName = tableName.Substring(0, tableName.IndexOf(" "));
			}

			if(node is lizardTreeNode)
			{
				objectNode = (lizardTreeNode) node;
				n = (lizardTreeNode) node;
				// A node already loaded and not flagged Reload is skipped without a query.
				if(n.Loaded == true && n.Reload == false) return false;

				if(n.Reload == true && n.Nodes.Count > 0)
					 n.Nodes.Clear();

				// "@id" is replaced by the node's record id, e.g. id 7 turns "where parent = @id"
				// into "where parent = 7".
				if(sql.IndexOf("@id") > 0)
					sql = sql.Replace("@id", n.Node_RecordId.ToString());					
			}
			else return false;

			if(sql == "")return false;

			bool foundRows = false;
			
			// getFields supplies the column names in select-list order; the first one must hold an
			// integer id.
			string[] fieldName = getFields(sql);

			lizardSQLSource sq1 = new lizardSQLSource();
			sq1.sqlConnect = true;
			sq1.Command = sq1.newCommand(this.SqlDataSource.ServerSource, sql);	
			if(sq1.Command != null)
				if(sq1.ExecuteReader(sq1.Command))
				{
					this.SelectedNode = n;
					while(sq1.read())
					{
						foundRows = true;
						lizardTreeNode fNode = new lizardTreeNode();
						for(int i = 0; i < fieldName.Length; i++)
						{
							if(i == 0)
							{
								// int.Parse throws if the first column is not an integer.
								fNode.Node_RecordId = int.Parse(sq1.get(fieldName[i])); //make the 1st field id field
							}
							else
							{
								// get sqlDateType <fieldName>
								// if datetime then parse( sq.get(fieldName[i]) to DateTime) 
								// and then format using short date

								string fn = sq1.get(fieldName[i]).Trim();

								// Each non-id field of each row runs a catalog query through
								// getDataType; datetime values are shown as short dates in the
								// current culture.
								if (!string.IsNullOrEmpty(tableName) && (string)getDataType(fieldName[i], tableName) == "datetime")
								{
									string s = fn;
									DateTime dt = DateTime.Parse(s);
									s = dt.ToShortDateString();					
									fn = s;
								}

								fNode.Text += fn;
									
								// The delimiter goes only between fields, e.g. id, first, last
								// with ", " gives "Ann, Lee"; without append the same row gives
								// "AnnLee".
								if(append == true && i < fieldName.Length - 1)
									fNode.Text += delimiter;
							}
						}

						fNode.Text.Trim();

						if(type != global.lizardTypes.none)
							fNode.ObjectType = type;

						n.Nodes.Add(fNode);
					}
				}

			// Loaded is set only when children exist, so an empty result is queried again on the
			// next call.
			if(n.Nodes.Count > 0)
				n.Loaded = true;
				
			// Selection moves to the node's parent, which is null for the root.
			this.SelectedNode = n.Parent;
			
			sq1.terminate();

			return foundRows;
		}

		/// <summary>
		/// parent must not be null, since the new node is added straight to its Nodes.
		/// </summary>
		public lizardTreeNode AddNode(lizardTreeNode parent, string NodeText, global.lizardTypes type, int recordId)
		{
			lizardTreeNode node = new lizardTreeNode();
			if(node != null)
			{
				node.Text = NodeText;
				node.ObjectType = type;
				node.Node_RecordId = recordId;
				parent.Nodes.Add(node);
			}

			return node;
		}

		/// <summary>
		/// Returns -1 for null or for a plain TreeNode, matching the no-record value used by
		/// selectedRecordId.
		/// </summary>
		public int GetRecordId(TreeNode node)
		{
			lizardTreeNode n = null;
			int r = -1;
			
			if(node is lizardTreeNode)
			{
				n = (lizardTreeNode) node;
				r = n.Node_RecordId;
			}

			return r;
		}

		/// <summary>
		/// Looks up the system type name of one column of one user table. The helper source is
		/// created once from sq's ServerSource, so sq must be set on the first call and later
		/// changes to it are not picked up.
		/// </summary>
		internal object getDataType(string field, string tableName)
		{
			object dt;
			string sqlstatement = null;

			if(_sqlR == null)
			{
				_sqlR = new lizardSQLSource();
				_sqlR.ServerSource = sq.ServerSource;
				_sqlR.sqlConnect = true;
			}

			string sql = "SELECT table_name=sysobjects.name, ";
			sql += "column_name=syscolumns.name, ";
			sql += "datatype=systypes.name, ";
			sql += "length=syscolumns.length, ";
			sql += "allownull=syscolumns.isnullable ";
			sql += "FROM sysobjects ";
			sql += "JOIN syscolumns ON sysobjects.id = syscolumns.id ";
			sql += "JOIN systypes ON syscolumns.xtype=systypes.xtype ";

			string join = " ORDER BY sysobjects.name,syscolumns.colid";
			string where;
			where = "WHERE sysobjects.name = '" + (tableName ?? "").Replace("'", "''");
			where += "' AND syscolumns.name = '" + (field ?? "").Replace("'", "''");
			where += "' AND sysobjects.xtype='U' ";
			
			sqlstatement = sql + where + join;

			// The caller casts the result to string and compares it with "datetime".
			dt = _sqlR.GetSqlDataType(sqlstatement, _sqlR);

			return dt;
		}
		
		/// <summary>
		/// The stored id makes the matching row be highlighted after the full reload.
		/// </summary>
		public void PopulateTree(int recordId, global.lizardTypes type)
		{
			selectedRecordId = recordId;
			PopulateTree(SqlDataSource.SqlStatement, type);
		}

		public void PopulateTree(global.lizardTypes type)
		{
			PopulateTree(SqlDataSource.SqlStatement, type);
		}

		/// <summary>
		/// Rebuilds the whole tree as a RootName root with one child per row, then expands all
		/// nodes and highlights the row whose id equals selectedRecordId.
		/// </summary>
		public bool PopulateTree(string sql, global.lizardTypes type)
		{
			populateTreeSql = sql;
			bool r = false;
			lizardTreeNode ftNode = null;

			if(this.Nodes.Count != 0)
			{
				this.Nodes.Clear();
			}
					
			ftNode = new lizardTreeNode();
			ftNode.Text = this.RootName;
			this.Nodes.Add(ftNode);
			this.SelectedNode = ftNode;

			string[] fieldName = getFields(sql);
			selectedNode = null;


			lizardSQLSource sq1 = new lizardSQLSource();
			sq1.sqlConnect = true;
			if(SqlDataSource.ServerSource != null)
			{
				// A server with no catalogs that is not connected is connected first, so the query
				// has a live server.
				if(SqlDataSource.ServerSource.Catalogs == null || SqlDataSource.ServerSource.Catalogs.Length == 0)
				{
					if(SqlDataSource.ServerSource.Connected == false)
						SqlDataSource.ServerSource.Connect = true;
				}

				sq1.ServerSource = this.SqlDataSource.ServerSource;
			}

			sq1.Command = sq1.newCommand(sq1.ServerSource, sql);	
	
			if(sq1.Command != null)
				if(sq1.ExecuteReader(sq1.Command))
				{
					this.SelectedNode = ftNode;
					while(sq1.read())
						{
							r = true;
							lizardTreeNode fNode = new lizardTreeNode();
							for(int i = 0; i < fieldName.Length; i++)
							{
								if(i == 0)
								{
									fNode.Node_RecordId = int.Parse(sq1.get(fieldName[i])); //make the 1st field id field
								}
								else
								{
									// Non-id fields are joined with no separator, e.g. "Ann" and
									// "Lee" give "AnnLee".
									fNode.Text += sq1.get(fieldName[i]).Trim();
								}
							}

							if(type != global.lizardTypes.none)
								fNode.ObjectType = type;

							// With duplicate ids the last matching row is the one highlighted.
							if(fNode.Node_RecordId == selectedRecordId)
							{
								selectedNode = fNode;
							}

							ftNode.Nodes.Add(fNode);
						}
				}

			// When the shared error flag is set the error is shown and the tree is neither
			// expanded nor highlighted.
			if(global.error == true)
			{
				global.ShowError();
			}
			else
			{
				this.ExpandAll();
				
				// -1 means no record to highlight, as does an id that no row holds.
				if(selectedRecordId != -1 && selectedNode != null)
				{
					this.SelectedNode = selectedNode;
					this.SelectedNode.ForeColor = Color.Blue;
					this.SelectedNode.EnsureVisible();
					this.SelectedNode.NodeFont = new Font(this.Font, FontStyle.Underline | FontStyle.Italic);
				}
			}

			sq1.terminate();

			return r;
		}

		/// <summary>
		/// Pulls column names from the select list before the first "from", dropping "select", one
		/// "distinct" and any table qualifiers. IndexOf returns -1 when there is no "from", and
		/// Substring then throws.
		/// </summary>
		private string[] getFields(string sql)
		{
			string[] fieldName = new string[]{};

			sql = sql.ToLower();
			
			string temp = sql.Substring(0, sql.IndexOf("from"));
			
			if(temp.IndexOf("select") == 0)
			{
				temp = temp.Replace("select", "");
				temp = temp.Trim();
			}

			if(temp.IndexOf("distinct") >= 0)
				temp = temp.Remove(temp.IndexOf("distinct"), 8).Trim();
				
			// For qualified columns each pass drops text up to the next dot and takes text up to
			// the next comma, e.g. "c.id, c.name" gives [id, name]. Text before each dot is
			// discarded, so unqualified columns in such a list are lost.
			if(temp.IndexOf(".") > 0)
				while(temp.IndexOf(".") > 0)
				{
					temp = temp.Remove(0, temp.IndexOf(".") + 1);

					if(temp != "")
					{
						Array.Resize(ref fieldName, fieldName.Length + 1);
						if(temp.IndexOf(",") > 0)
						{
							fieldName[fieldName.Length - 1] = temp.Substring(0, temp.IndexOf(","));
							temp = temp.Remove(0, temp.IndexOf(",") + 1);
							temp = temp.Trim();
						}
						else
						{
							fieldName[fieldName.Length - 1] = temp;
						}
					}
				}
			else
			{
				// Unqualified lists split on commas, with the remainder added last, e.g. "id,
				// name" gives [id, name].
				while(temp.IndexOf(",") > 0)
				{
					Array.Resize(ref fieldName, fieldName.Length + 1);
					if(temp.IndexOf(",") > 0)
					{
						fieldName[fieldName.Length - 1] = temp.Substring(0, temp.IndexOf(","));
						temp = temp.Remove(0, temp.IndexOf(",") + 1);
						temp = temp.Trim();
					}
					else
					{
						fieldName[fieldName.Length - 1] = temp;
					}
				}
			
				if(temp != "")
				{
					Array.Resize(ref fieldName, fieldName.Length + 1);
					fieldName[fieldName.Length - 1] = temp;
				}
			}
			
			return fieldName;
		}

		public void SetNodeObject(TreeNode node, global.lizardTypes type)
		{
			lizardTreeNode n = null;

			if(node is lizardTreeNode)
			{
				n = (lizardTreeNode) node;
				n.ObjectType = type;
			}
		}

		/// <summary>
		/// Opens the popup named by type next to the last clicked node and returns the new control,
		/// or null when nothing opens.
		/// </summary>
		public object ShowNodeObject(lizardSQLSource source, object node, global.lizardTypes type, string Caption)
		{
			lizardTreeNode n = null;
			object r = null;

			if(panelCount < 0) panelCount = 0;
			
			if(node is lizardTreeNode)
			{
				n = (lizardTreeNode) node;
				if(type == global.lizardTypes.lizardDataGrid)
				{
					r = showDataGrid(source, n, Caption);
					// The cast picks the lizardTreeNode overload, which appends a nodeObject entry
					// without a form instead of only setting ObjectType.
					if(r != null) SetNodeObject((lizardTreeNode)node, global.lizardTypes.lizardDataGrid);
				}

				if(type == global.lizardTypes.lizardTreeView)
				{
					// An existing form for this node is brought to the front rather than opening a
					// second one; r then stays null.
					if(!NodeFrmExists(node))
						r = showTreeView(source, node, Caption);
				}

				if(type == global.lizardTypes.lizardComboPanel)
				{
					if(panelCount == 0)
					{
						r = showComboPanel(source,n, null);
						if(r != null) SetNodeObject((lizardTreeNode)node, global.lizardTypes.lizardComboPanel);
					}
				}

				if(type == global.lizardTypes.lizardListBox)
				{
					r = showListBox(source, n, Caption);
					if(r != null) SetNodeObject((lizardTreeNode)node, global.lizardTypes.lizardListBox);
				}
			}
			return r;
		}

		/// <summary>
		/// Only entries with a form count, and the first match is brought to the front.
		/// </summary>
		private bool NodeFrmExists(object node)
		{
			bool r = false;
			for(int i = 0; i < nodeObject.Length; i++)
				if(this.nodeObject[i].node == (lizardTreeNode)node && nodeObject[i].frm != null)
				{
					nodeObject[i].frm.BringToFront();
					r = true;
					break;
				}

			return r;
		}

		/// <summary>
		/// Returns the node itself when it has an entry, else null, so it works as a membership
		/// test.
		/// </summary>
		public object GetNodeObject(lizardTreeNode node)
		{
			object r = null;
			for(int i = 0; i < nodeObject.Length; i++)
				if(this.nodeObject[i].node == node)
					r = nodeObject[i].node;

			return r;
		}

		/// <summary>
		/// An entry is dropped when either its node or its handle matches. A null node from
		/// frm_Disposed therefore also drops every entry with no node.
		/// </summary>
		internal void DeleteNodeObject(lizardTreeNode node, IntPtr hWnd)
		{
			nodeObjects[] temp = new nodeObjects[] {};
			for(int i = 0; i < this.nodeObject.Length; i++)
			{
				if(this.nodeObject[i].node != node && this.nodeObject[i].hWnd != hWnd)
				{
					Array.Resize(ref temp, temp.Length + 1);
					temp[temp.Length - 1].frm = this.nodeObject[i].frm;
					temp[temp.Length - 1].hWnd = this.nodeObject[i].hWnd;
					temp[temp.Length - 1].node = this.nodeObject[i].node;
					temp[temp.Length - 1].type = this.nodeObject[i].type;
				}
			}

			this.nodeObject = temp;
			temp = null;
		}
		
		/// <summary>
		/// Appends an entry with no form or handle and returns its index for the caller to fill.
		/// </summary>
		internal int SetNodeObject(lizardTreeNode node, global.lizardTypes type)
		{
			Array.Resize(ref nodeObject, nodeObject.Length + 1);
			nodeObject[nodeObject.Length - 1].node = node;
			nodeObject[nodeObject.Length - 1].type = type;

			return nodeObject.Length - 1;
		}
		
		/// <summary>
		/// Opens a child form holding a new lizardTreeView on the same source, placed at the
		/// clicked node and cascaded by the number of open popups.
		/// </summary>
		private lizardTreeView showTreeView(lizardSQLSource source, object node, string Caption)
		{

			int x = 0;
			int y = 0;
			int xp = 0;
			int yp = 0;

			frm = new lizardFrm();
			frm.KeyPreview = true;
			frm.Parent = this.FindForm();

			int pY = 0;
			int pHTopParent = 0;
			pY = frm.Parent.Height;
			pHTopParent = frm.Parent.ClientSize.Height;
			// Host form height minus client height gives the title bar and border height, e.g. 400
			// - 370 = 30.
			pY = pY - pHTopParent;

			frm.Text = Caption;
			
			frm.TV = new lizardTreeView();
			frm.TV.SqlDataSource = source;
			frm.TV.Dock = DockStyle.Fill;
			frm.TV.Parent = frm.MainPanel;
			frm.Disposed +=new EventHandler(frm_Disposed);

			xp = this.Left;
			yp = this.Top + pY;

			x = xp + nodeX;
			y = yp + nodeY;

			frm.Top = y;	
			
			int l;
			// Reserves 15 px per tracked entry plus 10 and moves x left one pixel at a time until
			// the form fits, e.g. parent 800, form 300, two entries: limit 760, x from 600 stops
			// at 460.
			for(l = nodeObject.Length * 15; (x + frm.Width > frm.Parent.Width - (l + 10)); x--);

			frm.Initiator = this;
			frm.setEventHandler();

			int z = SetNodeObject((lizardTreeNode)node, global.lizardTypes.lizardTreeView);
			nodeObject[z].hWnd = frm.HWnd;
			nodeObject[z].frm = frm;

			l = 0;

			// Adds 10 px per entry that has a form, the new one included, so successive popups
			// step right.
			for(; l < nodeObject.Length; l++)
				if(nodeObject[l].frm != null)
					x += 10;
			
			frm.Left = x;
			frm.Show();
			frm.TV.Show();
			frm.BringToFront();

			return frm.TV;
		}

		private void frm_Disposed(object sender, EventArgs e)
		{
			this.DeleteNodeObject(null, handleDestroyed);
		}

		/// <summary>
		/// Same placement as showTreeView, but the list box loads its data before the form is
		/// positioned and shown.
		/// </summary>
		private lizardListBox showListBox(lizardSQLSource source, object node, string Caption)
		{

			int x = 0;
			int y = 0;
			int xp = 0;
			int yp = 0;

			frm = new lizardFrm();
			frm.KeyPreview = true;
			frm.Parent = this.FindForm();

			int pY = 0;
			int pHTopParent = 0;
			pY = frm.Parent.Height;
			pHTopParent = frm.Parent.ClientSize.Height;
			pY = pY - pHTopParent;

			frm.Text = Caption;
			
			frm.Listbox = new lizardListBox();
			frm.Listbox.Dock = DockStyle.Fill;
			frm.Listbox.Parent = frm.MainPanel;
			frm.Disposed +=new EventHandler(frm_Disposed);
			
			frm.Listbox.Show();
			frm.Listbox.LoadData();

			xp = this.Left;
			yp = this.Top + pY;

			x = xp + nodeX;
			y = yp + nodeY;

			frm.Top = y;	
			
			int l;
			for(l = nodeObject.Length * 15; (x + frm.Width > frm.Parent.Width - (l + 10)); x--);

			frm.Initiator = this;
			frm.setEventHandler();

			int z = SetNodeObject((lizardTreeNode)node, global.lizardTypes.lizardTreeView);
			nodeObject[z].hWnd = frm.HWnd;
			nodeObject[z].frm = frm;

			l = 0;

			for(; l < nodeObject.Length; l++)
				if(nodeObject[l].frm != null)
					x += 10;
			
			frm.Left = x;
			frm.Show();
			frm.BringToFront();

			return frm.Listbox;
		}

		/// <summary>
		/// The panel is placed on this control's parent at the node offset, without the title-bar
		/// adjustment, and is centred horizontally if it would overflow.
		/// </summary>
		private lizardComboPanel showComboPanel(lizardSQLSource source, lizardTreeNode n, string Caption)
		{

			int x = 0;
			int y = 0;
			int xp = 0;
			int yp = 0;

			p = new lizardComboPanel();
			p.Combobox.SqlDataSource = source;
			p.BackColor = this.BackColor;
			p.Parent = this.Parent;

			xp = this.Left;
			yp = this.Top;

			x = xp + nodeX;
			y = yp + nodeY;

			p.Left = x;	
			p.Top = y;
			p.Width = p.panelSize();

			if(p.Width + x > this.Parent.Width)
				p.Left = this.Parent.Width / 2 - p.Width/2;

			p.BringToFront();

			// The close button lowers panelCount, which lets a new panel open.
			p.Btn.Click += new EventHandler(Btn_Click);
			p.ShowCloseButton = true;
			p.button();
		
			// The click handler reads this flag to lower panelCount when the user leaves the node.
			n.ObjectNodeLoaded = true;
			
			p.setNode(n);
			
			p.Show();

			panelCount++;

			return p;
		}

		private void Btn_Click(object sender, EventArgs e)
		{
			panelCount--;
		}

		/// <summary>
		/// Opens a form with a data grid on the given source, placed and cascaded like the other
		/// popups, with record ids kept.
		/// </summary>
		private lizardDataGridView showDataGrid(lizardSQLSource source, object node, string Caption)
		{
			int x = 0;
			int y = 0;
			int xp = 0;
			int yp = 0;

			frm = new lizardFrm();
			frm.KeyPreview = true;
			frm.Parent = this.FindForm();
			frm.Text = Caption;

			int pY = 0;
			int pHTopParent = 0;
			pY = frm.Parent.Height;
			pHTopParent = frm.Parent.ClientSize.Height;
			pY = pY - pHTopParent;

			frm.DataGrid = new lizardDataGridView();
			frm.DataGrid.SqlDataSource = source;
			frm.DataGrid.Parent = frm.MainPanel;
			frm.DataGrid.Dock = DockStyle.Fill;
			frm.DataGrid.GotFocus += new EventHandler(g_GotFocus);
			frm.Disposed +=new EventHandler(frm_Disposed);

			xp = this.Left;
			yp = this.Top + pY;

			x = xp + nodeX;
			y = yp + nodeY;

			frm.Top = y;
			
			frm.DataGrid.WantRecordId = true;
			
			int l;
			for(l = nodeObject.Length * 15; (x + frm.Width > frm.Parent.Width - (l + 10)); x--);
			

			frm.Show();
			frm.Initiator = this;
			frm.setEventHandler();

			int z = SetNodeObject((lizardTreeNode)node, global.lizardTypes.lizardTreeView);
			nodeObject[z].hWnd = frm.HWnd;
			nodeObject[z].frm = frm;

			l = 0;

			for(; l < nodeObject.Length; l++)
				if(nodeObject[l].frm != null)
					x += 10;
			
			frm.Left = x;
			frm.Show();
			frm.DataGrid.Show();
			frm.BringToFront();

			return frm.DataGrid;
		}

		/// <summary>
		/// Raises a grid to the front of its container when it gains focus.
		/// </summary>
		private void g_GotFocus(object sender, EventArgs e)
		{
			lizardDataGridView g = null;

			if(sender is lizardDataGridView)
			{
				g = (lizardDataGridView) sender;
				g.BringToFront();
			}
		}

		internal string setToken(object dataType, string value)
		{
			string s = dataType.ToString();

			switch(s)
			{
				case "int":
				case "float":
				case "bit":
					return "";
				case "varchar":
				case "text":
				case "datetime":
					return "";
			}

			return "";
		}

		internal void SetFocus()
		{
			this.Focus();
		}

		/// <summary>
		/// Runs the Connect setter, which may prompt the user and then populate or clear the tree.
		/// </summary>
		public void Execute(bool connect)
		{
			this.Connect = connect;
		}

		/// <summary>
		/// Only managed resources in components are released here; the base TreeView handles the
		/// rest.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// lizardTreeView
			// 
			this.ResumeLayout(false);
		}
		#endregion
	}
}
