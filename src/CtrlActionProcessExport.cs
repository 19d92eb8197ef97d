/*
 * Exports the active workflow window's model to a file chosen in a save dialog. The dialog's
 * default file name is the workflow's name. A success message naming the path goes to the output
 * only when the write reports success. Exceptions are reported to the output as information rather
 * than thrown, and Enable limits the command to times when a workflow window is active.
 */
using System;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using System.Windows.Forms;

namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionProcessExport 的摘要说明。
    /// </summary>
    class CtrlActionProcessExport : CtrlAction
    {
        public CtrlActionProcessExport(SuperMap.Desktop.IBaseItem caller)
            : base(caller)
        {
        }

        public override void Run()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = SuperMap.Desktop.UI.Properties.ControlsResources.String_SaveModelFileFilter;
                IFormWorkflow activeForm = Application.ActiveForm as IFormWorkflow;
                string defaultWorkflowFileName = string.Empty;
                if (activeForm != null)
                {
                    defaultWorkflowFileName = activeForm.Workflow.Name;
                }
                saveFileDialog.FileName = defaultWorkflowFileName;
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string filepath = saveFileDialog.FileName;
                    // The write happens only when a workflow name was found; with no active
                    // workflow window or an empty name, pressing OK writes nothing and prints
                    // nothing.
                    if (!string.IsNullOrEmpty(defaultWorkflowFileName) && SuperMap.Desktop.CommonToolkit.CommonTools.WriteToFile(filepath, (activeForm as FormWorkflow).ToXML()))
                    {
                        Application.ActiveApplication.Output.Output(String.Format(WorkflowResources.String_Output_ModelFile_Succeed, filepath));
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Information);
            }
        }

        public override bool Enable()
        {
            IFormWorkflow activeForm = Application.ActiveForm as IFormWorkflow;
            return activeForm != null;
        }
    }//End Of CtrlActionProcessExport
}
