/*
 * Shows a task manager's progress in a window filled by a ProgressManagerControl bound to that
 * manager. After the window loads, a ProcessTaskScheduler calls InvokeRefreshUI, which asks the
 * control to redraw, either directly on the UI thread or by posting the call to it. The
 * TaskManager property reads back through the control, which lets callers tell which manager a
 * window shows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SuperMap.Desktop
{
    internal class FormTaskManager : Form
    {
        private ProgressManagerControl progressManager;
        private ProcessTaskScheduler m_processTaskScheduler;
        private System.ComponentModel.IContainer components = null;
        
        public FormTaskManager(TaskManager taskManager)
        {
            InitializeComponent();
            this.progressManager = new ProgressManagerControl(taskManager);
            this.progressManager.Dock = DockStyle.Fill;
            this.Controls.Add(this.progressManager);
        }

        public TaskManager TaskManager
        {
            get { return this.progressManager.TaskManager; }
        }

        private void InvokeRefreshUI(Object state)
        {
            // The scheduler's callback may arrive off the UI thread, where the control must not be
            // touched; BeginInvoke posts RefreshUI to the UI thread without making the caller wait
            // for it.
            if (this.InvokeRequired)
            {
                Action action = new Action(RefreshUI);
                this.BeginInvoke(action);
            }
            else
            {
                RefreshUI();
            }
        }

        private void RefreshUI()
        {
            this.progressManager.RefreshUI();
        }

        private void FormTaskManager_Load(object sender, EventArgs e)
        {
            // Periodic refreshing begins when the window loads, not when it is constructed, and
            // stops when the window is disposed.
            m_processTaskScheduler = new ProcessTaskScheduler(new TimerCallback(InvokeRefreshUI), null);
            m_processTaskScheduler.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && m_processTaskScheduler != null)
            {
                m_processTaskScheduler.Stop();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(787, 620);
            this.Name = "FormTaskManager";
            this.Text = "FormTaskManager";
            this.Load += new System.EventHandler(this.FormTaskManager_Load);
            this.ResumeLayout(false);
        }
    }
}
