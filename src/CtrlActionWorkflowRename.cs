/*
 * Starts in-place renaming of the first node selected in the workspace tree when it is a workflow
 * node; the name change itself happens through the tree's label editing. Failures are written to
 * the output as a stack trace.
 */
using System;
using SuperMap.Desktop;
using SuperMap.Desktop.UI;

namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionWorkflowRename 的摘要说明。
    /// </summary>
    class CtrlActionWorkflowRename : SuperMap.Desktop.CtrlAction
    {
        public CtrlActionWorkflowRename( IBaseItem caller )
			: base( caller )
		{
		}

        public override void Run()
        {
            try
            {
                SuperMap.UI.WorkspaceControl workspaceControl = SuperMap.Desktop.UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
                if (workspaceControl != null)
                {
                    SuperMap.Desktop.UI.WorkspaceTreeNodeWorkflowName workflowNode = workspaceControl.WorkspaceTree.SelectedNodes[0] as SuperMap.Desktop.UI.WorkspaceTreeNodeWorkflowName;
                    if (workflowNode != null)
                    {
                        // Label editing must be switched on for the tree before BeginEdit, because
                        // WinForms rejects BeginEdit on a tree that does not allow label edits.
                        workspaceControl.WorkspaceTree.LabelEdit = true;
                        workflowNode.BeginEdit();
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
