/*
 * Supplies property-grid drop-down lists of server names and instance names. Each converter offers
 * the names held in a static array shared across the library, and each has a matching UITypeEditor
 * class. The lists are not exclusive, so a name that is not in them can still be typed.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace LizardControls
{
    class sqlServer
    {
        /// <summary>
        /// The servers found on the network, shared by every lizardServer and the ServerConverter.
        /// </summary>
        internal static string[] _Names;
    }

    class serverInstance
    {
        /// <summary>
        /// The instances installed on this machine, shared like sqlServer._Names.
        /// </summary>
        internal static string[] _Names;
    }

    class SourceTypePropertyGridServerEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        internal class ServerConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // Returning false lets the user type a name the array lacks instead of only
                // picking from the list.
                return false;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The array is read anew on each call, so names stored after the grid opened
                // appear the next time the list drops down.
                return new StandardValuesCollection(sqlServer._Names);
            }
        }
    }

    class SourceTypePropertyGridServerInstanceEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        internal class ServerInstanceConverter : StringConverter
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
                // This works as ServerConverter does, but reads serverInstance._Names.
                return new StandardValuesCollection(serverInstance._Names);
            }
        }
    }
}
