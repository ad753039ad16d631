/*
 * Signature for a command with no parameters that returns an untyped Object.
 */
using System;

namespace dk.dalvilix.GUI
{
	public delegate Object ThreadCommandDelegate();
}
