/*
 * Lists the names of SQL Server machines visible on the network by calling the Windows
 * NetServerEnum API. GetServerList calls it in a loop and walks each returned native buffer as an
 * array of SERVER_INFO_101 records, copying each name into a managed list. It frees each buffer
 * with NetApiBufferFree before the next call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LizardControls
{
    class NetServerNames
    {
        // Return values
        public const UInt32 ERROR_SUCCESS = 0;
        /// <summary>
        /// Signals that the call succeeded but more entries remain than this pass returned, so the
        /// loop treats it like success.
        /// </summary>
        public const UInt32 ERROR_MORE_DATA = 234;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetServerEnum(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            int level,
            out IntPtr bufptr,
            int prefmaxlen,
            ref int entriesread,
            ref int totalentries,
            SV_101_TYPES servertype,
            [MarshalAs(UnmanagedType.LPWStr)] string domain,
            ref int resume_handle
            );

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// Bit flags that can be OR-ed to filter by server role; SERVER_UNIX shares the XENIX bit,
        /// and ALL sets every bit so nothing is filtered out.
        /// </summary>
        public enum SV_101_TYPES : UInt32 
        {
          SV_TYPE_WORKSTATION   = 0x00000001,
          SV_TYPE_SERVER        = 0x00000002,
          SV_TYPE_SQLSERVER     = 0x00000004,
          SV_TYPE_DOMAIN_CTRL   = 0x00000008,
          SV_TYPE_DOMAIN_BAKCTRL = 0x00000010, // Backup domain controller
          SV_TYPE_TIME_SOURCE   = 0x00000020,
          SV_TYPE_AFP		= 0x00000040,
          SV_TYPE_NOVELL	= 0x00000080,
          SV_TYPE_DOMAIN_MEMBER = 0x00000100,
          SV_TYPE_PRINTQ_SERVER = 0x00000200,
          SV_TYPE_DIALIN_SERVER = 0x00000400,
          SV_TYPE_XENIX_SERVER = 0x00000800,
          SV_TYPE_SERVER_UNIX  = SV_TYPE_XENIX_SERVER,
          SV_TYPE_NT           = 0x00001000,
          SV_TYPE_WFW          = 0x00002000,
          SV_TYPE_SERVER_MFPN = 0x00004000,
          SV_TYPE_SERVER_NT   = 0x00008000,
          SV_TYPE_POTENTIAL_BROWSER = 0x00010000,
          SV_TYPE_BACKUP_BROWSER = 0x00020000,
          SV_TYPE_MASTER_BROWSER = 0x00040000,
          SV_TYPE_DOMAIN_MASTER = 0x00080000,
          SV_TYPE_SERVER_OSF    = 0x00100000,
          SV_TYPE_SERVER_VMS    = 0x00200000,
          SV_TYPE_WINDOWS       = 0x00400000,
          SV_TYPE_DFS		= 0x00800000,
          SV_TYPE_CLUSTER_NT    = 0x01000000,
          SV_TYPE_TERMINALSERVER = 0x02000000,
          SV_TYPE_CLUSTER_VS_NT = 0x04000000,
          SV_TYPE_DCE		= 0x10000000,
          SV_TYPE_ALTERNATE_XPORT = 0x20000000,
          SV_TYPE_LOCAL_LIST_ONLY = 0x40000000,
          SV_TYPE_DOMAIN_ENUM   = 0x80000000,
          SV_TYPE_ALL           = 0xFFFFFFFF
        }

        public enum PLATFORM_ID : UInt32
        {
            PLATFORM_ID_DOS = 300,
            PLATFORM_ID_OS2 = 400,
            PLATFORM_ID_NT = 500,
            PLATFORM_ID_OSF = 600,
            PLATFORM_ID_VMS = 700
        }

        /// <summary>
        /// Sequential layout keeps the fields in native order so PtrToStructure can read each
        /// record; both strings arrive as pointers to UTF-16 text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SERVER_INFO_101
        {
          [MarshalAs(UnmanagedType.U4)]
          public PLATFORM_ID sv101_platform_id;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string sv101_name;
          [MarshalAs(UnmanagedType.U4)]
          public UInt32 sv101_version_major;
          [MarshalAs(UnmanagedType.U4)]
          public UInt32 sv101_version_minor;
          [MarshalAs(UnmanagedType.U4)]
          public SV_101_TYPES sv101_type;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string sv101_comment;
        }
     
        public List<string> GetServerList()
        {
          List<string> serverList = new List<string>();
          int entriesRead=0;
          int totalEntries=0;
          int resumeHandle=0;
          try
          {
            do
            {
              // We call NetServerEnum here...
              // 
              // Consult http://msdn.microsoft.com/library/default.asp?url=/library/en-us/netmgmt/netmgmt/server_info_101.asp for NetServerEnum API as well as other servers enumerated by this member.

              IntPtr myBuff;
              // Level 101 selects the SERVER_INFO_101 layout, null server and domain target the
              // local computer and its primary domain, and -1 asks the API to allocate a buffer as
              // large as needed.
              int result = NetServerEnum(null, 101, out myBuff, -1, ref entriesRead, ref totalEntries, SV_101_TYPES.SV_TYPE_SQLSERVER, null, ref resumeHandle);
              // Entries are read whenever some were returned, even under another result code; for
              // example ERROR_MORE_DATA with entriesRead 3 copies three names.
              if ((result == ERROR_SUCCESS) || (result == ERROR_MORE_DATA) || (entriesRead > 0))
              {
                // Loop through the entries read and add to the list of instances.
                long newintPtr = myBuff.ToInt64();
                for (int i = 0; i < entriesRead; i++)
                {
                  SERVER_INFO_101 thisServer = (SERVER_INFO_101)Marshal.PtrToStructure(new System.IntPtr(newintPtr), typeof(SERVER_INFO_101));
                  // Records sit back to back, so entry i starts i record sizes past the buffer
                  // start.
                  newintPtr += Marshal.SizeOf(thisServer);
                  serverList.Add(thisServer.sv101_name);
                }
              }
              // Each name has already been copied into a managed string, so the native buffer can
              // be released here on every pass.
              NetApiBufferFree(myBuff);
              // The resume handle makes each further pass continue where the last one ended.
            } while (serverList.Count < totalEntries && entriesRead != 0);
          }
          catch (Exception)
          {
          }
          // Holds whatever names were collected before the loop ended or an exception was caught;
          // it is empty if none were found.
          return serverList;
        }
    }
}
