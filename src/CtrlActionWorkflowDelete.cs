/*
 * Deletes the workflows selected in the workspace tree after a single confirmation. The prompt
 * appends either the one workflow's name or the count of selected nodes to a confirmation text.
 * Only OK removes each selected workflow, by name, from the desktop workspace's collection. Errors
 * are written to the output as their stack trace.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;

namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionWorkflowDelete 的摘要说明。
    /// </summary>
    class CtrlActionWorkflowDelete : SuperMap.Desktop.CtrlAction
    {
        public CtrlActionWorkflowDelete( IBaseItem caller )
			: base( caller )
		{
		}

        public override void Run()
        {
            try
            {
                SuperMap.UI.WorkspaceControl workspaceControl = SuperMap.Desktop.UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
                System.Windows.Forms.TreeNode[] workflowNodes = workspaceControl.WorkspaceTree.SelectedNodes;
                string message = SuperMap.Desktop.UI.Properties.ControlsResources.String_Message_WorkflowDelete_Confirm;
                // Exactly one selected node puts its workflow name in the prompt; any other count,
                // zero included, shows the count instead, so three selected nodes give the
                // multi-item text formatted with 3.
                if (workflowNodes.Length == 1)
                {
                    message = message + "\r\n" + String.Format(SuperMap.Desktop.UI.Properties.ControlsResources.String_Message_WorkflowDelete_One, (workflowNodes[0] as SuperMap.Desktop.UI.WorkspaceTreeNodeWorkflowName).WorkflowName);
                }
                else
                {
                    message = message + "\r\n" + String.Format(SuperMap.Desktop.UI.Properties.ControlsResources.String_Message_WorkflowDelete_Mulit, workflowNodes.Length);
                }
                if (Application.ActiveApplication.MessageBox.Show(message,
                    GlobalParameters.DesktopTitle,
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    DesktopWorkspace workspace = Application.ActiveApplication.Workspace as DesktopWorkspace;
                    // The foreach casts each node to the workflow-name node type, and removal uses
                    // the node's WorkflowName rather than its text.
                    foreach (SuperMap.Desktop.UI.WorkspaceTreeNodeWorkflowName workflowNode in workflowNodes)
                    {
                        workspace.Workflows.Remove(workflowNode.WorkflowName);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.StackTrace);
            }
        }	
    }
}
