/*
 * Toggles the active workflow form's workflow control between pan and cross modes and reports that
 * mode to the command's UI. Run, Check and Enable each look up Application.ActiveForm again as an
 * IFormWorkflow. The command therefore follows whichever form is active and does nothing when that
 * form is not a workflow form.
 */
using System;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Desktop.Controls.ProviderSetting;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.Controls;
using ControlsResources = SuperMap.Desktop.UI.Properties.ControlsResources;


namespace SuperMap.Desktop
{
    /// <summary>
    /// 模型平移
    /// </summary>
    internal class CtrlActionPan : CtrlAction
    {
        public CtrlActionPan(IBaseItem caller) : base(caller)
        {
        }

        public override void Run()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;
            if (formWorkflow != null)
            {
                // Pan switches back to Cross and any other mode switches to Pan, so repeated runs
                // alternate Pan, Cross, Pan.
                if ((formWorkflow.WorkflowControl as WorkflowControl).Action == WorkflowControlAction.Pan)
                {
                    (formWorkflow.WorkflowControl as WorkflowControl).Action = WorkflowControlAction.Cross;
                }
                else
                {
                    (formWorkflow.WorkflowControl as WorkflowControl).Action = WorkflowControlAction.Pan;
                }
            }
        }

        public override CheckState Check()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;

            // Checked only while the active form is a workflow form whose control is in Pan mode.
            if (formWorkflow == null || (formWorkflow.WorkflowControl as WorkflowControl).Action != WorkflowControlAction.Pan)
            {
                return CheckState.Unchecked;
            }
            return CheckState.Checked;
        }

        public override bool Enable()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;

            return formWorkflow != null;
        }
    }
}
