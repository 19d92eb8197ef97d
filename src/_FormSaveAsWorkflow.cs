/*
 * A modal dialog that asks for a workflow name and checks it as the user types: the OK button is
 * enabled only for a non-empty name that StringWrap.IsLawName accepts. Pressing OK asks
 * WorkflowWrap for an available name. The dialog closes with OK only when that name is exactly the
 * typed text; otherwise it shows an "already exists" message and stays open. Callers set
 * WorkflowName, IsNewWindow and FormTitle before ShowDialog and read WorkflowName afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.CommonToolkit;
using SuperMap.Desktop.UI;

namespace SuperMap.Desktop
{
    public class _FormSaveAsWorkflow : UIForm
    {
        private ErrorProvider m_errorProvider;
        private string m_workflowName;
        private bool m_isNewWindow;
        private System.ComponentModel.IContainer components = null;
        private UITextBox m_textBoxName;
        private UIButton m_buttonCancel;
        private UIButton m_buttonCertain;
        private UILabel m_labelName;
        public _FormSaveAsWorkflow()
        {
            InitializeComponent();
            this.m_errorProvider = new ErrorProvider();
            this.Load += new EventHandler(_FormSaveAs_Load);
            this.m_textBoxName.TextChanged += new EventHandler(m_textBoxName_TextChanged);
            this.m_buttonCertain.Click += new EventHandler(m_buttonCertain_Click);
            this.m_buttonCancel.Click += new EventHandler(m_buttonCancel_Click);
        }

        public string WorkflowName
        {
            get { return this.m_workflowName; }
            // Writing the text box raises TextChanged, so a name assigned before the dialog is
            // shown is already validated and the OK button state matches it.
            set
            {
                this.m_workflowName = value;
                this.m_textBoxName.Text = value;
            }
        }

        private string m_formTitle = String.Empty;

        public string FormTitle
        {
            get { return m_formTitle; }
            set { m_formTitle = value; }
        }
        public bool IsNewWindow
        {
            get { return m_isNewWindow; }
            set 
            { 
                m_isNewWindow = value;
                // True gives the Save title and false gives the Save As title; the OK handler may
                // later clear the flag without changing the title.
                if (m_isNewWindow)
                {
                    this.Text = WorkflowResources.String_SaveWorkflow;
                }
                else
                {
                    this.Text = WorkflowResources.String_SaveAsWorkflow;
                }
            }
        }
        #region 重写基类方法

        protected override void InitializeResources()
        {
            try
            {
                this.Text=WorkflowResources.String_SaveWorkflow;
                this.m_labelName.Text = WorkflowResources.String_Label_InputWofkflowName;
                this.m_buttonCertain.Text = Resources.String_Button_OK;
                this.m_buttonCancel.Text = Resources.String_Button_Cancel;
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
        }
        #endregion

        #region 事件

        private void _FormSaveAs_Load(object sender, EventArgs e)
        {
            try
            {
                //将文本框中的所有字符选中
                this.m_textBoxName.SelectAll();
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
        }
        private void m_textBoxName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                string workflowName = this.m_textBoxName.Text;
                // Both failing cases show the error icon to the left of the box and disable OK,
                // which also blocks the Enter key because OK is the AcceptButton.
                if (workflowName.Length == 0)
                {
                    m_errorProvider.SetError(this.m_textBoxName, "模型名称不能为空");
                    m_errorProvider.SetIconAlignment(this.m_textBoxName, ErrorIconAlignment.MiddleLeft);
                    this.m_buttonCertain.Enabled = false;
                }
                else if (!StringWrap.IsLawName(workflowName,false))
                {
                    m_errorProvider.SetError(this.m_textBoxName, WorkflowResources.String_SaveAsWorkflowNameIsNoeLow);
                    m_errorProvider.SetIconAlignment(this.m_textBoxName, ErrorIconAlignment.MiddleLeft);
                    this.m_buttonCertain.Enabled = false;
                }
                else
                {
                    m_errorProvider.Clear();
                    this.m_buttonCertain.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
        }

        private void m_buttonCertain_Click(object sender, EventArgs e)
        {
            try
            {
                // Resetting to None keeps the dialog open unless the name check below succeeds.
                this.DialogResult = DialogResult.None;
                // The comparison ignores case. With the title "Workflow1", typing "Copy_Workflow1"
                // keeps the flag, while typing "Model" clears it before the name lookup.
                if (!m_textBoxName.Text.ToLower().EndsWith(m_formTitle.ToLower()))
                {
                    m_isNewWindow = false;
                }
                //获取一个不重复的模型名称
                string availableWorkflowName = WorkflowWrap.GetAvaliableWorkflowName(this.m_textBoxName.Text,this.m_formTitle,m_isNewWindow,true);
                // The comparison is exact, so any change WorkflowWrap makes to the typed name (a
                // conflict) leads to the error message instead of closing.
                if (availableWorkflowName.Equals(this.m_textBoxName.Text))
                {
                    this.m_workflowName = this.m_textBoxName.Text;
                    //关闭当前窗体
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    string message = string.Format(WorkflowResources.String_Message_WorkflowIsExist, this.m_textBoxName.Text);
                    Application.ActiveApplication.MessageBox.Show(message, GlobalParameters.DesktopTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
        }

        /// <summary>
        /// The designer also gives this button DialogResult.Cancel, so ShowDialog reports Cancel.
        /// </summary>
        private void m_buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                //关闭当前窗体
                this.Close();
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The error provider is created outside the components container, so it has to be
            // disposed here explicitly.
            if (disposing)
            {
                m_errorProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_textBoxName = new UITextBox();
            this.m_labelName = new UILabel();
            this.m_buttonCancel = new UIButton();
            this.m_buttonCertain = new UIButton();
            this.SuspendLayout();
            // 
            // m_textBoxName
            // 
            this.m_textBoxName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.m_textBoxName.Location = new Point(10, 23);
            this.m_textBoxName.Name = "m_textBoxSmarterName";
            this.m_textBoxName.Size = new Size(317, 21);
            this.m_textBoxName.TabIndex = 1;
            // 
            // m_labelName
            // 
            this.m_labelName.Appearance.BackColor = Color.Transparent;
            this.m_labelName.Appearance.Options.UseBackColor = true;
            this.m_labelName.AutoEllipsis = true;
            this.m_labelName.ImageAlign = ContentAlignment.MiddleCenter;
            this.m_labelName.IsAutoSizeLabel = true;
            this.m_labelName.Location = new Point(10, 8);
            this.m_labelName.Name = "m_labelSmarterName";
            this.m_labelName.ShowToolTips = false;
            this.m_labelName.Size = new Size(73, 12);
            this.m_labelName.TabIndex = 0;
            this.m_labelName.Text = "SmarterName";
            this.m_labelName.TextAlign = ContentAlignment.MiddleLeft;
            this.m_labelName.UseCompatibleTextRendering = false;
            // 
            // m_buttonCancel
            // 
            this.m_buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_buttonCancel.AutoEllipsis = false;
            this.m_buttonCancel.DialogResult = DialogResult.Cancel;
            this.m_buttonCancel.FlatStyle = FlatStyle.Standard;
            this.m_buttonCancel.Location = new Point(264, 47);
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.Size = new Size(63, 22);
            this.m_buttonCancel.TabIndex = 3;
            this.m_buttonCancel.Text = "Cancel";
            this.m_buttonCancel.TextAlign = ContentAlignment.MiddleCenter;
            this.m_buttonCancel.TextImageRelation = TextImageRelation.Overlay;
            this.m_buttonCancel.UseDefaultFont = true;
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            // 
            // m_buttonCertain
            // 
            this.m_buttonCertain.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.m_buttonCertain.AutoEllipsis = false;
            this.m_buttonCertain.FlatStyle = FlatStyle.Standard;
            this.m_buttonCertain.Location = new Point(189, 47);
            this.m_buttonCertain.Name = "m_buttonCertain";
            this.m_buttonCertain.Size = new Size(70, 22);
            this.m_buttonCertain.TabIndex = 2;
            this.m_buttonCertain.Text = "OK";
            this.m_buttonCertain.TextAlign = ContentAlignment.MiddleCenter;
            this.m_buttonCertain.TextImageRelation = TextImageRelation.Overlay;
            this.m_buttonCertain.UseDefaultFont = true;
            this.m_buttonCertain.UseVisualStyleBackColor = true;
            // 
            // _FormSaveAsWorkflow
            // 
            this.AcceptButton = this.m_buttonCertain;
            this.Appearance.ForeColor = Color.Black;
            this.Appearance.Options.UseFont = true;
            this.Appearance.Options.UseForeColor = true;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_buttonCancel;
            this.ClientSize = new Size(341, 80);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonCertain);
            this.Controls.Add(this.m_textBoxName);
            this.Controls.Add(this.m_labelName);
            this.Name = "_FormSaveAsSmarter";
            this.Text = "_FormSaveAsSmarter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
