using System.ComponentModel;
using System.Windows.Forms;
using SuperMap.Desktop;
using SuperMap.Data;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.DiagramControls;
using SuperMap.Desktop.UI.Properties;
using SuperMap.Desktop.UI.TreeViewControls;
using SuperMap.Desktop.UI.Controls;

namespace SuperMap.Desktop
{
    public class ProcessTreeControl : UIUserControl
    {
        private IContainer components = null;

        public ProcessTreeControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // ProcessTreeControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ProcessTreeControl";
            this.Size = new System.Drawing.Size(334, 572);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
