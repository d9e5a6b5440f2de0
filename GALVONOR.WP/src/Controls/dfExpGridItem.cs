/*
 * Node of a tree mapped onto DataGridView rows: each node has a header row showing its values,
 * child nodes, and an optional footer row before which new children are inserted. Setting Expanded
 * toggles visibility of descendant header rows, recursing only into children that are themselves
 * expanded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GALVONOR.WP.Controls
{
	public class dfExpGridItem
	{
		public dfExpGridItem Parent = null;
		public dfExpGridItemCollection ItemCollection = null;

		public object RefObject = null;
		public string RefObjectType = "";
		public string RefObjectValue = "";

		public int ImageIndex = -1;

		public DataGridViewRow HeaderRow = null;
		public DataGridViewRow FooterRow = null;

		bool m_Expanded = false;

		public List<dfExpGridItem> Items = new List<dfExpGridItem>();
		object[] m_ValArray = new object[0];

		public dfExpGridItem(dfExpGridItem inParent)
		{
			Parent = inParent;
			if (Parent != null) ItemCollection = Parent.ItemCollection;
		}
		public virtual object[] ValArray
		{
			get
			{
				return m_ValArray;
			}
			set
			{
				if (HeaderRow != null)
				{
					// Cell 0 is skipped and values fill cells from index 1; missing cells get new
					// hidden text columns. Example: a row with 3 cells and 4 values fills cells 1
					// and 2, then adds Column3 and Column4.
					int Index = 1;
					foreach (object V in value)
					{
						if (Index > HeaderRow.Cells.Count - 1)
						{
							DataGridViewColumn N = new DataGridViewTextBoxColumn();
							N.Visible = false;
							N.Name = "Column" + Index.ToString();
							N.HeaderText = "Column" + Index.ToString();
							HeaderRow.DataGridView.Columns.Add(N);
						}
						// A null value shows as an empty cell.
						HeaderRow.Cells[Index].Value = Convert.ToString(V);
						Index++;
					}
				}
				// Without a HeaderRow the values are only stored, not displayed.
				m_ValArray = value;
			}
		}
		public virtual DataGridViewCellStyle RowStyle()
		{
			// Nodes with children use the group style, leaf nodes the default one; ItemCollection
			// must be set.
			if (Items.Count > 0) return ItemCollection.ExpGrid._CellStyle_Group;
			return ItemCollection.ExpGrid._CellStyle_Default;
		}
		public int Level
		{
			get
			{
				// Counts Parent steps up to the collection's root, so a top-level node has level
				// 1; the node must lie under that root.
				int R = 0;
				dfExpGridItem T = this;
				while (T != ItemCollection.Item)
				{
					T = T.Parent;
					R++;
				}
				return R;
			}
		}
		public virtual bool Expanded
		{
			get
			{
				return m_Expanded;
			}
			set
			{
				// A collapsed child's own descendants are left hidden when showing.
				ShowChildren(value);
				m_Expanded = value;
			}
		}
		private void ShowChildren(bool inVisible)
		{
			foreach (dfExpGridItem I in Items)
			{
				// Each child is expected to have a HeaderRow.
				I.HeaderRow.Visible = inVisible;
				if (I.Expanded) I.ShowChildren(inVisible);
			}
		}
		public dfExpGridItem ChildByObject(object inObject)
		{
			foreach (dfExpGridItem I in Items)
			{
				// Reference comparison; the first match is returned.
				if (I.RefObject == inObject) return I;
			}
			return null;
		}
	}
}
