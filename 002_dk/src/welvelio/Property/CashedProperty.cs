/*
 * Caches one setting read through Props and keeps the last value read. The constructor hands
 * ReadValue and the refresh interval to DoWorkAtMostEvery, and GetValue calls DoWorkIfItIsTime on
 * it under a lock before returning that value. ReadValue picks the typed Props getter that matches
 * TYPE, passing the stored default. If the cached object cannot be cast to TYPE, GetValue returns
 * the default instead.
 */
using System;
using dk.welvelio.Log;
using dk.dalvilix.Util;
namespace dk.welvelio.Property
{
    public class CashedProperty<TYPE>
    {
        private DoWorkAtMostEvery readValue;
        private string name;
        private string key;
        private object def, lastvalue;

        public CashedProperty(string name, string key, TYPE def, int refreshIntervalms)
        {
            this.name = name;
            this.key = key;
            readValue = new DoWorkAtMostEvery(ReadValue, refreshIntervalms);
            this.def = def;


        }

        /// <summary>
        /// An empty name makes Props use its default store.
        /// </summary>
        public CashedProperty(string key, TYPE def, int refreshIntervalms)
            : this("", key, def, refreshIntervalms)
        {

        }

        public TYPE GetValue()
        {
            lock (this)
            {
                readValue.DoWorkIfItIsTime();
                try
                {

                    // Before any read, lastvalue is null: casting null to a value type such as int
                    // throws, so def is returned, while for a reference type such as string null
                    // is returned.
                    return (TYPE)this.lastvalue;
                }
                catch (Exception e)
                {
                    return (TYPE)this.def;

                }
            }
        }

        void ReadValue()
        {
           
            if (typeof(TYPE) == typeof(DateTime))
            {
                this.lastvalue = Props.GetDateTime(name, key, (DateTime)def);
                return;
            }

            if (typeof(TYPE) == typeof(int))
            {
                this.lastvalue = Props.GetInt(name, key, (int)def);
                return;
       
            }

            if (typeof(TYPE) == typeof(string))
            {
                this.lastvalue = Props.GetStr(name, key, (string)def);
                return;

            }

            if (typeof(TYPE) == typeof(bool))
            {
                // A bool is stored as an integer: 1 reads as true and any other number as false;
                // the default is passed in as 1 or 0.
                this.lastvalue = Props.GetInt(name, key, (bool)def ? 1 : 0) == 1;
                return;

            }

            // Any other TYPE gets the raw stored object with no default applied; if the cast in
            // GetValue then fails, def is returned.
            this.lastvalue = Props.Get(name, key);           
        }
    }
}
