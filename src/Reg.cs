/*
 * Reads the current user's home folder and stores or fetches named option values under
 * HKEY_CURRENT_USER. getHomePath joins HOMEDRIVE and HOMEPATH from the Volatile Environment key.
 * readRegistrationOption creates the option key when it is absent, and setRegistrationOption opens
 * that key for writing, so a read before the first write makes sure the key exists.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LizardControls
{
    public class Reg
    {
        public String homePath;
        public String homeDrive;
        public String logonServer;
        public String filePath;
        public String profilePath = @"Volatile Environment\";
        internal String regPath = @"Software\lizards\lizardControls";
        internal Boolean regMsgDone;

        public Reg()
        {
        }

        /// <summary>
        /// Example: HOMEDRIVE "C:" and HOMEPATH "\home" give "C:\home". If either value is absent,
        /// ToString throws, the catch swallows it and filePath keeps its previous value.
        /// </summary>
        internal String getHomePath()
        {
            // Local control
            RegistryKey _regKeys3 = Registry.CurrentUser.OpenSubKey(profilePath);
            try
            {
                homePath = _regKeys3.GetValue("HOMEPATH").ToString();
                homeDrive = _regKeys3.GetValue("HOMEDRIVE").ToString();

                filePath = homeDrive + homePath;
            }
            catch (System.Exception)
            {
                ;
            }

            _regKeys3.Close();

            return filePath;
        }

        /// <summary>
        /// If the key does not exist, _key is null, SetValue throws, and the user sees an "Error"
        /// message box.
        /// </summary>
        internal void setRegistrationOption(String optionName, Object value)
        {
            RegistryKey _key = Registry.CurrentUser.OpenSubKey(regPath, true);
            try
            {
                _key.SetValue(optionName, value);
            }
            catch (System.Exception)
            {
                MessageBox.Show("Error");
            }
            if (_key != null)
            {
                _key.Close();
            }
        }
        /// <summary>
        /// Returns null both when the key had to be created and when the option is not stored.
        /// </summary>
        internal Object readRegistrationOption(String optionName)
        {
            Object _lastUpdate = null;
            RegistryKey _key = Registry.CurrentUser.OpenSubKey(regPath, true);
            if (_key == null)
            {
                _key = Registry.CurrentUser.CreateSubKey(regPath);
            }
            else
            {
                _lastUpdate = _key.GetValue(optionName);
            }
            _key.Close();

            return _lastUpdate;

        }
    }
}
