/*
 * Two main-window commands act on the workflow in the active window. Save-as seeds a dialog with a
 * name, stores the window's current XML in the workspace's workflow collection under the chosen
 * name, then renames the window's workflow and title to match and clears its modified flag. Save
 * hands the work to the window's own Save. Both report any exception to the application output
 * rather than letting it escape.
 */
using SuperMap.Desktop.CommonToolkit;
using SuperMap.Desktop.Properties;
using System;
using System.Windows.Forms;
using SuperMap.Data;

namespace SuperMap.Desktop
{
    /// <summary>
    /// 工作流窗口另存为流程
    /// </summary>
    class CtrlActionWorkflowWndSaveAs:CtrlAction
    {
        public CtrlActionWorkflowWndSaveAs(SuperMap.Desktop.IBaseItem caller)
            : base(caller)
        { 
            
        }

        public override void Run()
        {
            try
            {
                IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;
                Workflows workflows = (Application.ActiveApplication.Workspace as DesktopWorkspace).Workflows;
                if (formWorkflow!=null)
                {
                    string workflowName = SuperMap.Desktop.CommonToolkit.WorkflowWrap.GetAvaliableWorkflowName(formWorkflow.Workflow.Name, string.Empty, true, false);
                    _FormSaveAsWorkflow formSaveAsWorkflow = new _FormSaveAsWorkflow();
                    formSaveAsWorkflow.WorkflowName = workflowName;

                    if (formSaveAsWorkflow.ShowDialog()==DialogResult.OK)
                    {
                        // The XML is taken and the entry is added before the window is renamed, so
                        // a failing Add leaves the window's name and title unchanged.
                        string xml = (formWorkflow as FormWorkflow).ToXML();
                        workflows.Add(formSaveAsWorkflow.WorkflowName, xml);
                        formWorkflow.Workflow.Name = formSaveAsWorkflow.WorkflowName;
                        (formWorkflow as FormWorkflow).Text = formSaveAsWorkflow.WorkflowName;
                        // Clearing the flag marks the window as matching what was just stored.
                        formWorkflow.Workflow.IsModified = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception);
            }
        }

    }

    /// <summary>
    /// 主窗体保存工作流
    /// </summary>
   class CtrlActionWorkflowSave :CtrlAction
    {
       public CtrlActionWorkflowSave(SuperMap.Desktop.IBaseItem caller)  : base(caller)
       { 
           
       }

       public override void Run()
       {
           try
           {
               IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;
               if (formWorkflow !=null)
               {
                   formWorkflow.Save();
               }

           }
           catch (Exception ex)
           {
               Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception);
           }
       }
    }
}
