/*
 * Opens every selected workflow entry from the workspace tree, each in its own window, by passing
 * each node's workflow name to WorkflowPlugin.OpenWorkflow. Nothing happens with an empty
 * selection or when the first selected node is not of the workflow type. Exceptions go to the
 * output as information.
 */
using System;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
 
namespace SuperMap.Desktop
{
    class CtrlActionProcessOpen : CtrlAction
    {
        public CtrlActionProcessOpen(SuperMap.Desktop.IBaseItem caller)
            : base(caller)
        {
        }

        public override void Run()
        {
            try
            {
                SuperMap.UI.WorkspaceControl workspaceControl = SuperMap.Desktop.UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
                SuperMap.UI.WorkspaceTree tree = workspaceControl.WorkspaceTree;
                // The length test guarantees that SelectedNodes[0] below exists.
                if (tree.SelectedNodes.Length > 0)
                {
                    SuperMap.UI.WorkspaceTreeNodeBase node = tree.SelectedNodes[0] as SuperMap.UI.WorkspaceTreeNodeBase;
                    // Only the first selected node's type is tested. Other selected nodes that are
                    // not workflow nodes are skipped.
                    if (node.NodeType == SuperMap.Desktop.UI.WorkspaceTreeNodeDataTypeEx.Workflow)
                    {
                        for (int i = 0; i < tree.SelectedNodes.Length; i++)
                        {
                            // The as cast yields null for selected nodes of other kinds, so those
                            // are passed over instead of failing the loop.
                            SuperMap.Desktop.UI.WorkspaceTreeNodeWorkflowName workflowNode = tree.SelectedNodes[i] as SuperMap.Desktop.UI.WorkspaceTreeNodeWorkflowName;
                            if (workflowNode != null)
                            {
                                WorkflowPlugin.OpenWorkflow(workflowNode.WorkflowName);
                            }
                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Information);
            }
        }
    }
}
