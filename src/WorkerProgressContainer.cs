/*
 * Shows the tasks of one TaskManager as progress controls sorted into state groups of a vertical
 * layout. Each group is titled with its count and hidden while empty. Whenever the main form's
 * active form changes, the container takes that form's TasksManager, or none, through the
 * TaskManager setter, which disposes the old controls and loads the new tasks. Task manager events
 * then keep it current: added tasks join the waiting group, removed tasks lose their control, and
 * state changes move a control between groups on the UI thread. The layout root holds the seven
 * state groups followed by one empty space item, and several loops rely on that last item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.Controls;
using ControlsResources = SuperMap.Desktop.UI.Properties.ControlsResources;

namespace SuperMap.Desktop
{
    internal class WorkerProgressContainer : UIUserControl
    {
        /// <summary>
        /// Swapping managers detaches the old manager's events and disposes its controls before the
        /// new manager is attached and loaded; null leaves the container empty.
        /// </summary>
        public TaskManager TaskManager
        {
            get
            {
                return m_taskManager;
            }
            set
            {
                if (m_taskManager != null)
                {
                    UnregisterTaskManagerEvent();
                    Clear();
                }
                m_taskManager = value;
                if (m_taskManager != null)
                {
                    RegisterTaskManagerEvent();
                    LoadTaskManager();
                }
            }
        }

        public LayoutControlGroup GroupRunning
        {
            get
            {
                return m_groupRunning;
            }
        }

        public LayoutControlGroup GroupWaiting
        {
            get
            {
                return m_groupWaiting;
            }
        }

        public LayoutControlGroup GroupCompleted
        {
            get
            {
                return m_groupCompleted;
            }
        }

        /// <summary>
        /// Starts without a task manager; one arrives through the setter, for example from
        /// MainForm_ActiveFormChanged.
        /// </summary>
        public WorkerProgressContainer()
        {
            InitializeComponent();
            InitializeGroups();
            RegisterEvent();
        }

        /// <summary>
        /// This constructor loads the tasks and subscribes to the task manager events, as the
        /// TaskManager setter does.
        /// </summary>
        public WorkerProgressContainer(TaskManager taskManager)
        {
            // Set on the field rather than through the setter, because the setter would load tasks
            // before InitializeGroups has built the groups.
            m_taskManager = taskManager;

            InitializeComponent();
            InitializeGroups();

            LoadTaskManager();
            RegisterTaskManagerEvent();
            RegisterEvent();
        }

        private void RegisterTaskManagerEvent()
        {
            m_taskManager.ProcessTaskChanged += new ProcessTaskChangedEventHandler(m_taskManager_ProcessTaskChanged);
            m_taskManager.ProcessTaskStateChanged += new ProcessTaskStateChangedEventHandler(m_taskManager_ProcessTaskStateChanged);
        }

        private void UnregisterTaskManagerEvent()
        {
            // Fresh delegate instances still remove the earlier handlers, since delegates compare
            // by target and method.
            m_taskManager.ProcessTaskChanged -= new ProcessTaskChangedEventHandler(m_taskManager_ProcessTaskChanged);
            m_taskManager.ProcessTaskStateChanged -= new ProcessTaskStateChangedEventHandler(m_taskManager_ProcessTaskStateChanged);
        }

        private void RegisterEvent()
        {
            // Stays subscribed for the container's lifetime; Dispose removes it.
            Application.ActiveApplication.MainForm.ActiveFormChanged += new System.EventHandler(this.MainForm_ActiveFormChanged);
        }

        private void MainForm_ActiveFormChanged(object sender, System.EventArgs e)
        {
            // Each activation reassigns the manager, so switching between two workflow forms
            // rebuilds the list from the newly active form's tasks.
            if (Application.ActiveForm is IFormWorkflow)
            {
                this.TaskManager = (Application.ActiveForm as FormWorkflow).TasksManager;
            }
            else
            {
                this.TaskManager = null;
            }
        }

        private void m_taskManager_ProcessTaskChanged(object sender, ProcessTaskChangedEventArgs e)
        {
            // Only ADD and REMOVE are handled; other change types are ignored. A removed task is
            // looked up in the group of the state reported with it.
            if (e.ChangeType == ProcessTaskChangeType.ADD)
            {
                AddNewProcess(e.Task);
            }
            else if (e.ChangeType == ProcessTaskChangeType.REMOVE)
            {
                RemoveProcess(e.Task, e.TaskState);
            }
        }

        private void m_taskManager_ProcessTaskStateChanged(object sender, ProcessTaskStateChangedEventArgs e)
        {
            lock (this)
            {
                // Events may come from a worker thread. In that case the move is queued on the
                // layout control's thread with BeginInvoke and this handler returns without
                // waiting, so the lock covers only the dispatch. MoveProgressControlTo takes the
                // same lock again when it runs.
                if (base.InvokeRequired)
                {
                    Action<ProcessTask, int, int> action = MoveProgressControlTo;
                    this.m_layoutControl.BeginInvoke(action, e.Task, e.OldState, e.NewState);
                }
                else
                {
                    MoveProgressControlTo(e.Task, e.OldState, e.NewState);
                }
            }
        }

        private void InitializeGroups()
        {
            // Groups are stacked in creation order: Ready, Warning, Running, Waiting, Completed,
            // Cancelled, Exception.
            this.m_layoutControlGroupRoot.DefaultLayoutType = LayoutType.Vertical;

            m_groupReady = ConstructGroup(ControlsResources.String_Ready);
            m_groupWarning = ConstructGroup(ControlsResources.String_Warning);
            m_groupRunning = ConstructGroup(ControlsResources.String_Running);
            m_groupWaiting = ConstructGroup(ControlsResources.String_Waiting);
            m_groupCompleted = ConstructGroup(ControlsResources.String_Completed);
            m_groupCancelled = ConstructGroup(ControlsResources.String_Cancelled);
            m_groupException = ConstructGroup(ControlsResources.String_Exception);

            // Added after all groups so it stays the root's last item; Clear and UpdateGroups skip
            // exactly that last item when treating the other items as groups.
            this.m_layoutControl.AddItem(new EmptySpaceItem());

            this.m_layoutControl.BestFit();

            // All groups are empty at this point, so this hides every group and sets count titles.
            UpdateGroups();

            this.m_layoutControl.GroupExpandChanged += new LayoutGroupEventHandler(m_layoutControl_GroupExpandChanged);
        }

        private void m_layoutControl_GroupExpandChanged(object sender, LayoutGroupEventArgs e)
        {
        }

        private LayoutControlGroup ConstructGroup(string text, bool expandButtonVisible = true)
        {
            LayoutControlGroup group = m_layoutControlGroupRoot.AddGroup(new LayoutControlGroup());
            group.Text = text;
            group.DefaultLayoutType = LayoutType.Vertical;
            group.ExpandButtonVisible = expandButtonVisible;
            return group;
        }

        private void Clear()
        {
            // The progress controls of the groups are disposed before the groups let go of them,
            // inside one update so that no relayout meets a disposed control.
            m_layoutControl.BeginUpdate();
            // Count - 1 skips the trailing empty space item; each remaining root item is cast to a
            // group.
            for (int i = 0; i < m_layoutControlGroupRoot.Items.Count - 1; i++)
            {
                foreach (LayoutControlItem item in (m_layoutControlGroupRoot.Items[i] as LayoutControlGroup).Items)
                {
                    item.Control.Dispose();
                }
            }
            m_groupRunning.Clear();
            m_groupCompleted.Clear();
            m_groupWaiting.Clear();
            m_groupCancelled.Clear();
            m_groupException.Clear();
            m_groupReady.Clear();
            m_groupWarning.Clear();
            UpdateGroups();
            m_layoutControl.EndUpdate();
        }

        private void LoadTaskManager()
        {
            // Only workflow-process nodes of the process matrix get a control. Each node's task is
            // fetched from Tasks and placed by its current state through AddProcess.
            List<IProcessItem> items = m_taskManager.Workflow.ProcessMatrix.Nodes;
            items = items.FindAll(item => item is IWorkFlowProcess);
            for (int i = 0; i < items.Count; i++)
            {
                AddProcess(m_taskManager.Tasks[items[i] as IWorkFlowProcess]);
            }
        }

        private void AddNewProcess(ProcessTask task)
        {
            // A newly added task always starts in the waiting group, whatever state the manager
            // reports.
            this.AddProcess(task, m_groupWaiting);
        }

        private void RemoveProcess(ProcessTask task, int taskState)
        {
            // The item is looked up in the group of the state the event reports, so that state
            // must match where the control currently sits.
            LayoutControlItem item = FindGroupItem(task, taskState);
            Control control = item.Control;
            LayoutControlGroup group = GetGroup(taskState);
            group.Remove(item);
            base.Controls.Remove(control);
            control.Dispose();
            UpdateGroups();

            group.BestFit();
        }

        private LayoutControlGroup GetGroup(int state)
        {
            LayoutControlGroup group = null;

            // State codes map to groups as follows: 1 running, 2 ready, 3 waiting, 4 completed, 5
            // cancelled, 6 and 7 exception, 8 warning; any other value returns null.
            switch (state)
            {
                case 3:
                    group = m_groupWaiting;
                    break;
                case 2:
                    group = m_groupReady;
                    break;
                case 1:
                    group = m_groupRunning;
                    break;
                case 6:
                case 7:
                    group = m_groupException;
                    break;
                case 4:
                    group = m_groupCompleted;
                    break;
                case 8:
                    group = m_groupWarning;
                    break;
                case 5:
                    group = m_groupCancelled;
                    break;
                default:
                    break;
            }
            return group;
        }

        /// <summary>
        /// 添加进度管理器
        /// </summary>
        /// <param name="task"></param>
        public void AddProcess(ProcessTask task)
        {
            // The group comes from the manager's current state for the task's process, so a loaded
            // task appears where it is now rather than in waiting.
            LayoutControlGroup group = GetGroup(m_taskManager.GetProcessState(task.Process));
            AddProcess(task, group);
        }

        private void AddProcess(ProcessTask task, LayoutControlGroup group)
        {
            WorkerProgressControl progress = new WorkerProgressControl(task);
            AddProgressControl(progress, group);
        }

        private void AddProgressControl(WorkerProgressControl progress, LayoutControlGroup group)
        {
            // The control is parented to this container first, then wrapped in a layout item of
            // the group with its caption hidden.
            base.Controls.Add(progress);
            LayoutControlItem item = group.AddItem(string.Empty, progress);
            item.TextVisible = false;

            // Fitting the group, refreshing counts and visibility, and then fitting the root keeps
            // a newly shown group sized to its items.
            group.BestFit();

            UpdateGroups();

            m_layoutControlGroupRoot.BestFit();
        }

        private LayoutControlItem FindGroupItem(ProcessTask task, int oldState)
        {
            LayoutControlItem layoutItem = null;
            LayoutControlGroup parent = GetGroup(oldState);
            // Searches from the last item back and stops at the first control whose task has an
            // equal Process; returns null when the group has none.
            for (int i = parent.Items.Count - 1; i >= 0; i--)
            {
                if (((parent.Items[i] as LayoutControlItem).Control as WorkerProgressControl).Task.Process.Equals(task.Process))
                {
                    layoutItem = parent.Items[i] as LayoutControlItem;
                    break;
                }
            }
            return layoutItem;
        }

        /// <summary>
        /// 更新组的标题和可见性
        /// </summary>
        private void UpdateGroups()
        {
            // Each title is the state's resource text formatted with the group's item count, the
            // same text ConstructGroup used before any count existed. With three waiting items,
            // the waiting title gets 3 as its argument.
            m_groupWaiting.Text = string.Format(ControlsResources.String_Waiting, m_groupWaiting.Items.Count);
            m_groupRunning.Text = string.Format(ControlsResources.String_Running, m_groupRunning.Items.Count);
            m_groupCompleted.Text = string.Format(ControlsResources.String_Completed, m_groupCompleted.Items.Count);
            m_groupCancelled.Text = string.Format(ControlsResources.String_Cancelled, m_groupCancelled.Items.Count);
            m_groupReady.Text = string.Format(ControlsResources.String_Ready, m_groupReady.Items.Count);
            m_groupWarning.Text = string.Format(ControlsResources.String_Warning, m_groupWarning.Items.Count);
            m_groupException.Text = string.Format(ControlsResources.String_Exception, m_groupException.Items.Count);
            // Count - 1 again skips the empty space item. A group is visible only while it has at
            // least one item, so with one running task only the running group shows.
            for (int i = 0; i < m_layoutControlGroupRoot.Items.Count - 1; i++)
            {
                m_layoutControlGroupRoot.Items[i].Visibility =
                    LayoutVisibilityConvertor.FromBoolean((m_layoutControlGroupRoot.Items[i] as LayoutControlGroup).Items.Count > 0);
            }
        }

        /// <summary>
        /// 移动进度管理器
        /// </summary>
        /// <param name="task">任务</param>
        /// <param name="oldState">原来的状态</param>
        /// <param name="newState">移动到的状态</param>
        public void MoveProgressControlTo(ProcessTask task, int oldState, int newState)
        {
            lock (this)
            {
                // BeginUpdate and EndUpdate bracket the whole move so the layout updates once.
                m_layoutControl.BeginUpdate();

                LayoutControlItem item = FindGroupItem(task, oldState);
                LayoutControlGroup group = GetGroup(newState);
                // Nothing moves when the task is not found under its old state, or when the old
                // and new states share a group, as 6 and 7 do.
                if (item != null && group != item.Parent)
                {
                    // A fresh control is built from the old one and the old one is removed from
                    // the layout control and disposed, instead of reparenting it.
                    WorkerProgressControl progressNew = new WorkerProgressControl(item.Control as WorkerProgressControl);
                    // The old control leaves the layout control and its item leaves the old group
                    // before the new control is added, so one task never appears twice.
                    m_layoutControl.Controls.Remove(item.Control);
                    item.Parent.Remove(item);
                    item.Control.Dispose();
                    AddProgressControl(progressNew, group);
                    UpdateGroups();
                    group.BestFit();
                    m_layoutControl.BestFit();
                }

                m_layoutControl.EndUpdate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The main form and the task manager outlive this container, so their handlers go.
            if (disposing)
            {
                Application.ActiveApplication.MainForm.ActiveFormChanged -= new System.EventHandler(this.MainForm_ActiveFormChanged);
                if (m_taskManager != null)
                {
                    UnregisterTaskManagerEvent();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_layoutControl = new SuperMap.Desktop.UI.UILayoutControl();
            this.m_layoutControlGroupRoot = new DevExpress.XtraLayout.LayoutControlGroup();
            ((System.ComponentModel.ISupportInitialize)(this.m_layoutControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_layoutControlGroupRoot)).BeginInit();
            this.SuspendLayout();
            // 
            // m_layoutControl
            // 
            this.m_layoutControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.m_layoutControl.Location = new System.Drawing.Point(3, 3);
            this.m_layoutControl.Name = "m_layoutControl";
            this.m_layoutControl.OptionsView.AllowExpandAnimation = DefaultBoolean.True;
            this.m_layoutControl.Root = this.m_layoutControlGroupRoot;
            this.m_layoutControl.Size = new System.Drawing.Size(278, 685);
            this.m_layoutControl.TabIndex = 0;
            this.m_layoutControl.Text = "layoutControl1";
            // 
            // m_layoutControlGroupRoot
            // 
            this.m_layoutControlGroupRoot.EnableIndentsWithoutBorders = DefaultBoolean.True;
            this.m_layoutControlGroupRoot.GroupBordersVisible = false;
            this.m_layoutControlGroupRoot.Location = new System.Drawing.Point(0, 0);
            this.m_layoutControlGroupRoot.Name = "m_layoutControlGroupRoot";
            this.m_layoutControlGroupRoot.Size = new System.Drawing.Size(278, 685);
            this.m_layoutControlGroupRoot.TextVisible = false;
            // 
            // WorkerProgressContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_layoutControl);
            this.Name = "WorkerProgressContainer";
            this.Size = new System.Drawing.Size(282, 699);
            ((System.ComponentModel.ISupportInitialize)(this.m_layoutControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_layoutControlGroupRoot)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private SuperMap.Desktop.UI.UILayoutControl m_layoutControl;
        /// <summary>
        /// Root of the layout: its items are the seven state groups in creation order, then one
        /// empty space item.
        /// </summary>
        private LayoutControlGroup m_layoutControlGroupRoot;
        private LayoutControlGroup m_groupWaiting;
        private LayoutControlGroup m_groupRunning;
        private LayoutControlGroup m_groupReady;
        private LayoutControlGroup m_groupCompleted;
        private LayoutControlGroup m_groupCancelled;
        private LayoutControlGroup m_groupException;
        private LayoutControlGroup m_groupWarning;
        private TaskManager m_taskManager;
    }
}
