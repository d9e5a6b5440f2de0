/*
 * Tree-like grid control: a read-only DataGridView whose rows carry dfExpGridItem objects in their
 * Tag, with a docked bottom panel. Column 0 is owner-drawn with each item's level indent, expand
 * box and image. A click there toggles the item's Expanded state, and double-clicks are passed on
 * through _CellDoubleClick. Items is created in the constructor only after InitializeComponent has
 * added the columns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALVONOR.WP.Controls
{
	/// <summary>
	/// Grid of expandable rows: cell 0 shows the item's +/- box and image, a click on it
	/// expands or collapses the item; a panel can be docked below the grid.
	/// </summary>
	[Designer(typeof(ControlDesigner_dfExpGrid))]
	public class dfExpGrid : UserControl
	{
		/// <summary>
		/// Pixels of indent per item level, also used as the gap between the expand box and the
		/// image.
		/// </summary>
		const int LevelIndent = 12;

		public DataGridView dataGridView1;
		public Panel panel2;
		public dfExpGridItemCollection Items = null;

		public event DataGridViewCellEventHandler _CellDoubleClick = null;

		public dfExpGrid()
		{
			InitializeComponent();
			// The collection adds its header and footer rows, which need the grid's columns.
			Items = new dfExpGridItemCollection(this);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Panel BottomPanel { get { return panel2; } }

		public DataGridViewCellStyle _CellStyle_Default
		{
			get { return dataGridView1.DefaultCellStyle; }
			set { dataGridView1.DefaultCellStyle = value; }
		}
		public DataGridViewCellStyle _CellStyle_Group { get; set; } = new DataGridViewCellStyle();
		public DataGridViewCellStyle _CellStyle_Group2 { get; set; } = new DataGridViewCellStyle();
		public DataGridViewCellStyle _CellStyle_Column { get; set; } = new DataGridViewCellStyle();
		public DataGridViewCellStyle _CellStyle_Name { get; set; } = new DataGridViewCellStyle();
		public DataGridViewCellStyle _CellStyle_Table { get; set; } = new DataGridViewCellStyle();
		public DataGridViewCellStyle _CellStyle_Value { get; set; } = new DataGridViewCellStyle();
		public ImageList _ImageList { get; set; } = null;

		[Browsable(false)]
		public DataGridViewColumnCollection _Columns { get { return dataGridView1.Columns; } }

		[Browsable(false)]
		public dfExpGridItem _SelectedObject
		{
			get
			{
				if (dataGridView1.CurrentRow == null) return null;
				return dataGridView1.CurrentRow.Tag as dfExpGridItem;
			}
		}

		private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Only clicks in column 0 of a data row count, and items without children have nothing
			// to toggle.
			if (e.ColumnIndex != 0 || e.RowIndex < 0) return;
			dfExpGridItem I = dataGridView1.Rows[e.RowIndex].Tag as dfExpGridItem;
			if (I == null || I.Items.Count == 0) return;
			I.Expanded = !I.Expanded;
			// Repaints the cell so the box's sign follows the new state.
			dataGridView1.InvalidateCell(0, e.RowIndex);
		}

		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (_CellDoubleClick != null) _CellDoubleClick(this, e);
		}

		private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex != 0 || e.RowIndex < 0) return;
			e.PaintBackground(e.CellBounds, true);
			// Marking the event handled stops the grid's own text painting, so the cell shows only
			// the box and image.
			e.Handled = true;
			dfExpGridItem I = dataGridView1.Rows[e.RowIndex].Tag as dfExpGridItem;
			if (I == null) return;
			Rectangle B = e.CellBounds;
			// Example: a level-3 item starts at Left + 2 + 24. Its 8-pixel box is centred
			// vertically, and the image starts 12 pixels further right.
			int X = B.Left + 2 + (I.Level - 1) * LevelIndent;
			if (I.Items.Count > 0)
			{
				Rectangle Box = new Rectangle(X, B.Top + (B.Height - 9) / 2, 8, 8);
				e.Graphics.FillRectangle(Brushes.White, Box);
				e.Graphics.DrawRectangle(Pens.Gray, Box);
				e.Graphics.DrawLine(Pens.Black, Box.Left + 2, Box.Top + 4, Box.Right - 2, Box.Top + 4);
				// The horizontal stroke is always drawn; the vertical stroke turns it into a plus
				// while the item is collapsed.
				if (!I.Expanded) e.Graphics.DrawLine(Pens.Black, Box.Left + 4, Box.Top + 2, Box.Left + 4, Box.Bottom - 2);
			}
			X += LevelIndent;
			if (_ImageList != null && I.ImageIndex >= 0 && I.ImageIndex < _ImageList.Images.Count)
				_ImageList.Draw(e.Graphics, X, B.Top + (B.Height - _ImageList.ImageSize.Height) / 2, I.ImageIndex);
		}

		private void InitializeComponent()
		{
			this.dataGridView1 = new DataGridView();
			this.panel2 = new Panel();
			((ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView1.BackgroundColor = SystemColors.Window;
			this.dataGridView1.BorderStyle = BorderStyle.None;
			this.dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
			this.dataGridView1.ColumnHeadersVisible = false;
			this.dataGridView1.Dock = DockStyle.Fill;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowTemplate.Height = 18;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.TabIndex = 0;
			// Column 0 holds the +/- box and image; values fill the visible text columns 1-6,
			// later ones are added hidden by dfExpGridItem.
			for (int i = 0; i <= 6; i++)
			{
				DataGridViewColumn C = new DataGridViewTextBoxColumn();
				C.Name = "Column" + i.ToString();
				C.HeaderText = C.Name;
				C.SortMode = DataGridViewColumnSortMode.NotSortable;
				if (i == 0)
				{
					C.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
					C.Width = 3 * LevelIndent + 2 + LevelIndent + 18;
				}
				else
					C.FillWeight = (i == 1) ? 150 : 100;
				this.dataGridView1.Columns.Add(C);
			}
			this.dataGridView1.CellMouseClick += new DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
			this.dataGridView1.CellDoubleClick += new DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			this.dataGridView1.CellPainting += new DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
			// 
			// panel2
			// 
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(150, 100);
			this.panel2.TabIndex = 1;
			// 
			// dfExpGrid
			// 
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.panel2);
			this.Name = "dfExpGrid";
			this.Size = new Size(400, 300);
			((ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
