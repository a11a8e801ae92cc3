using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace LizardControls
{
    class serverTableField
    {
        /// <summary>
        /// Shared by every editor instance. It must be assigned before FieldNames is read with no
        /// value set, because its Length is used there.
        /// </summary>
        internal static string[] _Names;
    }

    class SourceTypePropertyGridTableFieldEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        { 
            return true; 
        }

        internal class FieldConverter : System.ComponentModel.StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            // The following method allows arbitrary entries in addition to the list
            // of values available in the dropdown list... set it to true to only
            // allow the items in the dropdown list and not arbitrary entries.
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }
         
            //Provides a way to set a collection of items to appear in the dropdown list
            // for this property.  In this case, the field names of the selected
            // table are passed in as an argument to the resulting
            // StandardValuesCollection.
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Offers whatever field names were last loaded into the shared array.
                return new StandardValuesCollection(serverTableField._Names);
            }        
        }

        internal class FieldsValues
        {
            private string _fieldValues;

            [Browsable(true)]
            [TypeConverter(typeof(FieldConverter))]
            public string FieldNames
            {
                get 
                {
                    // An explicit value wins. Otherwise the alphabetically first field is the
                    // default.
                    string z = "";

                    if (_fieldValues != null)
                    {
                        z = _fieldValues;
                    }
                    else if (serverTableField._Names.Length > 0)
                    {
                        // Sorts the shared array in place, so the dropdown order changes as well.
                        Array.Sort(serverTableField._Names);
                        z = serverTableField._Names[0];
                    }

                    return z; 
                }
                set
                {
                    _fieldValues = value;
                }
            
            }
        }
    }
}
