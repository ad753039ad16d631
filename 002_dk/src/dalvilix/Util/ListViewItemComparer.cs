using System;
using System.Collections;
using System.Windows.Forms;

namespace dk.dalvilix.Util
{
	/// <summary>
	/// Sorts ListView items by the text of column Col, ascending unless Ascending is false.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		public ListViewItemComparer(int col)
		{
			Col = col;
			Ascending = true;
		}

		public int Col { get; set; }
		public bool Ascending { get; set; }

		public int Compare(object x, object y)
		{
			int c = string.Compare(Text(x), Text(y), StringComparison.CurrentCulture);
			return Ascending ? c : -c;
		}

		string Text(object item)
		{
			ListViewItem.ListViewSubItemCollection sub = ((ListViewItem)item).SubItems;
			return Col < sub.Count ? sub[Col].Text : "";
		}
	}
}
