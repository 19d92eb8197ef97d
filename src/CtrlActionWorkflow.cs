/*
 * Creates a new workflow window and shows it. The window's name is what GetAvaliableWorkflowName
 * returns for the workflow node caption resource. Any exception is passed whole to the output. The
 * command is always enabled and never shown as checked.
 */
using System;
using System.Windows.Forms;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;


namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionWorkflow 的摘要说明。
    /// </summary>
    class CtrlActionWorkflow : CtrlAction
    {
        public CtrlActionWorkflow(IBaseItem caller)
            : base(caller)
        {

        }

        public override void Run()
        {
            try
            {
                string name = SuperMap.Desktop.CommonToolkit.WorkflowWrap.GetAvaliableWorkflowName(SuperMap.Desktop.Properties.CoreResources.String_WorkspaceNodeCaptionWorkflow, "", false, false);
                FormWorkflow formWorkflow = new FormWorkflow(name);
                formWorkflow.Show();
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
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

    }
}
