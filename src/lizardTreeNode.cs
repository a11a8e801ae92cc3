/*
 * Extends a Windows Forms tree node with data describing the database item it stands for. Record
 * id, SQL text, table, display text and an attached object live in one _NodeInfo struct. Field
 * name, type and length live in a _FieldDefs struct. Each of those properties reads or writes one
 * struct member. The load flags and object type are plain stored values, and changing them runs no
 * loading or query code here.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace LizardControls
{
    [Serializable()]
    public class lizardTreeNode : TreeNode
    {
        #region fields
        /// <summary>
        /// Holds the global.lizardTypes value as an int, and ObjectType converts it in both
        /// directions.
        /// </summary>
        int _objectType;
        bool _reload;
        bool _loaded;
        bool _objectNodeLoaded;
        /// <summary>
        /// _FieldDefs and _NodeInfo are value types held in fields, so the property setters change
        /// the node's own stored copy in place rather than a temporary copy.
        /// </summary>
        internal struct _FieldDefs
        {
           internal  string _fieldName;
            internal string _fieldType;
            internal int _fieldLength;
        }
        internal struct _NodeInfo
        {
            internal int _recordId;
            internal string _sql;
            internal  string _table;
            internal string _nodeText;
            internal object _obj;
        }

        _FieldDefs _fieldDefs = new _FieldDefs();
        /// <summary>
        /// Because _nodeInfo is internal, other code in the assembly can set its members directly
        /// instead of through the Node_ properties; both routes change the same data.
        /// </summary>
        internal _NodeInfo _nodeInfo = new _NodeInfo();
        global _global = new global();
        #endregion

        #region properties
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        internal string FieldDef_FieldName
        {

            get { return _fieldDefs._fieldName; }
            set { _fieldDefs._fieldName = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        internal int FieldDef_FieldLength
        {
            get { return _fieldDefs._fieldLength; }
            set { _fieldDefs._fieldLength = value; }
        }
       
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        internal string FieldDef_FieldType
        {
            get { return _fieldDefs._fieldType; }
            set { _fieldDefs._fieldType = value; }
        }
          
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public int Node_RecordId
        {
            // A new node reports 0 here because the struct starts zeroed, while the string members
            // and Node_Object start as null.
            get { return _nodeInfo._recordId; }
            set { _nodeInfo._recordId = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public string Node_Sql
        {
            get { return _nodeInfo._sql; }
            set { _nodeInfo._sql = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        internal string Node_Table
        {
            get { return _nodeInfo._table; }
            set { _nodeInfo._table = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public string Node_Text
        {
            get { return _nodeInfo._nodeText; }
            set { _nodeInfo._nodeText = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public object Node_Object
        {
            get { return _nodeInfo._obj; }
            set { _nodeInfo._obj = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public bool ObjectNodeLoaded
        {
            get { return _objectNodeLoaded; }
            set { _objectNodeLoaded = value; }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        internal bool Loaded
        {
            get { return _loaded; }
            set { _loaded = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public bool Reload
        {
            get { return _reload; }
            set { _reload = value; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public global.lizardTypes ObjectType
        {
            // The cast does no range check. An int that matches no lizardTypes member comes back
            // as that bare number, and a new node reports whichever member has the value 0.
            get { return (global.lizardTypes)_objectType; }
            set { _objectType = (int)value; }
        }

        #endregion
    }
}
