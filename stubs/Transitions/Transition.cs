// Stand-in for the public MIT library "Transitions" (animated property changes), which no
// registry here serves. Only what PreviewForm calls: Transition, TransitionType_EaseInEaseOut,
// add, run. It moves int properties to their targets on a WinForms timer, easing in and out.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Transitions
{
	public class TransitionType_EaseInEaseOut
	{
		public TransitionType_EaseInEaseOut(int milliseconds) { Milliseconds = milliseconds; }

		public int Milliseconds { get; private set; }
	}

	public class Transition
	{
		readonly int milliseconds;
		readonly List<Tuple<object, PropertyInfo, int, int>> moves = new List<Tuple<object, PropertyInfo, int, int>>();

		public Transition(TransitionType_EaseInEaseOut type) { milliseconds = Math.Max(1, type.Milliseconds); }

		public void add(object target, string propertyName, object destinationValue)
		{
			PropertyInfo p = target.GetType().GetProperty(propertyName);
			moves.Add(Tuple.Create(target, p, Convert.ToInt32(p.GetValue(target, null)), Convert.ToInt32(destinationValue)));
		}

		/// <summary>
		/// Starts the moves on the calling (GUI) thread and returns at once.
		/// </summary>
		public void run()
		{
			Stopwatch clock = Stopwatch.StartNew();
			Timer timer = new Timer { Interval = 15 };
			timer.Tick += (s, e) =>
			{
				double t = Math.Min(1.0, clock.ElapsedMilliseconds / (double)milliseconds);
				double eased = t < 0.5 ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				foreach(var m in moves)
					m.Item2.SetValue(m.Item1, m.Item3 + (int)Math.Round((m.Item4 - m.Item3) * eased), null);
				if(t >= 1.0) timer.Dispose();
			};
			timer.Start();
		}
	}
}
