/*
 * Cursor literal for scripts, kept both as a WinForms Cursor in Value and as the Name it came
 * from. setval maps a name to a stock cursor with a case-sensitive switch, while the static
 * Name2Cursor and Cursor2Name use lazily built, case-insensitive lookup tables shared by all
 * instances. Name is what gets written back out, both by AsString and as the hard-coded operand.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Collections;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
	public class XCursor : XConstant<System.Windows.Forms.Cursor>
	{
		/// <summary>
		/// Reverse table built from name2cursor on first use; it is null until then.
		/// </summary>
		static Dictionary<Cursor, String> cursor2name;
		/// <summary>
		/// Name-to-cursor table with case-insensitive keys, filled on the first call of
		/// GetName2Cursor.
		/// </summary>
		static Dictionary<String, Cursor> name2cursor;

		public XCursor() { }
		public XCursor(string name) {
			setval(name);
		}
		/// <summary>
		/// Name comes from the reverse table, so a cursor that is not one of the stock ones is
		/// named "default" in lowercase.
		/// </summary>
		public XCursor(Cursor val)
		{
			Value = val;
			Name = Cursor2Name(val);
		}

		public string Name { get; private set; }

		public override void setval(string val)
		{
			// Name keeps the text exactly as given; because the switch is case-sensitive, "hand"
			// or an unknown name sets Value to Cursors.Default while Name stays "hand".
			Name = val;
			switch (val)
			{
				case "AppStarting": 
					Value = Cursors.AppStarting;
					break;
				case "Arrow": 
					Value = Cursors.Arrow;
					break;
				case "Cross":
					Value = Cursors.Cross;
					break;
				case "Default":
					Value = Cursors.Default;
					break;
				case "Hand":
					Value = Cursors.Hand;
					break;
				case "Help":
					Value = Cursors.Help;
					break;
				case "HSplit":
					Value = Cursors.HSplit;
					break;
				case "IBeam":
					Value = Cursors.IBeam;
					break;
				case "No":
					Value = Cursors.No;
					break;
				case "NoMove2D":
					Value = Cursors.NoMove2D;
					break;
				case "NoMoveHoriz":
					Value = Cursors.NoMoveHoriz;
					break;
				case "NoMoveVert":
					Value = Cursors.NoMoveVert;
					break;
				case "PanEast":
					Value = Cursors.PanEast;
					break;
				case "PanNE":
					Value = Cursors.PanNE;
					break;
				case "PanNorth":
					Value = Cursors.PanNorth;
					break;
				case "PanNW":
					Value = Cursors.PanNW;
					break;
				case "PanSouth":
					Value = Cursors.PanSouth;
					break;
				case "PanSW":
					Value = Cursors.PanSW;
					break;
				case "PanWest":
					Value = Cursors.PanWest;
					break;
				case "SizeAll":
					Value = Cursors.SizeAll;
					break;
				case "SizeNESW":
					Value = Cursors.SizeNESW;
					break;
				case "SizeNS":
					Value = Cursors.SizeNS;
					break;
				case "SizeNWSE":
					Value = Cursors.SizeNWSE;
					break;
				case "SizeWE":
					Value = Cursors.SizeWE;
					break;
				case "UpArrow":
					Value = Cursors.UpArrow;
					break;
				case "VSplit":
					Value = Cursors.VSplit;
					break;
				case "WaitCursor":
					Value = Cursors.WaitCursor;
					break;
				default:
					Value = Cursors.Default;
					break;
			}
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("new Cursor('" + Name + "')");
		}

		override protected IEnumerable<object> GetHardCodedOperands()
		{
			yield return Name;
		}

		/// <summary>
		/// Unlike setval, this lookup ignores case, so "hand" gives Cursors.Hand; unknown names
		/// give Cursors.Default.
		/// </summary>
		public static Cursor Name2Cursor(string cursorname)
		{
			if (GetName2Cursor().ContainsKey(cursorname))
			{
				return GetName2Cursor()[cursorname];
			}
			return Cursors.Default;
		}
		/// <summary>
		/// Unknown cursors give lowercase "default", which still resolves to Cursors.Default
		/// through the case-insensitive table.
		/// </summary>
		public static string Cursor2Name(Cursor cursor)
		{
			if (GetCursor2name().ContainsKey(cursor))
			{
				return GetCursor2name()[cursor];
			}
			return "default";
		}

		static Dictionary<Cursor, string> GetCursor2name()
		{
			// Locking on the type object makes concurrent first calls build the table only once;
			// GetName2Cursor takes the same lock again from inside, which works because C# locks
			// are reentrant for the thread that holds them.
			lock (typeof(XCursor))
			{
				if (cursor2name == null)
				{
					cursor2name = new Dictionary<Cursor, string>();
					foreach (var e in GetName2Cursor())
					{
						// The ContainsKey guard keeps the first name if two names ever map to the
						// same Cursor object, because Add would throw on a duplicate key.
						if (!cursor2name.ContainsKey(e.Value))
						{
							cursor2name.Add(e.Value, e.Key);
						}
					}
				}
			}
			return cursor2name;
		}

		static Dictionary<String, Cursor> GetName2Cursor()
		{
			lock (typeof(XCursor))
			{
				if (name2cursor == null)
				{
					// InvariantCultureIgnoreCase makes "IBeam", "ibeam" and "IBEAM" one key.
					name2cursor = new Dictionary<String, Cursor>(StringComparer.InvariantCultureIgnoreCase){
						{"AppStarting",Cursors.AppStarting},
						{"Arrow",Cursors.Arrow},
						{"Cross",Cursors.Cross},
						{"Default",Cursors.Default},
						{"Hand",Cursors.Hand},
						{"Help",Cursors.Help},
						{"HSplit",Cursors.HSplit},
						{"IBeam",Cursors.IBeam},
						{"No",Cursors.No},
						{"NoMove2D",Cursors.NoMove2D},
						{"NoMoveHoriz",Cursors.NoMoveHoriz},
						{"NoMoveVert",Cursors.NoMoveVert},
						{"PanEast",Cursors.PanEast},
						{"PanNE",Cursors.PanNE},
						{"PanNorth",Cursors.PanNorth},
						{"PanNW",Cursors.PanNW},
						{"PanSouth",Cursors.PanSouth},
						{"PanSW",Cursors.PanSW},
						{"PanWest",Cursors.PanWest},
						{"SizeAll",Cursors.SizeAll},
						{"SizeNESW",Cursors.SizeNESW},
						{"SizeNS",Cursors.SizeNS},
						{"SizeNWSE",Cursors.SizeNWSE},
						{"SizeWE",Cursors.SizeWE},
						{"UpArrow",Cursors.UpArrow},
						{"VSplit",Cursors.VSplit},
						{"WaitCursor",Cursors.WaitCursor}
					};
				}
			}
			return name2cursor;
		}
	}

}
