/*
 * Exports the workflow named by the first selected node in the workspace tree to an XML file the
 * user picks. The node text serves both as the default file name and as the key passed to the
 * workspace's Workflows.GetWorkflowXML. A success message with the saved path is written to the
 * output when WriteToFile returns true.
 */
using System;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Data.Conversion;
using SuperMap.Desktop.CommonToolkit;
using SuperMap.UI;
using WorkflowResource = SuperMap.Desktop.Properties.WorkflowResources;

namespace SuperMap.Desktop
{
    internal class CtrlActionWorkflowContextMenuExport : CtrlAction
    {
        public CtrlActionWorkflowContextMenuExport(IBaseItem caller)
            : base(caller)
        { 
        }

        public override void Run()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = SuperMap.Desktop.UI.Properties.ControlsResources.String_SaveModelFileFilter;

                WorkspaceControl workspaceControl = SuperMap.Desktop.UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
                // Stays empty when nothing is selected; the dialog still opens, but nothing is
                // written even if the user confirms it.
                string selectedNode = string.Empty;
                if (workspaceControl.WorkspaceTree.SelectedNodes.Length > 0)
                {
                    WorkspaceTreeNodeBase node = workspaceControl.WorkspaceTree.SelectedNodes[0] as WorkspaceTreeNodeBase;
                    selectedNode = node.Text;
                }
                saveFileDialog.FileName = selectedNode;

                if (saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(selectedNode))
                {
                    Workflows workflows = (Application.ActiveApplication.Workspace as DesktopWorkspace).Workflows;

                    if (SuperMap.Desktop.CommonToolkit.CommonTools.WriteToFile(saveFileDialog.FileName, workflows.GetWorkflowXML(selectedNode)))
                    {
                        Application.ActiveApplication.Output.Output(string.Format(WorkflowResource.String_Output_ModelFile_Succeed, saveFileDialog.FileName));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dialog, the lookup or the write are reported to the output
                // as messages.
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception, false);
            }
        }

        public override bool Enable()
        {
            // Always enabled; the selection is checked inside Run instead.
            return true;
        }

    }
}
