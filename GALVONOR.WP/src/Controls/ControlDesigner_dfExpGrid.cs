/*
 * Design-time designer for dfExpGrid that, after base setup, lets the grid's panel2 be edited as a
 * child surface in the form designer.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace GALVONOR.WP.Controls
{
	class ControlDesigner_dfExpGrid : ParentControlDesigner
	{
		public override void Initialize(IComponent comp)
		{
			base.Initialize(comp);
			dfExpGrid c = (dfExpGrid)comp;
			EnableDesignMode(c.panel2, "panel2");
		}
	}
}
