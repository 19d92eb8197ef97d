using System;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using System.Windows.Forms;

namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionProcessRun 的摘要说明。
    /// </summary>
    class CtrlActionProcessRun : CtrlAction
    {
        private ProgressManagerControl m_taskManagerControl;
        private FormTaskManager m_formTaskManager = null;

        public CtrlActionProcessRun(SuperMap.Desktop.IBaseItem caller)
            : base(caller)
        {

        }

        /// <summary>
        /// Validates the active workflow first and runs it only if validation passes.
        /// </summary>
        public override void Run()
        {
            try
            {
                if (Application.ActiveForm is FormWorkflow)
                {
                    FormWorkflow form = (FormWorkflow)Application.ActiveForm;
                    // The task panel is prepared before Run is called, so it is already bound to
                    // the task manager when tasks start.
                    if (form.Workflow.IsReady(true))
                    {
                        UpdateTaskManagerControl();
                        form.Run();
                        ShowFormTaskManager(form);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception);
            }
        }

        /// <summary>
        /// Opens the task window for the form's task manager; while it is open, later runs of the
        /// same task manager reuse it and a run of another replaces it.
        /// </summary>
        private void ShowFormTaskManager(FormWorkflow form)
        {
            if (m_formTaskManager != null && m_formTaskManager.TaskManager != form.TasksManager)
            {
                m_formTaskManager.Close();
            }
            if (m_formTaskManager == null)
            {
                m_formTaskManager = new FormTaskManager(form.TasksManager);
                m_formTaskManager.FormClosed += new FormClosedEventHandler(m_formTaskManager_FormClosed);
                m_formTaskManager.Show();
            }
            m_formTaskManager.Activate();
        }

        /// <summary>
        /// Clears the cached form reference once that form has closed.
        /// </summary>
        void m_formTaskManager_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_formTaskManager = null;
        }

        /// <summary>
        /// Shows the docked task panel and binds it to the active form's task manager. Nothing
        /// happens when no dock bar is registered for TaskManagerControl.
        /// </summary>
        private void UpdateTaskManagerControl()
        {
            FormWorkflow form = (FormWorkflow)Application.ActiveForm;
            IDockBar dockBar = Application.ActiveApplication.MainForm.DockBarManager[typeof(TaskManagerControl)];
            if (dockBar != null)
            {
                if (dockBar.Control == null)
                {
                    // The control is created on first use only. Later runs reuse it and just
                    // rebind the task manager.
                    dockBar.Control = new TaskManagerControl();
                }
                (dockBar.Control as TaskManagerControl).TaskManager = form.TasksManager;
                (dockBar as DevExpress.XtraBars.Docking.DockPanel).Show();
            }
        }

        /// <summary>
        /// Always enabled. Whether to run is decided inside Run by the IsReady check.
        /// </summary>
        public override bool Enable()
        {
            return true;
        }

        public override CheckState Check()
        {
            return CheckState.Unchecked;
        }

    }//End Of CtrlActionProcessRun.cs
}
