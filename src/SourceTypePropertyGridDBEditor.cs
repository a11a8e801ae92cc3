/*
 * Supplies property-grid support for choosing a database name. DataBaseConverter offers the shared
 * serverCatalogs._Names list as suggestions but is non-exclusive, so other text may be typed.
 * DbValues uses that converter and, until it is set, falls back to the first name of the list.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
namespace LizardControls
{
    class SourceTypePropertyGridDBEditor : System.Drawing.Design.UITypeEditor
    {
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        internal class DataBaseConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The list is read each time the grid asks, so it reflects whatever names were
                // loaded last.
                return new StandardValuesCollection(serverCatalogs._Names);
            }
        }
        internal class DataBasesValues
        {

            private String _dbValues;

            [TypeConverter(typeof(DataBaseConverter))]
            [Browsable(true)]
            public String DbValues
            {
                get
                {
                    String _val = "";  // return something for on-screen display when not connected to a database

                    if (_dbValues != null)
                    {
                        _val = _dbValues;
                    }
                    else
                    {
                        // This needs serverCatalogs._Names to be non-null whenever no value has
                        // been set.
                        if (serverCatalogs._Names.Length > 0)
                        {
                            // The sort works in place on the shared array. Example: {"b","a"}
                            // becomes {"a","b"} for every reader, and "a" is returned.
                            Array.Sort(serverCatalogs._Names);
                            _val = serverCatalogs._Names[0];
                        }
                    }
                    return _val;
                }
                set
                {
                    _dbValues = value;
                }
            }
        }
    }
}
