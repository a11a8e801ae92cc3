/*
 * Holds one internal static Boolean flag that starts out false.
 */
using System;
using LizardControls.Properties;

namespace LizardControls
{
    static class ICA51001
    {
        internal static Boolean ica = false;
    }
}
