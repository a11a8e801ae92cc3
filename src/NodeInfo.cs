/*
 * Describes one node: its name, record id, a list of SQL strings, table name, display text, an
 * arbitrary attached object, and the field name, type and length used for combo boxes. Every value
 * can be read and written through the public properties and also through the explicit IND members,
 * and both paths touch the same fields. Field name, type and length live in a FieldDefs instance
 * rather than in fields of their own, so both property sets forward to it. Custom serialization
 * writes each field under a fixed key in GetObjectData, and the deserialization constructor reads
 * the same keys back, so the two key lists must stay in step.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace LizardControls
{
    [Serializable()]
    public class NodeInfo : ISerializable, IND
    {
        string _name;
        int _recordId;
        /// <summary>
        /// Kept as an array so the property grid can edit it with the array editor declared on
        /// SqlString.
        /// </summary>
        string[] _sql;
        string _catalog;
        string _nodeText;
        /// <summary>
        /// Can hold any object, but it is serialized with the node, so whatever is stored here must
        /// itself be serializable or serializing the node fails.
        /// </summary>
        object _obj;
        FieldDefs _fieldDefs;	// for combo boxes

        public NodeInfo()
        {
            // Created up front because the field properties forward to _fieldDefs without a null
            // check; the deserialization constructor does not run this and takes the instance from
            // the stream instead.
            _fieldDefs = new FieldDefs();
        }

        /// <summary>
        /// Backed by _catalog and serialized under the "catalog" key; no separate catalog property
        /// exists.
        /// </summary>
        public string TableName
        {
            get { return _catalog; }
            set { _catalog = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string NodeText
        {
            get { return _nodeText; }
            set { _nodeText = value; }
        }

        public int RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        /// <summary>
        /// The description and category set how the property grid shows this property, and the
        /// array editor lets a designer edit the strings one by one.
        /// </summary>
        [Description("Node header names (seperate by , ), ..."), Category("Lizards")]
        [EditorAttribute(typeof(System.ComponentModel.Design.ArrayEditor),typeof(UITypeEditor)),]
        public string[] SqlString
        {
            get { return _sql; }
            set { _sql = value; }
        }

        [Description("Node object, ), ..."), Category("Lizards")]
        public object Obj
        {
            get { return _obj; }
            set { _obj = value; }
        }

        /// <summary>
        /// Forwards to the shared FieldDefs, so this and IND.FieldName always return the same
        /// value.
        /// </summary>
        public string FieldName
        {
            get { return _fieldDefs.FieldName; }
            set { _fieldDefs.FieldName = value; }
        }
        
        public string FieldType
        {
            get { return _fieldDefs.FieldType; }
            set { _fieldDefs.FieldType = value; }
        }

        public int FieldLength
        {
            get { return _fieldDefs.FieldLength; }
            set { _fieldDefs.FieldLength = value; }
        }

        //  Deserialization constructor.
        public NodeInfo(SerializationInfo si, StreamingContext context)
        {
            //	Get the values from the _serial instance.
            _name = (string)si.GetValue("name", typeof(string));
            // Each key read here must match a key written in GetObjectData; a missing key makes
            // GetValue throw.
            _recordId = (int)si.GetValue("recordId", typeof(int));
            _sql = (string[])si.GetValue("sql", typeof(string[]));
            _catalog = (string)si.GetValue("catalog", typeof(string));
            _nodeText = (string)si.GetValue("nodeText", typeof(string));
            // Read back as a plain object; its runtime type comes from the stream.
            _obj = si.GetValue("object",typeof(object));
            // Works only because FieldDefs is marked serializable; the restored instance replaces
            // the one the parameterless constructor would have made.
            _fieldDefs = (FieldDefs)si.GetValue("fieldDefs", typeof(FieldDefs));
        }

        //  Serialization function.
        public void GetObjectData(SerializationInfo si, StreamingContext context)
        {
            // The key names here are the serialized format; renaming one breaks reading streams
            // written with the old name.
            si.AddValue("name", _name);
            si.AddValue("recordId", _recordId);
            si.AddValue("sql", _sql);
            si.AddValue("catalog", _catalog);
            si.AddValue("nodeText", _nodeText);
            si.AddValue("object", _obj);
            si.AddValue("fieldDefs", _fieldDefs);

        }

        /// <summary>
        /// Explicit members are reachable only through an IND reference; they read and write the
        /// same fields as the public properties, so a value set through one path is seen through
        /// the other.
        /// </summary>
        string IND.TableName
        {
            get
            {
                return _catalog;
            }
            set
            {
                _catalog = value;
            }
        }


        /// <summary>
        /// Field name, type and length go through _fieldDefs here as well, keeping the one
        /// FieldDefs instance as their only store.
        /// </summary>
        int IND.FieldLength
        {
            get
            {
                return _fieldDefs.FieldLength;
            }
            set
            {
                _fieldDefs.FieldLength = value;
            }
        }

        string IND.FieldName
        {
            get
            {
                return _fieldDefs.FieldName;
            }
            set
            {
                _fieldDefs.FieldName = value;
            }
        }

        string IND.FieldType
        {
            get
            {
                return _fieldDefs.FieldType;
            }
            set
            {
                _fieldDefs.FieldType = value;
            }
        }

        string IND.Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        string IND.NodeText
        {
            get
            {
                return _nodeText;
            }
            set
            {
                _nodeText = value;
            }
        }

        object IND.Obj
        {
            get
            {
                return _obj;
            }
            set
            {
                _obj = value;
            }
        }

        int IND.RecordId
        {
            get
            {
                return _recordId;
            }
            set
            {
                _recordId = value;
            }
        }

        string[] IND.SqlString
        {
            get
            {
                return _sql;
            }
            set
            {
                _sql = value;
            }
        }
    }
}
