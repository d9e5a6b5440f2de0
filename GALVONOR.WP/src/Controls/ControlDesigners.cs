/*
 * Designers for two composite controls. They expose inner controls to the forms designer under the
 * given names, so those controls can be edited at design time: the navigation block's child panel,
 * and the edit form's tab control, first page and OK, Apply and Cancel buttons.
 */
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace GALVONOR.WP.Controls
{
    class ControlDesigner_dfNavBarBlock : ControlDesigner
    {
        public override void Initialize(IComponent comp)
        {
            base.Initialize(comp);
            dfNavBarBlock MyControl = (dfNavBarBlock)comp;
            //Here we change the Control's behavior
            //in design mode
            EnableDesignMode(MyControl.ChildPanel, "Panel");
        }
    }
}

namespace GALVONOR.WP
{
    class ControlDesigner_dfEditItemForm : ControlDesigner
    { 
        public override void Initialize(IComponent comp)
        {
            base.Initialize(comp);
            dfEditItemForm MyControl = (dfEditItemForm)comp;

            EnableDesignMode(MyControl.tabControl, "TabControl");
            EnableDesignMode(MyControl.tabPage1, "TabPage");
            EnableDesignMode(MyControl.btnOK, "btnOk");
            EnableDesignMode(MyControl.btnApply, "btnApply");
            EnableDesignMode(MyControl.btnCancel, "btnCancel");
        }

    }
}
