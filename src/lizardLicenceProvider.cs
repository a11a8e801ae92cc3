/*
 * Decides at design time whether a control gets a license; outside the designer it returns a
 * runtime license with no checks. GetLicense first calls checkIsTrail, which sets global.eval from
 * whether a marker file exists in the home path. It then asks licence.dll through _ZX_W1 or _ZX_W2
 * and calls showSplash when the answer fails. checkIsTrail must run first because it fills
 * userProfilePath, the argument of both native calls.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using LizardControls;

namespace LizardControls
{
    /// <summary>
    /// Provides a license provider for the License Class
    /// </summary>
    public class lizardLicenceProvider : LicenseProvider
    {
        internal string dllPath;
        /// <summary>
        /// validLicense and expired keep their values between GetLicense calls on the same
        /// provider, and each branch updates only one of them.
        /// </summary>
        internal bool validLicense;
        internal bool expired;

        /// <summary>
        /// Both imports receive the home path found by checkIsTrail, marshalled as a UTF-16 string.
        /// </summary>
        [DllImport("licence.dll", EntryPoint = "_ZX_W1")] 
        public static extern bool _ZX_W1([MarshalAs(UnmanagedType.LPWStr)] string outbuf);
        [DllImport("licence.dll", EntryPoint = "_ZX_W2")] 
        public static extern bool _ZX_W2([MarshalAs(UnmanagedType.LPWStr)] string outbuf);
        Reg reg = new Reg();
        public string name = "";
        private string userProfilePath = "";

     
        /// <summary>
        /// Returns a design-time or runtime license
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // Outside the designer no native call or dialog runs, and every request gets a
            // RunTimeLicence.
            if (context.UsageMode == LicenseUsageMode.Designtime)
            {
                checkIsTrail();
                    
                if (!global.eval)
                {
                    validLicense = _ZX_W1(userProfilePath);
                    if (!validLicense)
                    {
                        showSplash();
                    }
                    
                }
                else
                {
                    expired = _ZX_W2(userProfilePath);
                    if (expired)
                    {
                        showSplash();
                    }
                }
                // Only validLicense false with expired true reaches the exception branch. That
                // happens in an eval run where _ZX_W2 returns true, or in a non-eval run where
                // expired is still true from an earlier call.
                if (validLicense)
                {
                    return new DesignTimeLicence(type);
                }
                else if (!validLicense && !expired)
                {
                    return new DesignTimeLicence(type);
                }
                else
                {
                    // With allowExceptions false the caller receives null instead of a
                    // LicenseException.
                    if (allowExceptions)
                    {
                        throw new LicenseException(type, instance, "Your license is invalid");
                    }
                    else
                        return null;
                }
               
            }
            else
                return new RunTimeLicence(type);
        }

        internal void checkIsTrail()
        {
            userProfilePath = reg.getHomePath();
            // For a home path of C:\Users\demo, LastIndexOf finds the last backslash, so name
            // becomes \demo_sys.dat and the file checked is C:\Users\demo\demo_sys.dat.
            name = "\\" + userProfilePath.Substring(userProfilePath.LastIndexOf("\\")+1) + "_sys.dat";

            // A missing marker file sets global.eval to true, which makes GetLicense call _ZX_W2
            // instead of _ZX_W1.
            global.eval = !File.Exists(userProfilePath + name);  
        }
     
        internal void showSplash()
        {
            string po = reg.readRegistrationOption("path").ToString();
            object check = reg.readRegistrationOption("TrialCheckDate");
            // On the first call no date is stored yet, so today's date is written and read back.
            // checkDate then equals today, and no dialog appears on that first day.
            if (check == null)
            {
                reg.setRegistrationOption("TrialCheckDate", DateTime.Today);
                check = reg.readRegistrationOption("TrialCheckDate");
            }

            DateTime checkDate = DateTime.Parse(check.ToString());
            // The dialog shows only when the stored date is from another day and reg.regMsgDone is
            // still false.
            if (checkDate != DateTime.Today && !reg.regMsgDone)
            {
                frmSplash frm = new frmSplash();
                // Answering Yes starts register.exe from the folder named by the path option,
                // passing lizards as its argument. Any other answer only closes the dialog.
                if (frm.ShowDialog() == DialogResult.Yes)
                {

                    System.Diagnostics.Process proc = new Process();
                    proc.EnableRaisingEvents = false;
                    dllPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    dllPath = dllPath.Substring(0, dllPath.LastIndexOf("\\"));

                    proc.StartInfo.FileName = po + "\\register.exe";
                    proc.StartInfo.Arguments = "lizards";
                    proc.Start();
                }
                // Whatever the answer, the stored date becomes today and regMsgDone is set, so a
                // later check on the same day skips the dialog.
                reg.setRegistrationOption("TrialCheckDate", DateTime.Today);
                reg.regMsgDone = true;
            }
        }

    }
}
