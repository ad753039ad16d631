/*
 * Wraps any value in a function that always returns it.
 */
using System;

namespace dk.dalvilix.Job
{
	public static class GeneralExtensions
	{
		public static Func<T> GetSelfAsProvider<T>(this T self)
		{
			return () => self;
		}
	}
}
