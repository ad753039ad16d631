/*
 * A typed setting bound to a store name and a key, read and written through Props. Reading gets
 * the stored text with Props.GetStr and converts it with Convert.ChangeType, returning Default
 * when the text is missing or cannot be converted. Writing converts the value to text and calls
 * Props.Add, which refreshes, adds and flushes the store. Subclasses can override both
 * conversions, and GetValue and SetValue give untyped access through IProperty.
 */
using System;
using Sentinel;
using dk.welvelio.Log;
namespace dk.welvelio.Property
{
    public class Property<T> : IProperty<T>, IProperty
    {
        public string Name { get; private set; }
        public string Key   { get; private set; }
        public T Default { get; private set; }
        public Type Type { get { return typeof(T); } }
        /// <summary>
        /// Reached through IProperty&lt;T&gt;, Default returns typeof(T), not the default value.
        /// </summary>
        Type IProperty<T>.Default { get { return typeof(T); } }

        public Property(string name, string key, T def)
        {
            Name = name;
            Key = key;
            Default = def;
        }

        protected virtual string ConvertToString(T t)
        {
            return (string)Convert.ChangeType(t, typeof(string));
        }

        protected virtual T ConvertFromString(string str)
        {
            // For example, with T as int, "42" gives 42, while "abc" throws FormatException, which
            // Value catches before returning Default.
            return (T)Convert.ChangeType(str, typeof(T));
        }

        public T Value
        {
            get
            {
                try
                {
                    String str = Props.GetStr(this.Name, this.Key, null);
                    if (str == null)
                        return Default;
                    return this.ConvertFromString(str);
                }
                catch (Exception)
                {
                }
                return Default;
            }
            set
            {
                Props.Add(this.Name, this.Key, this.ConvertToString(value));
            }
        }

        public object GetValue()
        {
            return Value;
        }

        public void SetValue(object value)
        {
            // A value of another type throws InvalidCastException, and so does null when T is a
            // value type.
            Value = (T)value;
        }

        
    }
}
