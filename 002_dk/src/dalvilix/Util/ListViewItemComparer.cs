using System;
using System.Collections;
using System.Windows.Forms;

namespace dk.dalvilix.Util
{
	/// <summary>
	/// Sorts ListView items by the text of column Col, ascending unless Assending is false.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		public ListViewItemComparer(int col)
		{
			Col = col;
			Assending = true;
		}

		public int Col { get; set; }
		public bool Assending { get; set; }

		public int Compare(object x, object y)
		{
			int c = string.Compare(Text(x), Text(y), StringComparison.CurrentCulture);
			return Assending ? c : -c;
		}

		string Text(object item)
		{
			ListViewItem.ListViewSubItemCollection sub = ((ListViewItem)item).SubItems;
			return Col < sub.Count ? sub[Col].Text : "";
		}
	}
}
