/*
 * Untyped get and set property contract, plus a typed variant whose Default and Type are both
 * System.Type.
 */
using System;

namespace dk.welvelio.Property
{
	public interface IProperty
	{
		Object GetValue();
		void SetValue(Object value);

	}
	public interface IProperty<TYPE> : IProperty
	{
		Type Default { get; }
		Type Type { get; }
		TYPE Value { get; set; }
	}
}
