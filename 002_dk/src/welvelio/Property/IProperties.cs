/*
 * Settings are read and written by object key, through the indexer, Add or Get, and can also be
 * listed as keys, as values or as one IDictionary.
 */
using System.Collections;

namespace dk.welvelio.Property
{
    /// <summary>
    /// A settings store: FileProperties, RegistryProperties and, across remoting, RemoteProperties.
    /// </summary>
    public interface IProperties
    {
        object this[object key] { get; set; }
        ICollection Keys { get; }
        ICollection Values { get; }
        void Add(object key, object value);
        void Add(object key, object value, bool encrypt);
        object Get(object key);
        void Remove(object key);
        void Clear();
        bool Contains(object key);
        void Flush();
        void Refresh();
        IDictionary GetDictionary();
    }
}
