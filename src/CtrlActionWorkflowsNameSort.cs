/*
 * Sorts each node selected in the workspace control with NodeTextCompare, so the ordering follows
 * node text. Enable is not overridden here, so availability comes from CtrlAction.
 */
using System;
using SuperMap.Data;
using SuperMap.Desktop.UI.CommonToolkit;
using SuperMap.UI;
using WorkflowResource = SuperMap.Desktop.Properties.WorkflowResources;

namespace SuperMap.Desktop
{
    internal class CtrlActionWorkflowsNameSort : CtrlAction
    {
        public CtrlActionWorkflowsNameSort(IBaseItem caller)
            : base(caller)
        { 
        }

        public override void Run()
        {
            try
            {
                WorkspaceControl workspaceControl = SuperMap.Desktop.UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
              
                if (workspaceControl.SelectedNodes.Length > 0)
                {
                    // Each selected node is handled separately, with one SortNodes call per node
                    // in selection order.
                    for (int i = 0; i < workspaceControl.SelectedNodes.Length; i++)
                    {
                        WorkspaceTreeNodeBase node = workspaceControl.SelectedNodes[i] as WorkspaceTreeNodeBase;
                        workspaceControl.WorkspaceTree.SortNodes(node,new NodeTextCompare());
                    }
                }
            }
            catch(Exception ex)
            {
                // Only the stack trace is written to the output, not the exception message.
                Application.ActiveApplication.Output.Output(ex.StackTrace);
            }
        }
    }
}
