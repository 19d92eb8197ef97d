/*
 * Checks the active workflow for errors on demand. Run resets the workflow, then calls
 * IsReady(true), and prints a no-error message only when that returns true. Enable allows the
 * check only when the workflow's process matrix holds at least one node that is an
 * IWorkFlowProcess.
 */
using System.Collections.Generic;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;


namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionProcessCheck 的摘要说明。
    /// </summary>
    class CtrlActionProcessCheck : CtrlAction
    {
        public CtrlActionProcessCheck(SuperMap.Desktop.IBaseItem caller)
            : base(caller)
        {

        }

        public override void Run()
        {
            IForm activeForm = Application.ActiveForm;
            if (activeForm is IFormWorkflow)
            {
                Workflow workflow = ((IFormWorkflow)activeForm).Workflow as Workflow;
                workflow.Reset();
                if (workflow.IsReady(true))
                {
                    Application.ActiveApplication.Output.Output(WorkflowResources.String_WorkflowNoError,InfoType.Message );
                }
            }
        }

        public override bool Enable()
        {
            bool enabled = false;
            IFormWorkflow activeForm = Application.ActiveForm as IFormWorkflow;
            if (activeForm != null)
            {
                List<IProcessItem> items = ((Workflow)activeForm.Workflow).ProcessMatrix.Nodes;
                // FindAll builds a new list, so the filter leaves the matrix's own node list
                // untouched; a matrix with only non-process nodes keeps the command disabled.
                items = items.FindAll(item => item is IWorkFlowProcess);
                enabled = items.Count > 0;
            }
            return enabled;
        }
    }//end of class CtrlActionProcessCheck
}
