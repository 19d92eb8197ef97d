/*
 * Shows a task manager's process tasks in a banded grid, grouped by workflow name, and keeps the
 * grid current as tasks change and run. The grid is bound to m_tasks, a list copied from the
 * manager's Tasks values. ProcessTaskChanged rebuilds that list, while each process's Running
 * event only re-reads the rows already there. Both paths go through the Invoke helpers, which use
 * BeginInvoke to move the work onto the UI thread when needed. Clicking a Run cell starts the task
 * behind that row, and subscriptions are dropped when the manager is replaced or the control is
 * disposed.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Repository;
using SuperMap.Desktop.Properties;
using SuperMap.Data;
using SuperMap.UI;
using SuperMap.Desktop.UI;
using System.Windows.Forms;

namespace SuperMap.Desktop
{
    /// <summary>
    /// 进程管理控件
    /// </summary>
    internal partial class ProgressManagerControl : UIUserControl
    {
        #region 字段
        /// <summary>
        /// Created once, by BeginRefresh, and reused on later calls.
        /// </summary>
        private Timer m_timer;
        private TaskManager m_taskManager;
        /// <summary>
        /// The grid is bound to this list, and row clicks index into it, so it must always be the
        /// same list as the grid's DataSource.
        /// </summary>
        private List<ProcessTask> m_tasks; 
        #endregion

        #region 属性

        /// <summary>
        /// 返回或设置进度管理器
        /// </summary>
        public TaskManager TaskManager
        {
            get
            {
                return m_taskManager;
            }
            set
            {
                // Detach from the old manager first, so its events stop refreshing this grid.
                if (m_taskManager != null)
                {
                    UnregisterTaskManagerEvent();                    
                }
                m_taskManager = value;
                if (m_taskManager != null)
                {
                    RegisterTaskManagerEvent();
                }
                // A null manager leaves an empty grid. The grid is bound to a copy of the task
                // values, so changes to the manager appear only after a rebind.
                m_tasks = m_taskManager != null ? new List<ProcessTask>(m_taskManager.Tasks.Values) : new List<ProcessTask>();
                this.m_gridControl.DataSource = m_tasks;

            }
        }

        /// <summary>
        /// 返回或设置是否显示任务进度
        /// </summary>
        public bool IsProgressVisible
        {
            get
            {
                return this.gridBand1.Visible;
            }
            set
            {
                // gridBand1 holds the progress, Run and Message columns, so this hides or shows
                // all three together.
                this.gridBand1.Visible = value;
            }
        }


        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProgressManagerControl()
        {
            InitializeComponent();
            // The grid's own events are hooked here, once per control, whichever constructor is
            // used.
            RegisterEvent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="taskManager"></param>
        public ProgressManagerControl(TaskManager taskManager)
        {
            InitializeComponent();
            // Registers the task manager events as the property does, so added tasks and
            // progress show without an explicit RefreshUI.
            m_taskManager = taskManager;            
            RegisterTaskManagerEvent();
            m_tasks = new List<ProcessTask>(m_taskManager.Tasks.Values);
            this.m_gridControl.DataSource = m_tasks;
            RegisterEvent();
        }

        #endregion

        #region 方法

        private void advBandedGridView1_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            if (e.Column == this.m_columnRun)
            {
                // Row handles follow the grouped and sorted view order. This maps the handle back
                // to its position in m_tasks; for example, the first row shown in a group may be
                // item 2 of the list.
                int sourceIndex = this.advBandedGridView1.ViewRowHandleToDataSourceIndex(e.RowHandle);
                this.m_tasks[sourceIndex].Start();
            }
        }
        #endregion

        #region 事件函数
        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvent()
        {
            this.advBandedGridView1.RowCellClick += new RowCellClickEventHandler(advBandedGridView1_RowCellClick);
            this.m_gridControl.MouseMove += new MouseEventHandler(m_gridControl_MouseMove);
        }

        /// <summary>
        /// 注册进度管理器事件
        /// </summary>
        private void RegisterTaskManagerEvent()
        {
            m_taskManager.ProcessTaskChanged += new ProcessTaskChangedEventHandler(m_taskManager_ProcessTaskChanged);
            // Processes are the keys of Tasks. Each process's Running event is hooked so that its
            // progress redraws the grid.
            foreach (IWorkFlowProcess process in m_taskManager.Tasks.Keys)
            {
                process.Running += new RunningEventHandler(Process_Running);
            }
        }

        /// <summary>
        /// 注销进度管理器事件
        /// </summary>
        private void UnregisterTaskManagerEvent()
        {
            // A new delegate instance still removes the earlier handler, because delegates compare
            // equal when their target and method match.
            m_taskManager.ProcessTaskChanged -= new ProcessTaskChangedEventHandler(m_taskManager_ProcessTaskChanged);
            foreach (IWorkFlowProcess process in m_taskManager.Tasks.Keys)
            {
                process.Running -= new RunningEventHandler(Process_Running);
            }
        }

        private void m_taskManager_ProcessTaskChanged(object sender, ProcessTaskChangedEventArgs e)
        {
            // A newly added process gets the same Running hook as the processes present at
            // registration, and all groups are expanded.
            if (e.ChangeType == ProcessTaskChangeType.ADD)
            {
                e.Task.Process.Running += new RunningEventHandler(Process_Running);
                this.advBandedGridView1.ExpandAllGroups();
            }
            else if (e.ChangeType == ProcessTaskChangeType.REMOVE)
            {
                e.Task.Process.Running -= new RunningEventHandler(Process_Running);
            }
            // Both adding and removing a task change the set of tasks, so the bound list is
            // rebuilt instead of only redrawn.
            InvokeUpdateDataSource();
        }

        private void Process_Running(object sender, RunningEventArgs e)
        {            
            InvokeRefreshUI();
        }

        private void m_gridControl_MouseClick(object sender, MouseEventArgs e)
        {
            BandedGridHitInfo hitInfo = (m_gridControl.MainView as AdvBandedGridView).CalcHitInfo(e.Location);
            if (hitInfo.HitTest == BandedGridHitTest.RowCell)
            {
                BandedGridColumn column = hitInfo.Column;
                if (column == this.m_columnRun)
                {
                }
            }
        }

        private void m_gridControl_MouseMove(object sender, MouseEventArgs e)
        {
            BandedGridHitInfo hitInfo = (m_gridControl.MainView as AdvBandedGridView).CalcHitInfo(e.Location);
            if (hitInfo.HitTest == BandedGridHitTest.RowCell && hitInfo.Column == this.m_columnRun)
            {
                // MouseMove fires often, so the cursor is assigned only when it differs. Moving
                // off the Run cells always resets it to Default.
                if (this.Cursor != Cursors.Hand)
                {
                    this.Cursor = Cursors.Hand;
                }
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void m_gridControl_MouseHover(object sender, EventArgs e)
        {
        }

        private void BeginRefresh()
        {
            if (m_timer == null)
            {
                m_timer = new Timer();
                // 50 ms gives roughly 20 refreshes per second. A Windows Forms Timer ticks on the
                // UI thread.
                m_timer.Interval = 50;
                m_timer.Tick += new EventHandler(timer_Tick);
            }
            m_timer.Start();
            
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Once the manager leaves RUNNING the timer stops, but this tick still refreshes once
            // more, so the final state is shown.
            if (m_taskManager.Status != WorkflowState.RUNNING)
            {
                m_timer.Stop();
            }
            InvokeRefreshUI();
        }




        /// <summary>
        /// 异步执行刷新UI方法
        /// </summary>
        private void InvokeRefreshUI()
        {
            // When called off the UI thread, BeginInvoke queues the refresh there and returns
            // without waiting, so the caller is not blocked.
            if (InvokeRequired)
            {
                Action action = RefreshUI;
                BeginInvoke(action);
            }
            else
            {
                RefreshUI();
            }
        }

        /// <summary>
        /// 异步执行更新数据源方法
        /// </summary>
        private void InvokeUpdateDataSource()
        {
            if (InvokeRequired)
            {
                Action action = UpdateDataSource;
                BeginInvoke(action);
            }
            else
            {
                UpdateDataSource();
            }
        }

        private void UpdateDataSource()
        {
            // A fresh copy replaces m_tasks, so the grid and the row-click handler keep indexing
            // the same list.
            m_tasks = new List<ProcessTask>(m_taskManager.Tasks.Values);
            this.m_gridControl.DataSource = m_tasks;
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public void RefreshUI()
        {
            // This re-reads values such as Percent from m_tasks. The list itself is unchanged, so
            // tasks added to the manager appear only through UpdateDataSource.
            this.m_gridControl.RefreshDataSource();
            // The view has GroupCount 1, grouped by workflow name. This keeps the first group row
            // (handle -1, since group rows have negative handles) expanded after each refresh.
            this.advBandedGridView1.ExpandGroupRow(-1);
        }

        #endregion

       
    }
}
