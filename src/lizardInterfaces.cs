/*
 * Declares lizardInterface, an integer indexer, and IND, a set of table, field, node, record and
 * SQL string properties.
 */
using System;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Windows.Forms;

namespace LizardControls
{
    #region user interfaces

    interface lizardInterface
    {
        /// <summary>
        /// IndexerClass implements this and ignores the index.
        /// </summary>
        Int32 this[Int32 index]
        {
            get;
            set;
        }
    }
    #endregion
    interface IND
    {
        String TableName { get; set; }
        Int32 FieldLength { get; set; }
        String FieldName { get; set; }
        String FieldType { get; set; }
        String Name { get; set; }
        String NodeText { get; set; }
        Object Obj { get; set; }
        Int32 RecordId { get; set; }
        String[] SqlString { get; set; }
    }
}
