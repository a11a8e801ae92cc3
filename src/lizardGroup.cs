using System;
using System.ComponentModel;

namespace LizardControls.lizardGroup
{
    /// <summary>
    /// One data-entry group of a lizardControlAgent: its controls in field order, the table they
    /// edit and the statements the agent builds for it.
    /// </summary>
    [Serializable()]
    public class GroupObject
    {
        internal global.btnAction _action = global.btnAction.None;
        internal string _sqlWhereForGet = "";
        private object[] _ctrl = new object[0];

        public global.btnAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        /// <summary>
        /// The group's controls; the designer sets them here and the agent reads them as Ctrl.
        /// </summary>
        public object[] GroupControls
        {
            get { return _ctrl; }
            set { _ctrl = value; }
        }

        [Browsable(false)]
        public object[] Ctrl
        {
            get { return _ctrl; }
            set { _ctrl = value; }
        }

        public string SqlWhereForGet
        {
            get { return _sqlWhereForGet; }
            set { _sqlWhereForGet = value; }
        }

        public string ControlGroup { get; set; }
        public int GroupRank { get; set; }
        public int GroupCount { get; set; }
        public string TableName { get; set; } = "";
        public string RecordIdFieldName { get; set; }
        public int GroupRecordId { get; set; } = -1;
        public int ParentRecordId { get; set; } = -1;
        public bool WantGroupRecordId { get; set; } = true;
        public bool RecordLoaded { get; set; }
        public bool AllowDuplicatesForInsert { get; set; }
        public bool CheckDuplicatesAnywhere { get; set; }
        public bool CheckDuplicatesForLike { get; set; }
        public string ColumnToCompareForInsert { get; set; } = "";
        public lizardButton DefaultEditButon { get; set; }
        public bool GroupDependant { get; set; }
        public string DependantGroupName { get; set; }
        public string DependantChildGroup { get; set; }
        public string GroupDependsOnWhat { get; set; }
        public string GroupSqlInsert { get; set; }
        public string GroupSqlUpdate { get; set; } = "";
        public string SqlWhereForUpdate { get; set; }
    }
}
