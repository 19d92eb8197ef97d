/*
 * Stops the workflow running in the active window by calling its Stop; when the active form is not
 * a workflow window, Run does nothing. The command is always enabled and never shows as checked.
 */
using System.Windows.Forms;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;

namespace SuperMap.Desktop
{
	/// <summary>
	/// CtrlActionProcessStop 的摘要说明。
	/// </summary>
	class CtrlActionProcessStop : SuperMap.Desktop.CtrlAction
	{
		public CtrlActionProcessStop( IBaseItem caller )
			: base( caller )
		{
		}

        public override void Run()
        {
            FormWorkflow activeForm = Application.ActiveForm as FormWorkflow;
            if (activeForm != null)
            {
                activeForm.Stop();
            }
        }

        public override bool Enable()
        {
            return true;
        }

        public override CheckState Check()
        {
            return CheckState.Unchecked;
        }

    }//End Of CtrlActionProcessStop
}
