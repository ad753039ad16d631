/*
 * Gets, sets and invokes members by string name, and all values are untyped.
 */
using System;
namespace dk.dalvilix.Script
{
	public interface IQuackFu
	{
		object QuackGet(String name);
		Object QuackSet(String name, Object value);
		Object QuackInvoke(String name, params Object[] args);
	}
}
