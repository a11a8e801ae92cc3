/*
 * Holds a shared static list of names, null until assigned.
 */
using System;
namespace LizardControls
{
    class serverCatalogs
    {
        internal static String[] _Names;
    }
}
