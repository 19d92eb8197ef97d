/*
 * Opens workflow windows for the desktop application and fills them from toolbox drags and
 * workspace-tree actions. The constructor accepts the plugin only under a desktop standard
 * license. Initialize subscribes to new-window requests, toolbox drags and main-form loading, and
 * the workspace-tree hooks are added once the UI has loaded. A toolbox drag caches its data in
 * m_dragData, opens an empty FormWorkflow and starts m_timer; the tick handler later adds the
 * cached process or model to the active workflow form. Tree double-clicks and tree drags open
 * stored workflows by name through OpenWorkflow, and ExitInstance detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.FormManagers;
using SuperMap.Desktop.CommonToolkit;
using System.ComponentModel;

namespace SuperMap.Desktop
{
    public class WorkflowPlugin : Plugin
    {
        private SuperMap.Data.License m_license;

        // 定时器，用于接收从工具箱上拖拽过来后的结果
        private Timer m_timer;

        // 因为注册工具箱上会延迟一段时间后才会 new 返回对象，因此设置一个缓存
        private object m_dragData;

        /// <summary>
        /// Counts ticks of the current drop timer: 1 means the first tick has not yet been seen.
        /// The tick handler sets it back to 1 after each drop.
        /// </summary>
        private int m_tickIndex = 1;

        public WorkflowPlugin(PluginInfo pluginInfo)
            : base(pluginInfo)
        {
            this.m_license = new SuperMap.Data.License();

            // Without a desktop standard license the constructor throws, so no plugin instance is
            // created and none of its handlers are registered.
            if (Application.ActiveApplication.LicenseManager.License.IsDesktopStandardAvailable)
            {
                this.PluginInfo.LicenseInfo = Application.ActiveApplication.LicenseManager.License
                    .GetDesktopLicenseInfo();
            }
            else
            {
                // The message template is filled with the required-edition text from the shared
                // Resources class.
                throw (new LicenseException(typeof(Application), this,
                    string.Format(WorkflowResources.String_LicenseException_Message,
                        SuperMap.Desktop.Properties.Resources.String_LicenseAdvanceEnterpriseStanard)));
            }
        }

        public override bool Initialize()
        {
            // The workspace-tree hooks are not added here; RegisterEvent adds them when UILoaded
            // fires.
            Application.ActiveApplication.MainForm.UILoaded += new EventHandler(MainForm_UILoaded);
            WorkflowWrap.ToolBoxDragDataEvent += WorkflowWrap_ToolBoxDragDataEvent;
            FormWrap.NewWindowEvent += new FormWrap.NewWindowEventHandler(FormWrap_NewWindowEvent);
            return true;
        }

        private void FormWrap_NewWindowEvent(object sender, NewWindowEventArgs e)
        {
            try
            {
                // Only workflow windows are built here. For other window types e.NewForm is left
                // as it came, so another handler can supply the form.
                if (e.NewWindowType == WindowType.Workflow)
                {
                    FormWorkflow childForm = new FormWorkflow();
                    childForm.Show();
                    // The new form is handed back through the event args, so the code that raised
                    // the event receives it.
                    e.NewForm = childForm;
                }

            }
            catch (Exception ex)
            {
                // The exception is dropped silently when there is no application or output window
                // to report it to.
                if (Application.ActiveApplication != null && Application.ActiveApplication.Output != null)
                {
                    Application.ActiveApplication.Output.Output(ex);
                }
            }

        }


        void MainForm_UILoaded(object sender, EventArgs e)
        {
            RegisterEvent();
        }

        public override bool ExitInstance()
        {
            // 清理界面、释放资源等操作
            DesktopWorkspaceControl tempDesktopWorkspace = UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
            // The double-click handler is detached only if the workspace manager and its tree are
            // still there at exit.
            if (tempDesktopWorkspace != null && tempDesktopWorkspace.WorkspaceTree != null)
            { 
                // Detaches the double-click handler added in RegisterEvent.
                tempDesktopWorkspace.WorkspaceTree.MouseDoubleClick -= WorkspaceTree_MouseDoubleClick; 
            }
            WorkflowWrap.ToolBoxDragDataEvent -= WorkflowWrap_ToolBoxDragDataEvent;
            UI.CommonToolkit.WorkspaceManagerWrap.WorkspaceTreeDragDataEvent -= new UI.CommonToolkit.WorkspaceManagerWrap.WorkspaceTreeDragDataEventHandler(WorkspaceManagerWrap_WorkspaceTreeDragDataEvent);
            // Removing through a new delegate instance works because delegates compare equal when
            // their target and method match.
            FormWrap.NewWindowEvent -= new FormWrap.NewWindowEventHandler(FormWrap_NewWindowEvent);
            return true;
        }

        private void RegisterEvent()
        {
            UI.CommonToolkit.WorkspaceManagerWrap.WorkspaceTreeDragDataEvent += new UI.CommonToolkit.WorkspaceManagerWrap.WorkspaceTreeDragDataEventHandler(WorkspaceManagerWrap_WorkspaceTreeDragDataEvent);
            DesktopWorkspaceControl tempDesktopWorkspace = UI.CommonToolkit.WorkspaceManagerWrap.GetWorkspaceManager();
            // If the workspace manager or its tree is null when the UI loads, double-click opening
            // is not hooked up, while tree drags still are.
            if (tempDesktopWorkspace != null && tempDesktopWorkspace.WorkspaceTree != null)
            { tempDesktopWorkspace.WorkspaceTree.MouseDoubleClick += WorkspaceTree_MouseDoubleClick; }

        }
        /// <summary>
        /// 当从工具箱上拖拽出流程，或者模型
        /// </summary>
        void WorkflowWrap_ToolBoxDragDataEvent(object sender, WorkflowWrap.ToolBoxDragDataEventArgs e)
        {
            try
            {
                
                if (e.ToolBoxDragData is XMLProcess || e.ToolBoxDragData is UserModelTemplate)
                {
                    XMLProcess xmlProcess = e.ToolBoxDragData as XMLProcess;
                    UserModelTemplate userModelTemplate = e.ToolBoxDragData as UserModelTemplate;

                    // After the type check above, one of the two casts is non-null, so the drop is
                    // always accepted here.
                    if (xmlProcess != null || userModelTemplate != null)
                    {
                        // 接收拖动过来的节点
                        m_dragData = e.ToolBoxDragData;

                        // 实例化定时器并且触发 (不这样做会造成无效，因为拿到对象不是马上生成的)
                        m_timer = new Timer();
                        // 20 ms per tick; together with the skipped first tick, the drop is
                        // handled on the second tick.
                        m_timer.Interval = 20;
                        m_timer.Tick += new EventHandler(m_timer_Tick);
                        m_timer.Start();

                        // 新建一个流程窗口
                        FormWorkflow formWorkflow = new FormWorkflow();
                        // The new form is not kept in a field. The tick handler finds it again as
                        // Application.ActiveForm.
                        formWorkflow.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                // An error here may leave a timer already started, and the drop is then still
                // processed on its tick.
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception);
            }
        }

        void m_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The first tick only advances m_tickIndex and returns, so the drop is handled on
                // the second tick (about 40 ms after the drag event), giving the new FormWorkflow
                // time to become Application.ActiveForm.
                if (m_tickIndex == 1)
                {
                    m_tickIndex++;
                    return;
                }

                // 清除定时器
                m_timer.Tick -= new EventHandler(m_timer_Tick);
                // The handler is detached before Dispose, so a tick already queued cannot run this
                // method again on a timer that is gone.
                m_timer.Dispose();
                m_timer = null;

                // Reset so the next drag again skips one tick. The timer is torn down before the
                // drop is handled, so a drop that throws ends here too.
                m_tickIndex = 1;

                // The matching CloseWaitForm sits after the catch block, so the wait form closes
                // whether the drop succeeds or throws.
                WaitingManager.ShowWaitForm();

                // If the active form is not a FormWorkflow, the cached drag data is not added; the
                // timer is already torn down, so the drop is dropped rather than retried.
                FormWorkflow workflow = Application.ActiveForm as FormWorkflow;

                // 获取窗口之后进行判断
                if (m_dragData != null && workflow != null)
                {
                    // 取得指定流程和算法实例
                    Point p = workflow.PointToClient(Control.MousePosition);
                    XMLProcess process = m_dragData as XMLProcess;
                    UserModelTemplate userModel = m_dragData as UserModelTemplate;
                    if (process != null)
                    {
                        // LoadProcess builds a process instance from the dragged XML entry, and
                        // the instance is marked as coming from the toolbox.
                        IWorkFlowProcess item = process.LoadProcess();
                        item.FunctionalEntryType = FunctionalEntryType.Toolbox;
                        // 控制袋添加流程
                        (workflow.WorkflowControl as WorkflowControl).AddProcess(item, p);
                    }
                    else if (userModel != null)
                    {
                        // A model template is a file path. Its XML is read from disk, parsed into
                        // a Workflow and merged into the control. The same XML is then passed to
                        // LoadUI to draw the model's nodes at the pointer.
                        string modelFile = userModel.TemplateFile;
                        var document = new System.Xml.XmlDocument();
                        document.Load(modelFile);

                        Workflow model = new Workflow();
                        model.SeriablizeFrom(document.OuterXml);
                        (workflow.WorkflowControl as WorkflowControl).MergeWokflow(model);
                        Point point = workflow.PointToClient(Control.MousePosition);
                        // 渲染模型
                        (workflow.WorkflowControl as WorkflowControl).LoadUI(document.OuterXml, point);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception);
            }
            WaitingManager.CloseWaitForm();
        }

        internal static void OpenWorkflow(string workflowName)
        {
            FormWorkflow formWorkflow = null;
            try
            {
                // An open workflow window with this title is brought to the front, so opening the
                // same name twice does not make two windows.
                Form workflowForm = CommonUtilities.GetFormByTitle(workflowName,WindowType.Workflow);
                if (workflowForm == null)
                {
                    // The window is shown before the XML is read so the wait form appears over it;
                    // if loading throws, the wait form and the empty window are closed below.
                    formWorkflow = new FormWorkflow(workflowName);
                    formWorkflow.Show();

                    WaitingManager.ShowWaitForm();
                    // The saved XML is fetched by name from the workspace, which must be a
                    // DesktopWorkspace for this cast to give a non-null value.
                    string workflowXML = (Application.ActiveApplication.Workspace as DesktopWorkspace).Workflows.GetWorkflowXML(workflowName);

                    Workflow wf = new Workflow(workflowName);
                    wf.SeriablizeFrom(workflowXML);
                    // The deserialised Workflow is set on the form before LoadUI draws it from the
                    // same XML.
                    formWorkflow.Workflow = wf;
                    (formWorkflow.WorkflowControl as WorkflowControl).LoadUI(workflowXML);
                    WaitingManager.CloseWaitForm();
                }
                else
                {
                    workflowForm.Activate();
                }


            }
            catch (Exception ex)
            {
                WaitingManager.CloseWaitForm();
                if (formWorkflow != null)
                {
                    formWorkflow.Close();
                }
                // Failures are reported as errors here, while drop failures in the tick handler
                // use InfoType.Exception.
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error);
            }
        }

        /// <summary>
        /// 工作空间管理器双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WorkspaceTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The tree comes from sender, so this handler works only when the event is raised
                // by a WorkspaceTree.
                SuperMap.UI.WorkspaceTree tree = sender as SuperMap.UI.WorkspaceTree;
                // Only the first selected node's type is checked; every selected workflow node is
                // then opened in turn, and other nodes are skipped.
                if (e.Button == MouseButtons.Left && tree.SelectedNodes.Length > 0)
                {
                    SuperMap.UI.WorkspaceTreeNodeBase nodeType = tree.SelectedNodes[0] as SuperMap.UI.WorkspaceTreeNodeBase;
                    if (nodeType.NodeType == WorkspaceTreeNodeDataTypeEx.Workflow)
                    {
                        for (int i = 0; i < tree.SelectedNodes.Length; i++)
                        {
                            WorkspaceTreeNodeWorkflowName workflow = tree.SelectedNodes[i] as WorkspaceTreeNodeWorkflowName;
                            if (workflow != null)
                            {
                                // OpenWorkflow catches its own exceptions, so one workflow that
                                // fails to load does not stop the rest of the selection from
                                // opening.
                                OpenWorkflow(workflow.WorkflowName);
                            }
                        }                    
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
        }
        void WorkspaceManagerWrap_WorkspaceTreeDragDataEvent(object sender, UI.CommonToolkit.WorkspaceManagerWrap.WorkspaceTreeDragDataEventArgs e)
        {
            try
            {
                if (e.WorkspaceTreeDragData.DataType == WorkspaceTreeNodeDataTypeEx.Workflow)
                {
                    // A workflow drag carries a list of workflow names. Each name is opened, or
                    // activated if its window is already open.
                    List<string> workflowNames = e.WorkspaceTreeDragData.Data as List<string>;
                    foreach (var workflowName in workflowNames)
                    {
                        OpenWorkflow(workflowName);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Application.ActiveApplication != null && Application.ActiveApplication.Output != null)
                {
                    Application.ActiveApplication.Output.Output(ex);
                }
            }

        }
    }
}
