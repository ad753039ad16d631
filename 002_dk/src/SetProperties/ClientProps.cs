using System;
using Sentinel;
using dk.welvelio.Property;
using Microsoft.Win32;

namespace SetProperties
{
    public class ClientProps
    {

        public ClientProps()
        {

        }

        /// <summary>
        /// Expects props[0] to be the log folder, then LocalServerHost, LocalServerPort and
        /// ClientPort at 1 to 3, with an optional ClientIdentifier at 4. Fewer than 4 fields throws
        /// an IndexOutOfRangeException. The values go to HKCU Software\Sentinel together with
        /// UseLocalUserProps=1, so the client reads that key as its default store.
        /// </summary>
        public void SetProperties(String[] props)
        {

            IProperties regProp = new RegistryProperties(Registry.CurrentUser, @"Software\Sentinel");

            regProp.Add(Constants.localServerHostPropName, props[1]);
            regProp.Add(Constants.localServerPortPropName, props[2]);
            regProp.Add(Constants.clientPortPropName, props[3]);

            if (props.Length > 4)
            {
                regProp.Add(Constants.ClientIdentifierPropName, props[4]);
            }

            regProp.Add("UseLocalUserProps", "1");

            regProp.Flush();

        }

    }
}
