using System;
using System.Windows.Forms;
using SuperMap.Desktop.UI;

namespace SuperMap.Desktop
{
    /// <summary>
    /// Shows one task: its process name, a progress bar of its percent and its message.
    /// </summary>
    internal class WorkerProgressControl : UIUserControl
    {
        private Label m_labelName;
        private ProgressBar m_progressBar;
        private Label m_labelMessage;
        private ProcessTask m_task;

        public WorkerProgressControl(ProcessTask task)
        {
            InitializeComponent();
            m_task = task;
            m_task.Process.Running += new RunningEventHandler(Process_Running);
            RefreshUI();
        }

        /// <summary>
        /// A new control for the same task, used when the task moves to another group.
        /// </summary>
        public WorkerProgressControl(WorkerProgressControl source)
            : this(source.Task)
        {
        }

        public ProcessTask Task
        {
            get { return m_task; }
        }

        private void Process_Running(object sender, RunningEventArgs e)
        {
            // Running may be raised on a worker thread, so the refresh is passed on to the UI
            // thread. A control that loses its window on the way, being moved to another group or
            // closed, just misses this refresh.
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new Action(RefreshUI));
                }
                catch (InvalidOperationException)
                {
                }
            }
            else
            {
                RefreshUI();
            }
        }

        private void RefreshUI()
        {
            m_labelName.Text = m_task.ProcessName;
            m_progressBar.Value = Math.Max(0, Math.Min(100, m_task.Percent));
            m_labelMessage.Text = m_task.Message;
        }

        /// <summary>
        /// A control follows the task while it has a parent: one taken out of its group, replaced
        /// or disposed stops, and one moved on to another parent follows again.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            m_task.Process.Running -= new RunningEventHandler(Process_Running);
            if (Parent != null)
            {
                m_task.Process.Running += new RunningEventHandler(Process_Running);
            }
        }

        private void InitializeComponent()
        {
            this.m_labelName = new Label();
            this.m_progressBar = new ProgressBar();
            this.m_labelMessage = new Label();
            this.SuspendLayout();
            this.m_labelName.Dock = DockStyle.Top;
            this.m_labelName.Height = 18;
            this.m_progressBar.Dock = DockStyle.Top;
            this.m_progressBar.Height = 16;
            this.m_labelMessage.Dock = DockStyle.Top;
            this.m_labelMessage.Height = 18;
            this.Controls.Add(this.m_labelMessage);
            this.Controls.Add(this.m_progressBar);
            this.Controls.Add(this.m_labelName);
            this.Name = "WorkerProgressControl";
            this.Size = new System.Drawing.Size(250, 54);
            this.ResumeLayout(false);
        }
    }
}
