/*
 * Opens or creates registry subkeys in a chosen 32-bit or 64-bit registry view. It calls the
 * native registry functions with the WOW64 flags and wraps the result as a managed RegistryKey.
 * _getRegistryKeyHandle reads the raw handle from the parent key's private hkey field, and
 * _pointerToRegistryKey wraps the new handle through the non-public constructors of
 * SafeRegistryHandle and RegistryKey. Both public helpers return null for a null or handle-less
 * parent and for a nonzero native result.
 */
using System;
using System.Reflection;
using System.Security.AccessControl;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;


namespace dk.welvelio.Property
{
	public class Reg6432
	{
        #region RegOpenKeyEx

	    [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
	    public static extern int RegOpenKeyEx(IntPtr hKey, string subKey, int ulOptions, int samDesired, out int phkResult);

        // Registry specific access rights
        private const int KEY_WRITE = 0x20006;
        private const int KEY_READ = 0x20019;
        private const int KEY_ALL_ACCESS = 0xF003F;


        /// <summary>
        /// ORed into the access mask: KEY_WOW64_64KEY selects the 64-bit view, KEY_WOW64_32KEY the
        /// 32-bit one, and None keeps the process's default view.
        /// </summary>
        public enum RegWow64Options
        {
            None = 0x0000,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200,
        }

        public enum RegOptions
        {
            REG_OPTION_NON_VOLATILE = 0x00000000,   // Parameter is ignored; the key is not volatile
            REG_OPTION_VOLATILE = 0x00000001,   // The key is not preserved when the system is restarted
            REG_OPTION_CREATE_LINK = 0x00000002,   // Reserved for system use
            REG_OPTION_BACKUP_RESTORE = 0x00000004,
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegCreateKeyEx(IntPtr hKey, string subKey, int reserved,
            string lpClass, int dwOptions, int samDesired,
            IntPtr lpSecurityAttributes,
           out int phkResult, out IntPtr lpdwDisposition);

        /// <summary>
        /// Inside this class the name RegistryRights means this nested enum, not the imported
        /// System.Security.AccessControl.RegistryRights.
        /// </summary>
        public enum RegistryRights : int
        {
            ReadKey = KEY_READ,
            WriteKey = KEY_WRITE,
            KEY_ALL_ACCESS = Reg6432.KEY_ALL_ACCESS
        };



        public static RegistryKey _openSubKey(RegistryKey parentKey, string subKeyName, bool writable, RegWow64Options options)
        {
            if (parentKey == null || _getRegistryKeyHandle(parentKey) == IntPtr.Zero)
            {
                return null;
            }

            // Writable opens request read plus write.
            int samDesired = (int)RegistryRights.ReadKey;
            if (writable)
            {
                samDesired |= (int)RegistryRights.WriteKey;
            }

            int hkResult;
            // Example: writable with KEY_WOW64_64KEY requests 0x20019 | 0x20006 | 0x0100 =
            // 0x2011F. Zero means success; any other code yields null.
            if (RegOpenKeyEx(_getRegistryKeyHandle(parentKey),
                subKeyName, 0, samDesired | (int)options, out hkResult) == 0)
            {
                // The returned key owns the new handle and closes it when disposed; the parent key
                // stays open and unchanged.
                return _pointerToRegistryKey((IntPtr)hkResult, writable, true);
            }
            return null;
        }

        public static RegistryKey _createSubKey(RegistryKey parentKey, string subKeyName, RegWow64Options options)
        {
            if (parentKey == null || _getRegistryKeyHandle(parentKey) == IntPtr.Zero)
            {
                return null;
            }

            IntPtr securityAttributes = IntPtr.Zero;
            IntPtr disposition;
            int hkResult;
            // Opens the subkey if it exists or creates it, non-volatile and with full access, so
            // the result is writable; the disposition output is not read.
            if (RegCreateKeyEx(_getRegistryKeyHandle(parentKey),
                subKeyName, 0, null, (int)RegOptions.REG_OPTION_NON_VOLATILE,
                KEY_ALL_ACCESS | (int)options, securityAttributes, out hkResult, out disposition) == 0)
            {
                return _pointerToRegistryKey((IntPtr)hkResult, true, true);
            }
            return null;
        }

        #endregion

        private static IntPtr _getRegistryKeyHandle(RegistryKey registryKey)
        {
	        // Looked up by name through reflection; if the runtime's RegistryKey has no such
	        // field, GetField returns null and the next line throws.
	        FieldInfo   hkeyField = typeof(RegistryKey).GetField("hkey", BindingFlags.Instance | BindingFlags.NonPublic);
            SafeHandle  hkeySource    = (SafeHandle)hkeyField.GetValue(registryKey);
	        // The raw handle is not reference-counted, so parentKey must stay open until the
	        // native call that uses it returns.
	        IntPtr      handle        = hkeySource.DangerousGetHandle();
	        
            return handle;
        }

        private static RegistryKey _pointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
        {
            BindingFlags privateConstructors = BindingFlags.Instance | BindingFlags.NonPublic;
            // SafeRegistryHandle is fetched from the assembly that defines
            // SafeHandleZeroOrMinusOneIsInvalid, and its non-public (IntPtr, bool ownsHandle)
            // constructor is looked up.
            Type safeRegistryHandleType = typeof(SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            Type[] safeRegistryHandleConstructorTypes = new Type[] { typeof(IntPtr), typeof(bool) };
            ConstructorInfo safeRegistryHandleConstructor = safeRegistryHandleType.GetConstructor(privateConstructors, null, safeRegistryHandleConstructorTypes, null);
            Object safeHandle = safeRegistryHandleConstructor.Invoke(new Object[] { hKey, ownsHandle });

            // Create a new Registry key using the private constructor using the SafeRegistryHandle created above
            Type registryKeyType = typeof(Microsoft.Win32.RegistryKey);
            Type[] registryKeyConstructorTypes = new Type[] { safeRegistryHandleType, typeof(bool) };
            // RegistryKey's non-public (SafeRegistryHandle, bool writable) constructor turns the
            // handle into a managed key with the given writable flag.
            ConstructorInfo registryKeyConstructor = registryKeyType.GetConstructor(privateConstructors, null, registryKeyConstructorTypes, null);
            RegistryKey result = (RegistryKey)registryKeyConstructor.Invoke(new Object[] { safeHandle, writable });
            return result;
        }
    }
    
}
