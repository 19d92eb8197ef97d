/*
 * Toggles the active workflow window's editing tool between connector mode and the pointer:
 * running the command while in connector mode returns to the pointer, and otherwise it switches to
 * connector mode. Check shows the button as checked exactly while connector mode is active. Enable
 * allows the command only when the active form is a workflow window.
 */
using System;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using System.Windows.Forms;

namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionConnectorTool 的摘要说明。
    /// </summary>
    class CtrlActionConnectorTool : CtrlAction
    {

        public CtrlActionConnectorTool(SuperMap.Desktop.IBaseItem caller)
            : base(caller)
        {

        }

        public override void Run()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;
            if (formWorkflow != null)
            {
                // Each run flips the mode, so one button both enters and leaves connector mode;
                // from any other mode it switches straight to connector.
                if ((formWorkflow.WorkflowControl as WorkflowControl).Action == WorkflowControlAction.Connector)
                {
                    (formWorkflow.WorkflowControl as WorkflowControl).Action = WorkflowControlAction.Pointer;
                }
                else
                {
                    (formWorkflow.WorkflowControl as WorkflowControl).Action = WorkflowControlAction.Connector;
                }
            }
        }//end of Run

        public override CheckState Check()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;
            if (formWorkflow != null)
            {
                if ((formWorkflow.WorkflowControl as WorkflowControl).Action == WorkflowControlAction.Connector)
                {
                    return CheckState.Checked;
                }
            }
            return CheckState.Unchecked;
        }

        public override bool Enable()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;
            return formWorkflow != null;
        }

    }//end of class CtrlActionConnectorTool
}
