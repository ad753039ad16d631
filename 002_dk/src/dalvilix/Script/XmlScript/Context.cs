using System;
using System.Collections;
using System.ComponentModel.Design;

namespace dk.dalvilix.Script.XmlScript
{
	/// <summary>
	/// Script context: named values, and services looked up by type.
	/// </summary>
	public class Context : Hashtable, IContext
	{
		ServiceContainer services = new ServiceContainer();

		public void AddService(Type type, object service)
		{
			services.AddService(type, service);
		}
		public object GetService(Type type)
		{
			return services.GetService(type);
		}
		public T GetService<T>()
		{
			return (T)GetService(typeof(T));
		}
	}

	/// <summary>
	/// Locals over a parent context: a name that is no local is read from the parent, and services
	/// come from the parent. A write to a name that is no local makes a local, or with writeThrough
	/// goes to the parent. Count and enumeration cover the locals only.
	/// </summary>
	public class SubContext : Hashtable, IContext
	{
		IDictionary parent;
		bool writeThrough;

		public SubContext(IDictionary parent) : this(null, parent, false) { }
		public SubContext(IDictionary locals, IDictionary parent, bool writeThrough)
		{
			this.parent = parent;
			this.writeThrough = writeThrough;
			if (locals != null)
				foreach (DictionaryEntry e in locals)
					AddAsLocal(e.Key, e.Value);
		}

		public override object this[object key]
		{
			get { return base.ContainsKey(key) ? base[key] : parent[key]; }
			set
			{
				if (writeThrough && !base.ContainsKey(key))
					parent[key] = value;
				else
					base[key] = value;
			}
		}
		public override bool ContainsKey(object key)
		{
			return base.ContainsKey(key) || parent.Contains(key);
		}
		public void AddAsLocal(object name, object value)
		{
			base[name] = value;
		}
		public object GetLocal(object name)
		{
			return base[name];
		}

		public object GetService(Type type)
		{
			IServiceProvider sp = parent as IServiceProvider;
			return sp == null ? null : sp.GetService(type);
		}
		public T GetService<T>()
		{
			return (T)GetService(typeof(T));
		}
	}
}
