/*
 * Hosts one workflow in a child window: a diagram control that edits it, a task manager that runs
 * it, and the save, load and close logic. The form keeps one current workflow that the control,
 * the task manager and the change handlers all share, and the Workflow setter moves all three
 * together. Any change to the workflow (items added, edited or removed, relations added or
 * removed, items moved) sets both NeedSave and the workflow's IsModified. Those two flags then
 * decide whether closing the form asks to save. Saving turns the workflow and its diagram layout
 * into one XML string and stores it in the desktop workspace's workflow list under the workflow's
 * name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraDiagram;
using SuperMap.Desktop.Properties;
using System.Xml;
using SuperMap.Desktop.CommonToolkit;
using SuperMap.Desktop;

namespace SuperMap.Desktop
{
    /// <summary>
    /// The form class is constructed with a workflow and then exposes Run, Stop, Save, LoadXML,
    /// AddWorkflowXML and ToXML on it.
    /// </summary>
    internal class FormWorkflow : FormBaseChild,IFormWorkflow
    {
        internal TaskManager TasksManager { get { return m_tasksManager; } }
        internal _ContextMenu FormWorkflowContextMenu
        {
            get { return m_formWorkflowContextMenu; }
        }
        public IWorkflowControl WorkflowControl
        {
            get { return m_workflowControl; }
        }
        private ContextMenuStrip m_contextMenu;
        private TaskManager m_tasksManager;
        private string m_workFlowName = String.Empty;
        private SuperMap.Desktop.UI.WorkflowControl m_workflowControl;
        private _ContextMenu m_formWorkflowContextMenu;
        private IWorkflow m_workflow;
        private System.ComponentModel.IContainer components = null;
        public IWorkflow Workflow
        {           
            get
            {
                return m_workflow;
            }
            set
            {
                // Assigning the same instance does nothing, so handlers are never registered
                // twice.
                if (m_workflow != value)
                {
                    // Unregistering must happen before m_workflow is replaced, because
                    // UnregistWorkflow detaches from whatever m_workflow holds at the time of the
                    // call.
                    if (m_workflow != null)
                    {
                        // 先取消注册再添加注册
                        UnregistWorkflow();
                    }
                    m_workflow = value;
                    // The cast gives null for an IWorkflow that is not a Workflow, so the task
                    // manager and the control only ever see the concrete type.
                    this.m_tasksManager.Workflow = m_workflow as Workflow;
                    // A null workflow leaves the window titled with the generic resource string
                    // instead of a name.
                    this.Text = m_workflow != null ? m_workflow.Name : WorkflowResources.String_Workflows;
                    if (m_workflowControl != null)
                    {
                        m_workflowControl.Workflow = value as Workflow;
                    }
                    if (m_workflow != null)
                    {
                        // 先取消注册再添加注册
                        RegistWorkflow();
                    }
                }
            }
        }

        /// <summary>
        /// Set to true by every change handler below and cleared by Save(); FormClosing offers to
        /// save only while this is true and the workflow's IsModified is also true.
        /// </summary>
        bool m_bNeedSave;
        public override bool NeedSave
        {
            get { return m_bNeedSave; }
            set { m_bNeedSave = value; }
        }

        /// <summary>
        /// InitialParams must run before RegistEvents, because RegistEvents subscribes to the
        /// control, which InitialParams creates.
        /// </summary>
        public FormWorkflow(IWorkflow workflow)
        {
            InitializeComponent();
            InitialParams(workflow);
            RegistEvents();
        }
        /// <summary>
        /// Creates a fresh, empty Workflow with the given name and runs the main constructor on it
        /// before the name is stored.
        /// </summary>
        public FormWorkflow(string workFlowName) : this(new Workflow(workFlowName))
        {
            this.m_workFlowName = workFlowName;
        }
        /// <summary>
        /// With no arguments, the generic resource string becomes the new workflow's name.
        /// </summary>
        public FormWorkflow() : this(WorkflowResources.String_Workflows) { }

        private void InitialParams(IWorkflow workflow)
        {
            // 接收workflow
            m_workflow = workflow;
            // Dereferences the workflow directly, so the constructors need a non-null workflow.
            this.Text = workflow.Name;
            // 开始没有修改
            m_bNeedSave = false;
            // 实例化Workflow控件并将其添加到窗体中
            m_workflowControl = new SuperMap.Desktop.UI.WorkflowControl(workflow as Workflow);
            m_workflowControl.Dock = DockStyle.Fill;
            this.Controls.Add(m_workflowControl);
            // The task manager is tied to the same workflow instance as the control, and the
            // Runned handler refreshes that workflow once a run completes.
            m_tasksManager = new TaskManager(workflow as Workflow, false);
            m_tasksManager.Runned += new EventHandler(m_tasksManager_Runned);
            // 初始化右键菜单
            _ContextMenuManager formContextMenuManager = Application.ActiveApplication.MainForm.ContextMenuManager as _ContextMenuManager;
            // The blank-area menu is shared and is looked up by key from the main form's context
            // menu manager; the strip created next is local to this form and holds only the
            // parameter-settings item.
            this.m_formWorkflowContextMenu = formContextMenuManager["SuperMap.Desktop.FormWorkflow.FormWorkflowContextMenu"] as _ContextMenu;
            m_contextMenu = new ContextMenuStrip();
            m_contextMenu.Items.Add(Resources.String_GroupBox_ParamSetting,null,Param_ItemClick);
        }
        private void RegistEvents()
        {
            // Exceptions are written to the output window and not rethrown, so construction still
            // completes if a subscription fails.
            try
            {
                this.FormClosing += new FormClosingEventHandler(this.FormWorkflow_FormClosing);
                m_workflowControl.ItemsMoved += new Action(this.m_workflowControl_ItemsMoved);
                m_workflowControl.MouseDown += new MouseEventHandler(m_workflowControl_MouseDown);
                RegistWorkflow();
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error, false);
            }
        }

        /// <summary>
        /// Uses m_workflow as it stands at the call, so callers must assign the field first; the
        /// setter and the constructor both do this.
        /// </summary>
        private void RegistWorkflow()
        {
            (m_workflow as Workflow).WorkflowModify += new Action<WorkflowModifyEventArgs>(this.FormWorkflow_WorkflowModify);
            (m_workflow as Workflow).MatrixRelationAdded += new Action<RelationAddedEventArgs<IProcessItem>>(this.FormWorkflow_MatrixRelationAdded);
            (m_workflow as Workflow).MatrixRelationRemoved += new Action<RelationRemovedEventArgs<IProcessItem>>(this.FormWorkflow_MatrixRelationRemoved);
        }

        private void UnregistWorkflow()
        {
            (m_workflow as Workflow).WorkflowModify -= new Action<WorkflowModifyEventArgs>(this.FormWorkflow_WorkflowModify);
            (m_workflow as Workflow).MatrixRelationAdded -= new Action<RelationAddedEventArgs<IProcessItem>>(this.FormWorkflow_MatrixRelationAdded);
            (m_workflow as Workflow).MatrixRelationRemoved -= new Action<RelationRemovedEventArgs<IProcessItem>>(this.FormWorkflow_MatrixRelationRemoved);
        }

        private void ShowTaskManagerControl()
        {
        }

        /// <summary>
        /// 显示右键菜单
        /// </summary>
        /// <param name="e"></param>
        private void ShowContextMenu(MouseEventArgs e)
        {
            try
            {
                // Converts the click location to screen coordinates so the menus pop up at the
                // cursor.
                Point point = PointToScreen(e.Location);
                // Exactly one selected diagram item whose Tag is a ProcessGraph shows the
                // parameter menu, no selection shows the shared form menu, and two or more
                // selected items show nothing.
                if (m_workflowControl.Selection.Count == 1)
                {
                    DiagramItem selectedItem = m_workflowControl.Selection[0];
                    if (selectedItem.Tag is SuperMap.Desktop.UI.ProcessGraph)
                    {
                        m_contextMenu.Show(point);
                    }
                }
                else if(m_workflowControl.Selection.Count==0)
                {
                    m_formWorkflowContextMenu.Show(point);
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error, false);
            }
        }

        /// <summary>
        /// 运行模型
        /// </summary>
        public void Run()
        {
            // Runs the workflow through the task manager; when the run finishes, the Runned
            // handler refreshes the workflow.
            m_tasksManager.Run();
            ShowTaskManagerControl();
        }
        public void Stop()
        {
            // The null check lets Stop be called safely even though m_tasksManager is only created
            // during construction.
            if (m_tasksManager != null)
            {
                this.m_tasksManager.Cancel();
            }
        }


        /// <summary>
        /// 保存模型
        /// </summary>
        /// <returns></returns>
        public override bool Save()
        {
            bool bReturn = false;
            try
            {
                // If the application workspace is not a DesktopWorkspace, nothing is saved and
                // false is returned.
                DesktopWorkspace desktopWorkspace = Application.ActiveApplication.Workspace as DesktopWorkspace;
                if (desktopWorkspace != null)
                {
                    // 如果存在直接保存
                    if (desktopWorkspace.Workflows.IndexOf(m_workflow.Name) >= 0)
                    {
                        bReturn = desktopWorkspace.Workflows.SetWorkflowXML(m_workflow.Name, this.ToXML());
                    }
                    else
                    {
                        // 如果不存在保存到新的工作空间
                        bReturn = this.Save(true, false);
                    }
                    // Both change flags are cleared only after a successful store; after that the
                    // workspace itself is written out.
                    if (bReturn)
                    {
                        m_workflow.IsModified = false;
                        m_bNeedSave = false;
                        SaveWorkspace(desktopWorkspace);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error, false);
            }
            return bReturn;
        }

        //方法重载
        public override bool Save(bool notify, bool newWindow)
        {
            // Starts as true, so when NeedSave is false the method returns success without
            // touching the workspace.
            bool bReturn = true;
            try
            {
                if (NeedSave)
                {
                    DesktopWorkspace desktopWorkspace = Application.ActiveApplication.Workspace as DesktopWorkspace;
                    if (desktopWorkspace != null)
                    {
                        string workflowname = this.Text;
                        if (notify)
                        {
                            _FormSaveAsWorkflow _formSaveAs = new _FormSaveAsWorkflow();
                            _formSaveAs.WorkflowName = workflowname;
                            _formSaveAs.IsNewWindow = newWindow;
                            _formSaveAs.FormTitle = this.Text;
                            _formSaveAs.StartPosition = FormStartPosition.CenterScreen;
                            // Only OK renames the workflow, retitles the window and adds the XML
                            // under the chosen name; cancelling returns false and nothing is
                            // stored.
                            if (_formSaveAs.ShowDialog() == DialogResult.OK)
                            {
                                m_workflow.Name = _formSaveAs.WorkflowName;
                                this.Text = m_workflow.Name;
                                desktopWorkspace.Workflows.Add(m_workflow.Name, this.ToXML());
                            }
                            else
                            {
                                bReturn = false;
                            }
                        }
                        else
                        {
                            // Without the dialog, the window title becomes the workflow name, and
                            // the work is handed to Save(). If that name is not yet in the
                            // workspace, Save() comes back here with notify set to true.
                            m_workflow.Name = workflowname;
                            bReturn = Save();
                        }
                        if (bReturn)
                        {
                            m_workflow.IsModified = false;
                            SaveWorkspace(desktopWorkspace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
            return bReturn;
        }

        /// <summary>
        /// 从xml加载模型
        /// </summary>
        /// <param name="xml"></param>
        public void LoadXML(string xml)
        {
            try
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    Workflow workflow = new Workflow();
                    workflow.SeriablizeFrom(xml);
                    // Goes through the property so the handlers, the task manager and the control
                    // all move to the new workflow, and the previous one is disposed. The layout is
                    // then restored from the same XML.
                    Workflow previous = m_workflow as Workflow;
                    this.Workflow = workflow;
                    // Disposing only after the swap means the setter has already detached this
                    // form's handlers from the old workflow before it is torn down.
                    previous.Dispose();
                    // The layout is read from the same XML string that the workflow was
                    // deserialized from, after the control has switched to the new workflow.
                    m_workflowControl.LoadUI(xml);
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error, false);
            }
        }

        public void AddWorkflowXML(string xml)
        {
            try
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    // Unlike LoadXML, this does not replace the current workflow: the parsed
                    // workflow is merged into it. The parsed nodes are then passed with the XML so
                    // that their layout is applied.
                    Workflow workflow = new Workflow();
                    workflow.SeriablizeFrom(xml);
                    m_workflowControl.MergeWokflow(workflow);
                    m_workflowControl.LoadUI(xml, workflow.ProcessMatrix.Nodes);
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error, false);
            }
        }

        /// <summary>
        /// 保存工作空间
        /// </summary>
        /// <param name="workspace"></param>
        /// <returns></returns>
        private bool SaveWorkspace(SuperMap.Data.Workspace workspace)
        {
            bool bReturn = false;
            try
            {
                // The workspace is written only when its type is not Default; errors go to the
                // output window and are not rethrown.
                if (workspace.Type != SuperMap.Data.WorkspaceType.Default)
                {
                    workspace.Save();
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
            return bReturn;
        }

        /// <summary>
        /// 序列化为xml
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            // The root element is appended to the document only as the last step, so an exception
            // anywhere before that makes the method return an empty string.
            XmlDocument xmlDoc = new XmlDocument();
            try
            { 
                XmlElement workflowElement = xmlDoc.CreateElement("processflow");

                //添加版本号属性
                XmlWrap.AddXmlNode(workflowElement, @"10.0", "version");
                //添加名称属性
                XmlWrap.AddXmlNode(workflowElement, m_workflow.Name, "title");
                //添加类型属性
                XmlWrap.AddXmlNode(workflowElement, ".net", "product");

                //添加workflow信息                    
                workflowElement.InnerXml += (m_workflow as Workflow).SerializeToXML();
                //添加界面信息
                XmlNode uiNode = xmlDoc.CreateElement("ui");
                // The diagram layout is kept in its own ui element, separate from the workflow's
                // own XML; LoadXML later passes the whole string to LoadUI.
                uiNode.InnerXml = m_workflowControl.SerializeToXML();
                workflowElement.AppendChild(uiNode);

                xmlDoc.AppendChild(workflowElement);
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error, false);
            }
            return xmlDoc.InnerXml;
        }
        private void FormWorkflow_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The save prompt is skipped entirely when the global setting is off, or when the
                // close comes from the MDI parent closing or from Application.Exit.
                if (GlobalParameters.ShowFormClosingInfo && e.CloseReason != CloseReason.MdiFormClosing && e.CloseReason != CloseReason.ApplicationExitCall)
                {
                    BeforeSaveEventArgs args = new BeforeSaveEventArgs(GlobalParameters.ShowFormClosingInfo);
                    // Handlers of BeforeSave can turn off the message box; the Cancel flag they
                    // set then means discard (No) rather than save (Yes).
                    this.OnBeforeSave(args);
                    if (NeedSave && m_workflow.IsModified)
                    {
                        DialogResult result = DialogResult.Yes;
                        if (args.ShowFormClosingInfo)
                        {
                            string tipMessage = string.Format(WorkflowResources.String_WorkflowClosingTip, this.Text);
                            result = Application.ActiveApplication.MessageBox.Show(tipMessage, GlobalParameters.DesktopTitle, MessageBoxButtons.YesNoCancel);
                        }
                        else
                        {
                            result = args.Cancel ? DialogResult.No : DialogResult.Yes;
                        }
                        if (result == DialogResult.Yes)
                        {
                            this.Cursor = Cursors.WaitCursor;
                            // A failed save cancels the close, so the window stays open with its
                            // changes.
                            e.Cancel = !this.Save();
                        }
                        else if (result == DialogResult.No)
                        {
                            e.Cancel = false;
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }

                }
                // Teardown runs only when the close really goes ahead and the user started it. The
                // task manager is cancelled first, then the control releases its node resources
                // and is disposed, and finally the task manager and the workflow are disposed.
                if (!e.Cancel && e.CloseReason == CloseReason.UserClosing)
                {
                    this.m_tasksManager.Cancel();
                    if (this.m_workflowControl != null)
                    {
                        // 释放节点对象的资源
                        this.m_workflowControl.ReleaseResource();
                        this.m_workflowControl.Dispose();
                    }
                    this.m_tasksManager.Dispose();
                    (m_workflow as Workflow).Dispose();
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
            finally
            {
                // Runs in every case, so the wait cursor set before saving never stays after a
                // failed or cancelled close.
                this.Cursor = Cursors.Default;
            }
        }
        private void FormWorkflow_WorkflowModify(WorkflowModifyEventArgs obj)
        {
            // Any other change type is ignored and leaves both change flags as they are.
            if (obj.Type == WorkflowChangedType.Added || obj.Type == WorkflowChangedType.Edited || obj.Type == WorkflowChangedType.Removed)
            {
                m_bNeedSave = true;
                this.Workflow.IsModified = true;
            }
        }
        private void FormWorkflow_MatrixRelationRemoved(RelationRemovedEventArgs<IProcessItem> obj)
        {
            m_bNeedSave = true;
            this.Workflow.IsModified = true;
        }
        private void FormWorkflow_MatrixRelationAdded(RelationAddedEventArgs<IProcessItem> obj)
        {
            m_bNeedSave = true;
            this.Workflow.IsModified = true;
        }
        private void m_workflowControl_ItemsMoved()
        {
            m_bNeedSave = true;
            this.Workflow.IsModified = true;
        }
        private void m_workflowControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Menus appear only for a right click while the control is in Pointer mode, so right
            // clicks in other modes are left to the control.
            if (e.Button == MouseButtons.Right&&this.m_workflowControl.Action==UI.WorkflowControlAction.Pointer)
            {
                ShowContextMenu(e);
            }
        }
        private void Param_ItemClick(object sender, EventArgs e)
        {
           // Assumes exactly one selected item; ShowContextMenu shows this menu only in that case.
           m_workflowControl.ShowParamForm(m_workflowControl.Selection[0]);
        }
        private void m_tasksManager_Runned(object sender, EventArgs e)
        {
            (this.Workflow as Workflow).Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The title set here is replaced by the workflow name in InitialParams straight after this
        /// call.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "FormWorkflow";
        }
    }
}
