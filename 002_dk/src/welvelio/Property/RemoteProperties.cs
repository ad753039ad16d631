/*
 * IProperties proxy for .NET Remoting. Every member forwards to the instance given at construction
 * or, when none was given, to Props.GetProps(), looked up again on each call. The lease override
 * keeps the remoted object alive indefinitely, so clients in other AppDomains can hold it.
 */
using System;
using System.Collections.Generic;
using dk.dalvilix.Util;
using System.Collections;

namespace dk.welvelio.Property
{
    public class RemoteProperties : MarshalByRefObject, IProperties
    {
        private IProperties internalProperties;

        public RemoteProperties()
        {
        }

        public RemoteProperties(IProperties properties)
        {
            internalProperties = properties;
        }

        public override object InitializeLifetimeService()
        {
            System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();

            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                // A zero initial lease time means the lease never expires.
                lease.InitialLeaseTime = TimeSpan.Zero;
            }
            return lease;
        }

        private IProperties getprops()
        {
            // The field is set only by the constructor, so a wrapped instance given there is used
            // for every call.
            if (internalProperties != null)
                return internalProperties;

            return Props.GetProps();
        }

        #region IProperties Members

        
        public object this[object key]
        {
            get
            {
                return getprops()[key];
            }
            set
            {
                // Writes go to whichever store getprops returns at that moment; with no wrapped
                // instance they change the global properties.
                getprops()[key] = value;
            }
        }

        public ICollection Keys
        {
            get
            {
                return getprops().Keys;
            }
        }

        public ICollection Values
        {
            get
            {
                return getprops().Values;
            }
        }

        public void Add(object key, object value)
        {
            getprops().Add(key, value);
        }
        /// <summary>
        /// Explicit interface implementation: this overload with the encrypt flag can be called
        /// only through an IProperties reference.
        /// </summary>
        void IProperties.Add(object key, object value, bool encrypt)
        {
            getprops().Add(key, value, encrypt);
        }

        public object Get(object key)
        {
            return getprops().Get(key);
        }

        public void Remove(object key)
        {
            getprops().Remove(key);
        }

        public void Clear()
        {
            getprops().Clear();
        }

        public bool Contains(object key)
        {
            return getprops().Contains(key);
        }

        public void Flush()
        {
            getprops().Flush();
        }

        public void Refresh()
        {
            getprops().Refresh();
        }

        public IDictionary GetDictionary()
        {
            return getprops().GetDictionary();
        }


        #endregion
    }
}
