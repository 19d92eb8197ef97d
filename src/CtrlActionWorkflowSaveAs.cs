/*
 * Copies the workflow selected in the workspace tree under a new name chosen in a dialog. The
 * dialog is seeded from the selected node's text, and the old workflow's stored XML is added under
 * the new name. The workspace is then saved unless it is of the default type. Finally the tree
 * selection moves to the sibling node whose text equals the new name.
 */
using System;
using SuperMap.Desktop;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.Properties;

namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionWorkflowSaveAs 的摘要说明。
    /// </summary>
    class CtrlActionWorkflowSaveAs : CtrlAction
    {
        public CtrlActionWorkflowSaveAs( IBaseItem caller )
			: base( caller )
		{
		}

        public override void Run()
        {
            try
            {
                SuperMap.UI.WorkspaceControl workspaceControl = SuperMap.Desktop.UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
                SuperMap.UI.WorkspaceTreeNodeBase oldNode = workspaceControl.WorkspaceTree.SelectedNodes[0] as SuperMap.UI.WorkspaceTreeNodeBase;
                Workflows workflows = (Application.ActiveApplication.Workspace as DesktopWorkspace).Workflows;
                string checkedOldName = SuperMap.Desktop.CommonToolkit.WorkflowWrap.GetAvaliableWorkflowName(oldNode.Text, string.Empty, true, false);
                _FormSaveAsWorkflow formSaveAsWorkflow = new _FormSaveAsWorkflow();
                formSaveAsWorkflow.WorkflowName = checkedOldName;
                if (formSaveAsWorkflow.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string xml = workflows.GetWorkflowXML(oldNode.Text);
                    workflows.Add(formSaveAsWorkflow.WorkflowName, xml);
                    // With a workspace of the default type, the workspace Save is not called here.
                    if (Application.ActiveApplication.Workspace.Type != SuperMap.Data.WorkspaceType.Default)
                    {
                        Application.ActiveApplication.Workspace.Save();
                    }
                    // The search covers only the old node's siblings and stops at the first exact,
                    // case-sensitive text match; when there is no match, the selection is left as
                    // it was.
                    foreach (System.Windows.Forms.TreeNode node in oldNode.ParentNode.Nodes)
                    {
                        if (node.Text.Equals(formSaveAsWorkflow.WorkflowName))
                        {
                            workspaceControl.WorkspaceTree.SelectedNodes = new System.Windows.Forms.TreeNode[] { node };
                            break;
                        }
                    }
                }
                formSaveAsWorkflow.Dispose();
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.StackTrace);
            }
        }	
    }
}
