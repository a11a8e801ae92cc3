/*
 * Holds a field's name, type name and length as a serializable value; NodeInfo keeps one instance
 * and forwards its FieldName, FieldType and FieldLength properties to it.
 */
using System;

namespace LizardControls
{
    [Serializable()]
    class FieldDefs
    {
        string _fieldName;
        string _fieldType;
        int _fieldLength;

        internal string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        internal string FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        internal int FieldLength
        {
            get { return _fieldLength; }
            set { _fieldLength = value; }
        }
    }
}
