/*
 * Loads a saved model XML file chosen by the user and merges it into the active workflow form
 * through AddWorkflowXML. A wait form covers the load, and any failure is written to the
 * application output instead of being thrown.
 */
using System;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Desktop.Controls.ProviderSetting;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using System.Xml;
using SuperMap.Desktop.UI.Controls;
using ControlsResources = SuperMap.Desktop.UI.Properties.ControlsResources;


namespace SuperMap.Desktop
{
    internal class CtrlActionProcessImportCurrentWind : CtrlAction
    {
        public CtrlActionProcessImportCurrentWind(IBaseItem caller) : base(caller)
        {
        }

        public override void Run()
        {
            try
            {
                IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;

                if (formWorkflow != null)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    // Only one file can be picked, using the same filter the model export commands
                    // use when saving.
                    openFileDialog.Filter = ControlsResources.String_SaveModelFileFilter;
                    openFileDialog.Multiselect = false;
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string filePath = openFileDialog.FileName;
                        WaitingManager.ShowWaitForm();
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, external DTDs and entities referenced by the file are
                        // not fetched while loading.
                        doc.XmlResolver = null;
                        doc.Load(filePath);
                        (formWorkflow as FormWorkflow).AddWorkflowXML(doc.OuterXml);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception, false);
            }
            finally
            {
                // Runs on every path, including a cancelled dialog or a non-workflow form, where
                // no wait form was shown.
                WaitingManager.CloseWaitForm();
            }
        }

        public override bool Enable()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;

            return formWorkflow != null;
        }
    }
}
