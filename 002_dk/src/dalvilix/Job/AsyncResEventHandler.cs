/*
 * Generic handler signature that carries the sender, a typed result and an Exception.
 */
using System;
namespace dk.dalvilix.Job
{
	public delegate void AsyncResEventHandler<T>(Object sender, T result, Exception error);
}
