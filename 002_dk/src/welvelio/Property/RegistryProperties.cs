/*
 * Stores properties as values of one registry key, opening the key anew on every call with no
 * cache, so Flush and Refresh have nothing to do. If the key path contains "software\" and does
 * not already name wow6432node, a mirror path under software\wow6432node is derived. Add and
 * Remove then apply to both paths, Get falls back to the mirror when the main path has no value,
 * and Clear deletes both key trees. Every value read is turned into text and passed through
 * MagicDecrypt. The options value can make opening use a specific 32-bit or 64-bit view through
 * Reg6432 on a 64-bit system, with a fallback to the normal open.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;
using dk.welvelio.Log;
using dk.dalvilix.Cryptography;

namespace dk.welvelio.Property
{
    public class RegistryProperties : IProperties
    {
        string registryKeyName;
        /// <summary>
        /// Null when the key path has no "software\" part or already names wow6432node.
        /// </summary>
        string wow6432registryKeyName;
        RegistryKey rootRegistryKey;
        RegPropOptions options;


        public RegistryProperties()
            : this(Registry.LocalMachine, @"Software\Dk\Welvelio\Temp")
        {
        }

        public RegistryProperties(RegistryKey rootRegistryKey, string registryKeyName)
        {
            this.registryKeyName = registryKeyName;
            if (registryKeyName.ToLower().Contains(@"software\"))
            {
                if (registryKeyName.ToLower().Contains("wow6432node") == false)
                {
                    // Example: @"Software\Sentinel" becomes @"software\wow6432node\sentinel"; the
                    // whole path is lowercased, which the registry accepts because key names are
                    // not case-sensitive.
                    this.wow6432registryKeyName = registryKeyName.ToLower().Replace(@"software\", @"software\wow6432node\");
                }
            }

            this.rootRegistryKey = rootRegistryKey;
            // Prepares CryptUtils for MagicEncrypt and MagicDecrypt.
            CryptUtils.InitCryptUtils("CRYPT_PASSPHRASE_PLACEHOLDER");

        }

        public RegistryProperties(RegistryKey rootRegistryKey, string registryKeyName, RegPropOptions options) : this(rootRegistryKey, registryKeyName)
        {
            // Keys, Get and Remove open the key with these options, but Add always creates the key
            // with the default view.
            this.options = options;
        }

        public object this[object key]
        {
            get
            {
                return this.Get(key);
            }
            set
            {
                Add(key, value);
            }
        }


        /// <summary>
        /// Lists only the value names of the main key, not the mirror key; the result is null if
        /// the key is missing or opening it fails.
        /// </summary>
        public ICollection Keys
        {
            get
            {
                ICollection returnValue = null;
                try
                {
                    using (RegistryKey registryKey = OpenSubKey(rootRegistryKey, registryKeyName, options))
                    {
                        if (registryKey != null)
                        {

                            returnValue = registryKey.GetValueNames();

                        }
                    }
                }
                catch (Exception ex)
                {
                    Logs.doTryLog("RegistryProperties.Keys.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                }


                return returnValue;
            }
        }


        /// <summary>
        /// Values come in the same order as Keys, each from Get, so they are decrypted and fall
        /// back to the mirror path where the main key lacks a value.
        /// </summary>
        public ICollection Values
        {
            get
            {

                ArrayList returnValue = null;

                try
                {
                    ICollection t = this.Keys;
                    if (t != null)
                    {
                        returnValue = new ArrayList();
                        foreach (String key in t)
                        {

                            returnValue.Add(this.Get(key));

                        }
                    }
                }
                catch (Exception ex)
                {
                    Logs.doTryLog("RegistryProperties.Values.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                }

                return returnValue;

            }
        }

        public void Add(object key, object value)
        {

            AddInternal(key, value, false);
        }

        /// <summary>
        /// Creates the key if it is missing and writes the value, then repeats once for the mirror
        /// path. The second call passes true, so the recursion stops there. A failure on the main
        /// path is logged and the mirror is still written.
        /// </summary>
        private void AddInternal(object key, object value, bool wow6432)
        {
            string lRegistryKeyName = wow6432 ? wow6432registryKeyName : registryKeyName;
            try
            {
                // CreateSubKey without options always uses the default registry view, whatever
                // options were given.
                using (RegistryKey registryKey = CreateSubKey(rootRegistryKey, lRegistryKeyName))
                {
                    registryKey.SetValue((string)key, value);
                }
            }
            catch (Exception ex)
            {
                Logs.doTryLog("RegistryProperties.Add.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
            }

            if (wow6432 == false && wow6432registryKeyName != null)
            {
                AddInternal(key, value, true);
            }
        }

        /// <summary>
        /// With encrypt set, the value's text is encrypted before both copies are written; a null
        /// value then throws in ToString and is only logged.
        /// </summary>
        public void Add(object key, object value, bool encrypt)
        {

            try
            {
                object _value;
                if (encrypt)
                {

                    _value = CryptUtils.MagicEncrypt(value.ToString());

                }
                else
                {
                    _value = value;
                }

                this.Add(key, _value);

            }
            catch (Exception ex)
            {
                Logs.doTryLog("RegistryProperties.Add2.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);

            }
        }

        public object Get(object key)
        {
            return Get(key, false);
        }

        /// <summary>
        /// Reads the main path first. The mirror is read only when the result is still null,
        /// whether the key or value is missing or the read threw. Errors on the mirror read are not
        /// logged.
        /// </summary>
        private object Get(object key, bool wow6432)
        {

            object returnValue = null;


            string lRegistryKeyName = wow6432 ? wow6432registryKeyName : registryKeyName;
            try
            {
                using (RegistryKey registryKey = OpenSubKey(rootRegistryKey, lRegistryKeyName, options))
                {

                    if (registryKey != null)
                    {
                        returnValue = registryKey.GetValue((string)key);
                        if (returnValue != null)
                        {
                            // Every stored value, encrypted or not, is converted to text and
                            // passed through MagicDecrypt.
                            returnValue = CryptUtils.MagicDecrypt(returnValue.ToString());
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                if (wow6432 == false)
                {
                    Logs.doTryLog("RegistryProperties.Get.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                }
            }


            if (wow6432 == false && returnValue == null && wow6432registryKeyName != null)
            {
                returnValue = Get(key, true);
            }

            return returnValue;


        }

        public void Remove(object key)
        {
            RemoveInternal(key, false);
        }

        /// <summary>
        /// Opens the key writable; passing false to DeleteValue makes a missing value no error. The
        /// mirror path is then removed the same way, without logging its errors.
        /// </summary>
        private void RemoveInternal(object key, bool wow6432)
        {
            string lRegistryKeyName = wow6432 ? wow6432registryKeyName : registryKeyName;
            try
            {
                using (RegistryKey registryKey = OpenSubKey(rootRegistryKey, lRegistryKeyName, true, options))
                {
                    if (registryKey != null)
                    {
                        registryKey.DeleteValue((string)key, false);

                    }
                }
            }
            catch (Exception ex)
            {
                if (wow6432 == false)
                {
                    Logs.doTryLog("RegistryProperties.Remove.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
                }
            }

            if (wow6432 == false && wow6432registryKeyName != null)
            {
                RemoveInternal(key, true);
            }

        }

        /// <summary>
        /// Deletes whole key trees, so subkeys are removed as well as values. The mirror deletion
        /// comes first in the same try, so if it throws, the main key is left in place.
        /// </summary>
        public void Clear()
        {
            try
            {
                // Clear deletes the WOW6432Node copy too, so Get does not fall back to it.
                if (wow6432registryKeyName != null)
                {
                    rootRegistryKey.DeleteSubKeyTree(wow6432registryKeyName, false);
                }
                // The one-argument DeleteSubKeyTree throws when the key is missing; the catch
                // below logs it.
                rootRegistryKey.DeleteSubKeyTree(registryKeyName);
            }
            catch (Exception ex)
            {
                Logs.doTryLog("RegistryProperties.Clear.Exception-->" + ex.Message.ToString(), LogSeverity.Informational);
            }
        }


        public bool Contains(object key)
        {
            bool returnValue = false;

            if (this.Get(key) != null)
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Empty, because Add and Remove write to the registry at once.
        /// </summary>
        public void Flush()
        {

        }

        /// <summary>
        /// Empty, because every read opens the key anew.
        /// </summary>
        public void Refresh()
        {


        }

        /// <summary>
        /// Builds a new Hashtable from Keys, with each value from Get.
        /// </summary>
        public IDictionary GetDictionary()
        {
            IDictionary returnHashtable = new Hashtable();

            ICollection t = this.Keys;
            if (t != null)
            {
                foreach (String key in t)
                {

                    returnHashtable[key] = this.Get(key);

                }
            }
            return returnHashtable;
        }



        private static RegistryKey OpenSubKey(RegistryKey rootRegistryKey, String registryKeyName, RegPropOptions options)
        {
            return OpenSubKey(rootRegistryKey, registryKeyName, false, options);
        }

        /// <summary>
        /// Maps the preference to a Reg6432 view flag; preferDefault and any unknown value map to
        /// None.
        /// </summary>
        private static Reg6432.RegWow64Options ConvertOptions(RegPropOptions options)
        {
            switch (options)
            {
                case RegPropOptions.preferDefault:
                    return Reg6432.RegWow64Options.None;
                case RegPropOptions.prefer64bit:
                    return Reg6432.RegWow64Options.KEY_WOW64_64KEY;
                case RegPropOptions.prefer32bit:
                    return Reg6432.RegWow64Options.KEY_WOW64_32KEY;
                default:
                    return Reg6432.RegWow64Options.None;

            }
        }

        /// <summary>
        /// The specific view is tried only when options is not preferDefault and the system is
        /// 64-bit. If that throws or returns null, the standard OpenSubKey uses the process's own
        /// view. The result is null when the key does not exist, and callers check for that.
        /// </summary>
        private static RegistryKey OpenSubKey(RegistryKey rootRegistryKey, String registryKeyName, bool writeable, RegPropOptions options)
        {
            RegistryKey returnValue = null;
            if (options != RegPropOptions.preferDefault && global::Sentinel.EnvironmentEx.Is64BitOperatingSystem)
            {
                try
                {
                    returnValue = Reg6432._openSubKey(rootRegistryKey, registryKeyName, writeable, ConvertOptions(options));

                }
                catch (Exception ex)
                {


                }

            }

            if (returnValue == null)
            {
                returnValue = rootRegistryKey.OpenSubKey(registryKeyName, writeable);
            }
            return returnValue;
        }


        private static RegistryKey CreateSubKey(RegistryKey rootRegistryKey, String registryKeyName)
        {
            return CreateSubKey(rootRegistryKey, registryKeyName, RegPropOptions.preferDefault);
        }
        /// <summary>
        /// Follows the same rule as OpenSubKey: the specific view is tried first when requested,
        /// with a fallback to the standard CreateSubKey.
        /// </summary>
        private static RegistryKey CreateSubKey(RegistryKey rootRegistryKey, String registryKeyName, RegPropOptions options)
        {
            RegistryKey returnValue = null;
            if (options != RegPropOptions.preferDefault && global::Sentinel.EnvironmentEx.Is64BitOperatingSystem)
            {
                try
                {
                    returnValue = Reg6432._createSubKey(rootRegistryKey, registryKeyName, ConvertOptions(options));

                }
                catch (Exception ex)
                {


                }

            }

            if (returnValue == null)
            {
                returnValue = rootRegistryKey.CreateSubKey(registryKeyName);
            }
            return returnValue;

        }




    }
}
