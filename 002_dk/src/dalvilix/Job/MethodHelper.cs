/*
 * Returns the MethodInfo behind a delegate. The extra arguments are never read; their only job is
 * to fix the generic types, so that a method group with several overloads can be passed. Example:
 * VMethod(Foo, 0, "x") picks Foo(int, string), because T1 = int and T2 = string come from the
 * dummies. VMethod takes actions, Method takes functions.
 */
using System;
using System.Reflection;

namespace dk.dalvilix.Job
{
	public static class MethodHelper
	{
		public static MethodInfo VMethod(Action a) { return a.Method; }
		public static MethodInfo VMethod<T1>(Action<T1> a, T1 unused1) { return a.Method;}
		public static MethodInfo VMethod<T1, T2>(Action<T1, T2> a, T1 unused1, T2 unused2) { return a.Method; }
		public static MethodInfo VMethod<T1, T2, T3>(Action<T1, T2, T3> a, T1 unused1, T2 unused2, T3 unused3) { return a.Method; }
		public static MethodInfo VMethod<T1, T2, T3, T4>(Action<T1, T2,T3, T4> a, T1 unused1, T2 unused2, T3 unused3, T4 unused4) { return a.Method; }

        public static MethodInfo Method<R>(Func<R> f) { return f.Method; }
        public static MethodInfo Method<T1, R>(Func<T1, R> f, T1 unused1) { return f.Method; }
        public static MethodInfo Method<T1, T2, R>(Func<T1, T2, R> f, T1 unused1, T2 unused2) { return f.Method; }
        public static MethodInfo Method<T1, T2, T3, R>(Func<T1, T2, T3, R> f, T1 unused1, T2 unused2, T3 unused3) { return f.Method; }
        public static MethodInfo Method<T1, T2, T3, T4, R>(Func<T1, T2, T3, T4, R> f, T1 unused1, T2 unused2, T3 unused3, T4 unused4) { return f.Method; }
	}
}
