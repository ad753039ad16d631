/*
 * A static registry of named IProperties stores, in which the empty name is the default store.
 * Each call looks up its store by name, falling back to the default store and then to a new
 * FileProperties. Add and Remove refresh the store before the change and flush it after, and Get
 * refreshes first, so file-backed stores are reread on every call. The typed getters wrap Get and
 * return the caller's default when the value is missing or does not convert. The async getters run
 * the same lookups through Invokable.
 */
using System;
using System.Collections.Generic;
using dk.welvelio.Property;
using dk.dalvilix.Job;
using Sentinel;

namespace dk.welvelio.Property
{
    public class Props
    {
        /// <summary>
        /// Maps a store name to its store; the empty name is the default store.
        /// </summary>
        static Dictionary<string, IProperties> propsList = new Dictionary<string, IProperties>(); 

        static IAsyncExecuter invokable = new DummyInvokable();
        public static IAsyncExecuter Invokable
        {
            private get
            {
                return Props.invokable;
            }
            set
            {
                // A null assignment is ignored, so Invokable keeps a non-null executer.
                if(value != null)
                    Props.invokable = value;
            }
        }


        public static void SetProps(IProperties prop)
        {
            SetProps("", prop);
        }

        public static void SetProps(string name, IProperties prop)
        {
            propsList[name] = prop;
        }

        public static IProperties GetProps()
        {
            return GetProps("");
        }

        private static IProperties TryGetProps(string name)
        {
            if (propsList.ContainsKey(name))
                return propsList[name];
            else
                return null;
        }

        /// <summary>
        /// Example: GetProps("x") with only "" registered returns the "" store. When nothing is
        /// registered, a new FileProperties is built for the default file and not registered, so
        /// every such call makes an instance that rereads the file in its constructor.
        /// </summary>
        public static IProperties GetProps(string name)
        {
            IProperties prop = TryGetProps(name);
            if (prop == null && name != "")
                prop = GetProps();
            if (prop == null)
                prop = new FileProperties();
            return prop;
        }

        public static void Add(object key, object value)
        {
            Props.Add("", key, value);
        }

        public static void Add(object key, object value, bool encrypt)
        {
            Props.Add("", key, value, encrypt);
        }

        /// <summary>
        /// Refreshing first means the change is merged over the current file, and flushing
        /// afterwards puts it on disk before the call returns. For RegistryProperties, Refresh and
        /// Flush do nothing.
        /// </summary>
        public static void Add(string name, object key, object value)
        {
            Props.Refresh(name);
            Props.GetProps(name).Add(key, value);
            Props.Flush(name);
        }

        public static void Add(string name, object key, object value, bool encrypt)
        {
            Props.Refresh(name);

            Props.GetProps(name).Add(key, value, encrypt);
            Props.Flush(name);
        }

        public static object Get(object key)
        {
            return Props.Get("", key);
        }


        public static object Get(string name, object key)
        {
            // Every Get against a file store rereads the file from disk.
            Props.Refresh(name);
            return Props.GetProps(name).Get(key);
        }

        public static void Remove(object key)
        {
            Props.Remove("", key);
        }
        public static void Remove(string name, object key)
        {
            Props.Refresh(name);
            Props.GetProps(name).Remove(key);
            Props.Flush(name);
        }

        public static void Flush()
        {
            Props.Flush("");
        }

        public static void Flush(string name)
        {
            Props.GetProps(name).Flush();
        }

        public static void Refresh()
        {
            Props.Refresh("");
        }

        public static void Refresh(string name)
        {
            Props.GetProps(name).Refresh();
        }


        /// <summary>
        /// Does the same lookup as GetStr, run through Invokable.
        /// </summary>
        public static IAsyncRes<string> GetStringAsync(string name, object key, string def = null)
        {
            return Props.Invokable.AsyncExec<string>(() => { return Props.GetStr(name, key, def); }, false);
        }

        public static string GetStr(string name, object key, string def)
        {

            object r = Props.Get(name, key);
            if (r != null)
            {
                if (r is string)
                    return (string)r;
                // A non-string value is returned as its ToString text; for example, a boxed 5
                // gives "5".
                return r.ToString();
            }
            return def;

        }

        public static string GetStr(object key, string def)
        {
            return Props.GetStr("", key, def);

        }

        /// <summary>
        /// Tæk servicen i adressen. Nyttigt for klienter som skal tilgange flere serverer.
        /// </summary>
        public static string GetAddress_ResetIfRequired(Constants.IAddresses addresses, string Propname, Func<Constants.IAddresses, String> def)
        {
            // def is called up to three times. When RequiresResetToDefault flags the stored value,
            // the default is written to the default store and then read back.
            string value = Props.GetStr(Propname, def(addresses));
            if (addresses.RequiresResetToDefault(value))
            {
                Props.Add(Propname, def(addresses));
                value = Props.GetStr(Propname, def(addresses));
           }
            return value;
        }
       
        /// <summary>
        /// Both read the default store and are set up when Props is first used, each with a refresh
        /// interval of 10000 ms.
        /// </summary>
        public static CashedProperty<bool> LogStates = new CashedProperty<bool>("LogStates", false, 10000);
        public static CashedProperty<int> TraceStates = new CashedProperty<int>("TraceStates", 0, 10000);

        public static int GetInt(string name, object key, int def)
        {

            // Strings are parsed with Int32.Parse and boxed ints are unboxed. Anything else, such
            // as a boxed long, makes the cast throw, and def is returned; "abc" gives def too.
            object r = Props.Get(name, key);
            try
            {
                if (r == null)
                    return def;
                if (r is string)
                    return Int32.Parse((string)r);

                return (int)r;

            }
            catch
            {
                return def;
            }
        }

        public static int GetInt(object key, int def)
        {
            return Props.GetInt("", key, def);

        }


        public static DateTime GetDateTime(string name, object key, DateTime def)
        {

            // Only string values are parsed, using the current culture; any other stored object,
            // even a boxed DateTime, gives def.
            object r = Props.Get(name, key);
            try
            {
                if (r == null)
                    return def;
                if (r is string)
                    return DateTime.Parse((string)r);
               
                return def;

            }
            catch
            {
                return def;
            }
        }

        public static IAsyncRes<DateTime> GetDateTimeAsync(string name, object key, DateTime def)
        {
            return Props.Invokable.AsyncExec<DateTime>(() => { return Props.GetDateTime(name, key, def); }, false);
        }

        public static DateTime GetDateTime(object key, DateTime def)
        {
            return Props.GetDateTime("", key, def);

        }

    }
}
