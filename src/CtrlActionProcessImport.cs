/*
 * Imports a workflow from a model file picked in an open dialog into a new workflow window. The
 * file is parsed as XML, and its serialized text is handed to the new window's LoadXML while a
 * wait form is shown. Any failure is reported to the output as information. The wait form is
 * closed on every path, including when the dialog is cancelled.
 */
using System;
using SuperMap.Desktop;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using System.Windows.Forms;

namespace SuperMap.Desktop
{
    /// <summary>
    /// CtrlActionProcessImport 的摘要说明。
    /// </summary>
    class CtrlActionProcessImport : CtrlAction
    {
        public CtrlActionProcessImport(SuperMap.Desktop.IBaseItem caller)
            : base(caller)
        {
        }

        public override void Run()
        {
            FormWorkflow formWorkflow = null;
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = SuperMap.Desktop.UI.Properties.ControlsResources.String_SaveModelFileFilter;
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string filepath = openFileDialog.FileName;
                    formWorkflow = new FormWorkflow();
                    // The window is shown before loading. If the load throws, the empty window
                    // is closed again.
                    formWorkflow.Show();
                    WaitingManager.ShowWaitForm();
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    // With no resolver, references in the file to external resources are not
                    // fetched while it is parsed.
                    doc.XmlResolver = null;
                    doc.Load(filepath);
                    formWorkflow.LoadXML(doc.OuterXml);
                }
            }
            catch (Exception ex)
            {
                if (formWorkflow != null)
                {
                    formWorkflow.Close();
                }
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Information);
            }
            finally
            {
                WaitingManager.CloseWaitForm();
            }
        }
    }//End Of CtrlActionProcessImport
}
