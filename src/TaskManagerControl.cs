/*
 * Presents one TaskManager in two tabs, a current-tasks tab and a history tab, each filled with a
 * ProgressManagerControl. The TaskManager property hands the same manager to both inner controls,
 * which do the actual listing. The history control has its progress display turned off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.Controls;
using ControlsResources = SuperMap.Desktop.UI.Properties.ControlsResources;

namespace SuperMap.Desktop
{
    internal class TaskManagerControl : UIUserControl
    {
        /// <summary>
        /// Leaves TaskManager null until the property is set.
        /// </summary>
        public TaskManagerControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since it adds the inner controls to tab pages
            // created there.
            InitializeControls();
        }

        public TaskManagerControl(TaskManager taskManager)
        {
            InitializeComponent();
            InitializeControls();

            this.TaskManager = taskManager;
        }

        private void InitializeControls()
        {
            m_taskManagerControl = new ProgressManagerControl();
            m_taskManagerControl.Dock = DockStyle.Fill;

            m_historyManagerControl = new ProgressManagerControl();
            m_historyManagerControl.Dock = DockStyle.Fill;
            // The history view differs from the task view only by hiding progress.
            m_historyManagerControl.IsProgressVisible = false;
            this.m_tabPage1.Controls.Add(m_taskManagerControl);
            this.m_tabPage2.Controls.Add(m_historyManagerControl);
        }

        public TaskManager TaskManager
        {
            get
            {
                return m_taskManager;
            }
            set
            {
                // There is no null check here: setting null passes null on to both inner controls.
                m_taskManager = value;
                m_taskManagerControl.TaskManager = m_taskManager;
                m_historyManagerControl.TaskManager = m_taskManager;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_tabControl = new SuperMap.Desktop.UI.UIDevTabControl();
            this.m_tabPage1 = new SuperMap.Desktop.UI.UIDevTabPage(this.components);
            this.m_tabPage2 = new SuperMap.Desktop.UI.UIDevTabPage(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_tabControl)).BeginInit();
            this.m_tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_tabPage1);
            this.m_tabControl.Controls.Add(this.m_tabPage2);
            this.m_tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tabControl.Location = new System.Drawing.Point(0, 0);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.m_tabPage1,
            this.m_tabPage2});
            this.m_tabControl.RegularSize = new System.Drawing.Size(892, 432);
            this.m_tabControl.SelectedPage = this.m_tabPage1;
            this.m_tabControl.Size = new System.Drawing.Size(892, 432);
            this.m_tabControl.TabIndex = 0;
            // 
            // m_tabPage1
            // 
            this.m_tabPage1.Caption = "TaskManager";
            this.m_tabPage1.Name = "m_tabPage1";
            this.m_tabPage1.Size = new System.Drawing.Size(867, 379);
            this.m_tabPage1.UseVisualStyleBackColor = false;
            // 
            // m_tabPage2
            // 
            this.m_tabPage2.Caption = "History";
            this.m_tabPage2.Name = "m_tabPage2";
            this.m_tabPage2.Size = new System.Drawing.Size(874, 386);
            this.m_tabPage2.UseVisualStyleBackColor = false;
            // 
            // TaskManagerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tabControl);
            this.Name = "TaskManagerControl";
            this.Size = new System.Drawing.Size(892, 432);
            ((System.ComponentModel.ISupportInitialize)(this.m_tabControl)).EndInit();
            this.m_tabControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private TaskManager m_taskManager;

        /// <summary>
        /// Fills the first tab; the second tab holds m_historyManagerControl.
        /// </summary>
        private ProgressManagerControl m_taskManagerControl;

        private ProgressManagerControl m_historyManagerControl;

        private System.ComponentModel.IContainer components;
        private SuperMap.Desktop.UI.UIDevTabControl m_tabControl;
        private SuperMap.Desktop.UI.UIDevTabPage m_tabPage1;
        private SuperMap.Desktop.UI.UIDevTabPage m_tabPage2;
    }
}
