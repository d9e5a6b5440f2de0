/*
 * Owns the dfExpGridItem tree for a dfExpGrid, rooted at a hidden item whose header and footer are
 * two hidden rows added on construction. Add inserts each new node's row directly above its
 * parent's footer by copying row 0, so children appear under the parent in insertion order; a
 * RefObject already held by a child updates that child instead.
 */
using System;
using System.Windows.Forms;

namespace GALVONOR.WP.Controls
{
	public class dfExpGridItemCollection
	{
		public dfExpGrid ExpGrid = null;
		public dfExpGridItem Item = null;

		public dfExpGridItemCollection(dfExpGrid inExpGrid)
		{
			ExpGrid = inExpGrid;
			Item = new dfExpGridItem(null);
			Item.ItemCollection = this;
			DataGridViewRow RowHeader = ExpGrid.dataGridView1.Rows[ExpGrid.dataGridView1.Rows.Add()];
			RowHeader.Visible = false;
			Item.HeaderRow = RowHeader;

			DataGridViewRow RowFooter = ExpGrid.dataGridView1.Rows[ExpGrid.dataGridView1.Rows.Add()];
			RowFooter.Visible = false;
			Item.FooterRow = RowFooter;

		}
		public dfExpGridItem Add(dfExpGridItem inParent, object[] inData, object inRefObject, string inObjectType, string inObjectValue)
		{
			// A null parent means the root.
			if (inParent == null) inParent = Item;
			dfExpGridItem Child;

			// Repeated Add calls with the same non-null RefObject refresh the existing node's
			// type, value and data instead of adding another row.
			if ((inRefObject != null) && (inParent.ChildByObject(inRefObject) != null))
			{
				Child = inParent.ChildByObject(inRefObject);
				Child.RefObjectType = inObjectType;
				Child.RefObjectValue = inObjectValue;
			}
			else
			{
				Child = new dfExpGridItem(inParent);
				Child.RefObject = inRefObject;
				Child.RefObjectType = inObjectType;
				Child.RefObjectValue = inObjectValue;

				if (inParent.FooterRow == null)
				{
					// A parent gets its footer right below its header when its first child is
					// added.
					int FooterRowIndex = inParent.HeaderRow.Index + 1;
					ExpGrid.dataGridView1.Rows.InsertCopy(0, FooterRowIndex);
					inParent.FooterRow = ExpGrid.dataGridView1.Rows[FooterRowIndex];
					// Mono's InsertCopy does not copy the hidden state of row 0.
					inParent.FooterRow.Visible = false;
				}
				int RowIndex = inParent.FooterRow.Index;
				ExpGrid.dataGridView1.Rows.InsertCopy(0, RowIndex);

				DataGridViewRow RowHeader = ExpGrid.dataGridView1.Rows[RowIndex];
				// Top-level rows are always shown; deeper rows only when the parent is expanded
				// and itself visible.
				if (inParent == Item)
					RowHeader.Visible = true;
				else
					RowHeader.Visible = inParent.Expanded && inParent.HeaderRow.Visible;
				inParent.Items.Add(Child);

				Child.HeaderRow = RowHeader;
				RowHeader.Tag = Child;
			}
			Child.ValArray = inData;

			return Child;
		}
	}
}
