using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Repository;
using SuperMap.Desktop.Properties;
using SuperMap.Data;
using SuperMap.UI;

namespace SuperMap.Desktop
{
    partial class ProgressManagerControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // A disposed panel no longer answers its task manager's events.
            if (disposing && m_taskManager != null)
            {
                UnregisterTaskManagerEvent();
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
            this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.m_gridControl = new DevExpress.XtraGrid.GridControl();
            this.advBandedGridView1 = new DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView();
            this.gridBand4 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.m_columnStatus = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.m_columnProcess = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.m_columnWorkflow = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.gridBand2 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.m_columnStartTime = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.m_columnEndTime = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.m_columnProgress = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.m_columnRun = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.repositoryItemPictureEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.m_columnMessage = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.repositoryItemImageEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemImageEdit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.advBandedGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // repositoryItemProgressBar1
            // 
            this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // m_gridControl
            // 
            this.m_gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_gridControl.Location = new System.Drawing.Point(0, 0);
            this.m_gridControl.MainView = this.advBandedGridView1;
            this.m_gridControl.Name = "m_gridControl";
            this.m_gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemProgressBar1,
            this.repositoryItemImageEdit1,
            this.repositoryItemPictureEdit1,
            this.repositoryItemPictureEdit2});
            this.m_gridControl.Size = new System.Drawing.Size(1000, 339);
            this.m_gridControl.TabIndex = 0;
            this.m_gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.advBandedGridView1});
            // 
            // advBandedGridView1
            // 
            this.advBandedGridView1.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand4,
            this.gridBand2,
            this.gridBand1});
            this.advBandedGridView1.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] {
            this.m_columnWorkflow,
            this.m_columnStatus,
            this.m_columnProcess,
            this.m_columnProgress,
            this.m_columnStartTime,
            this.m_columnEndTime,
            this.m_columnMessage,
            this.m_columnRun});
            this.advBandedGridView1.CustomizationFormBounds = new System.Drawing.Rectangle(382, 249, 216, 216);
            this.advBandedGridView1.GridControl = this.m_gridControl;
            this.advBandedGridView1.GroupCount = 1;
            this.advBandedGridView1.Name = "advBandedGridView1";
            this.advBandedGridView1.OptionsBehavior.AllowPixelScrolling = DevExpress.Utils.DefaultBoolean.True;
            this.advBandedGridView1.OptionsBehavior.AllowSortAnimation = DevExpress.Utils.DefaultBoolean.True;
            this.advBandedGridView1.OptionsBehavior.Editable = false;
            this.advBandedGridView1.OptionsCustomization.AllowBandMoving = false;
            this.advBandedGridView1.OptionsCustomization.AllowColumnMoving = false;
            this.advBandedGridView1.OptionsCustomization.AllowColumnResizing = false;
            this.advBandedGridView1.OptionsCustomization.ShowBandsInCustomizationForm = false;
            this.advBandedGridView1.OptionsDetail.EnableMasterViewMode = false;
            this.advBandedGridView1.OptionsView.ShowBands = false;
            this.advBandedGridView1.OptionsView.ShowGroupPanel = false;
            this.advBandedGridView1.PreviewFieldName = "Message";
            this.advBandedGridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.m_columnWorkflow, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // gridBand4
            // 
            this.gridBand4.Caption = "gridBand4";
            this.gridBand4.Columns.Add(this.m_columnStatus);
            this.gridBand4.Columns.Add(this.m_columnProcess);
            this.gridBand4.Columns.Add(this.m_columnWorkflow);
            this.gridBand4.Name = "gridBand4";
            this.gridBand4.VisibleIndex = 0;
            this.gridBand4.Width = 241;
            // 
            // m_columnStatus
            // 
            this.m_columnStatus.Caption = "Status";
            this.m_columnStatus.ColumnEdit = this.repositoryItemPictureEdit1;
            this.m_columnStatus.FieldName = "StatusImage";
            this.m_columnStatus.Name = "m_columnStatus";
            this.m_columnStatus.OptionsColumn.AllowEdit = false;
            this.m_columnStatus.RowCount = 2;
            this.m_columnStatus.Visible = true;
            this.m_columnStatus.Width = 42;
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            this.repositoryItemPictureEdit1.ZoomAccelerationFactor = 1D;
            // 
            // m_columnProcess
            // 
            this.m_columnProcess.AppearanceHeader.Options.UseTextOptions = true;
            this.m_columnProcess.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.m_columnProcess.Caption = "Process";
            this.m_columnProcess.FieldName = "ProcessName";
            this.m_columnProcess.Name = "m_columnProcess";
            this.m_columnProcess.OptionsColumn.AllowEdit = false;
            this.m_columnProcess.RowCount = 2;
            this.m_columnProcess.Visible = true;
            this.m_columnProcess.Width = 199;
            // 
            // m_columnWorkflow
            // 
            this.m_columnWorkflow.Caption = "WorkflowName";
            this.m_columnWorkflow.FieldName = "WorkflowName";
            this.m_columnWorkflow.Name = "m_columnWorkflow";
            this.m_columnWorkflow.OptionsColumn.AllowEdit = false;
            this.m_columnWorkflow.OptionsEditForm.Visible = DevExpress.Utils.DefaultBoolean.False;
            this.m_columnWorkflow.RowCount = 2;
            this.m_columnWorkflow.Width = 74;
            // 
            // gridBand2
            // 
            this.gridBand2.Caption = "gridBand2";
            this.gridBand2.Columns.Add(this.m_columnStartTime);
            this.gridBand2.Columns.Add(this.m_columnEndTime);
            this.gridBand2.Name = "gridBand2";
            this.gridBand2.VisibleIndex = 1;
            this.gridBand2.Width = 88;
            // 
            // m_columnStartTime
            // 
            this.m_columnStartTime.Caption = "StartTime";
            this.m_columnStartTime.FieldName = "StartTime";
            this.m_columnStartTime.Name = "m_columnStartTime";
            this.m_columnStartTime.OptionsColumn.AllowEdit = false;
            this.m_columnStartTime.Visible = true;
            this.m_columnStartTime.Width = 88;
            // 
            // m_columnEndTime
            // 
            this.m_columnEndTime.Caption = "EndTime";
            this.m_columnEndTime.FieldName = "EndTime";
            this.m_columnEndTime.Name = "m_columnEndTime";
            this.m_columnEndTime.OptionsColumn.AllowEdit = false;
            this.m_columnEndTime.RowIndex = 1;
            this.m_columnEndTime.Visible = true;
            this.m_columnEndTime.Width = 88;
            // 
            // gridBand1
            // 
            this.gridBand1.Caption = "gridBand1";
            this.gridBand1.Columns.Add(this.m_columnProgress);
            this.gridBand1.Columns.Add(this.m_columnRun);
            this.gridBand1.Columns.Add(this.m_columnMessage);
            this.gridBand1.Name = "gridBand1";
            this.gridBand1.VisibleIndex = 2;
            this.gridBand1.Width = 728;
            // 
            // m_columnProgress
            // 
            this.m_columnProgress.AutoFillDown = true;
            this.m_columnProgress.Caption = "ProgressInfo";
            this.m_columnProgress.ColumnEdit = this.repositoryItemProgressBar1;
            this.m_columnProgress.FieldName = "Percent";
            this.m_columnProgress.Name = "m_columnProgress";
            this.m_columnProgress.OptionsColumn.AllowEdit = false;
            this.m_columnProgress.Visible = true;
            this.m_columnProgress.Width = 699;
            // 
            // m_columnRun
            // 
            this.m_columnRun.Caption = "Run";
            this.m_columnRun.ColumnEdit = this.repositoryItemPictureEdit2;
            this.m_columnRun.FieldName = "ExecuteImage";
            this.m_columnRun.Name = "m_columnRun";
            this.m_columnRun.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.m_columnRun.OptionsColumn.AllowSize = false;
            this.m_columnRun.OptionsColumn.FixedWidth = true;
            this.m_columnRun.Visible = true;
            this.m_columnRun.Width = 29;
            // 
            // repositoryItemPictureEdit2
            // 
            this.repositoryItemPictureEdit2.Name = "repositoryItemPictureEdit2";
            this.repositoryItemPictureEdit2.ZoomAccelerationFactor = 1D;
            // 
            // m_columnMessage
            // 
            this.m_columnMessage.AutoFillDown = true;
            this.m_columnMessage.Caption = "Message";
            this.m_columnMessage.FieldName = "Message";
            this.m_columnMessage.Name = "m_columnMessage";
            this.m_columnMessage.OptionsColumn.AllowEdit = false;
            this.m_columnMessage.OptionsEditForm.StartNewRow = true;
            this.m_columnMessage.RowIndex = 1;
            this.m_columnMessage.Visible = true;
            this.m_columnMessage.Width = 728;
            // 
            // repositoryItemImageEdit1
            // 
            this.repositoryItemImageEdit1.AutoHeight = false;
            this.repositoryItemImageEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemImageEdit1.Name = "repositoryItemImageEdit1";
            // 
            // ProgressManagerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_gridControl);
            this.Name = "ProgressManagerControl";
            this.Size = new System.Drawing.Size(1000, 339);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.advBandedGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageEdit1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private GridControl m_gridControl;
        private BandedGridColumn m_columnWorkflow;
        private BandedGridColumn m_columnStatus;
        private BandedGridColumn m_columnProcess;
        private BandedGridColumn m_columnProgress;
        private BandedGridColumn m_columnMessage;
        private BandedGridColumn m_columnStartTime;
        private BandedGridColumn m_columnEndTime;
        private BandedGridColumn m_columnRun;
        private RepositoryItemProgressBar m_itemProgressBar;
        private RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private RepositoryItemImageEdit repositoryItemImageEdit1;
        private AdvBandedGridView advBandedGridView1;
        private RepositoryItemProgressBar repositoryItemProgressBar1;
        private GridBand gridBand4;
        private GridBand gridBand2;
        private GridBand gridBand1;
        private RepositoryItemPictureEdit repositoryItemPictureEdit2;
    }
}
