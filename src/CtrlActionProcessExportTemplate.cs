/*
 * Saves the active workflow form's model as an XML template file in the toolbox template folder
 * and shows it in the toolbox. Run asks for a name, derives a file path from it and avoids
 * overwriting an existing file. It then writes the form's XML and, only if that write reports
 * success, tells the toolbox control to add a node for the new file. Any exception ends up as a
 * message in the application output.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Desktop.Controls.ProviderSetting;
using SuperMap.Desktop.Properties;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.Controls;
using ControlsResources = SuperMap.Desktop.UI.Properties.ControlsResources;

namespace SuperMap.Desktop
{
    internal class CtrlActionProcessExportTemplate : CtrlAction
    {
        public CtrlActionProcessExportTemplate(IBaseItem caller)
            : base(caller)
        {

        }

        public override void Run()
        {
            try
            {
                string templatePath = ToolboxControl.TEMPLATEPATH;

                FormNewFolderName formNewFolderName = new FormNewFolderName();
                formNewFolderName.LabelName = Properties.WorkflowResources.String_ModelName;
                formNewFolderName.DirectoryPath = templatePath;

                if (formNewFolderName.ShowDialog() == DialogResult.OK)
                {
                    string newFolderName = formNewFolderName.FolderName;

                    // For a name A the path becomes the template folder joined with A, plus .xml,
                    // so the result is A.xml in that folder; no folder is created.
                    string directoryPath = Path.Combine(templatePath, newFolderName);
                    string filePath = directoryPath + ".xml";

                    IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;

                    if (formWorkflow != null)
                    {
                        // When that file already exists, GetAvailableName is asked for another
                        // name among the folder's *.xml files, so an existing template is not
                        // overwritten.
                        if (File.Exists(filePath))
                        {
                            string availableName = CommonToolkit.DirectoryWrap.GetAvailableName(Path.GetFileNameWithoutExtension(filePath), templatePath, "*.xml");

                            filePath = Path.Combine(templatePath, availableName + ".xml");
                        }

                        if (CommonToolkit.CommonTools.WriteToFile(filePath, (formWorkflow as FormWorkflow).ToXML()))
                        {
                            IFormMain mainFrm = Application.ActiveApplication.MainForm;
                            // The toolbox is found through the main form's dock bar registered
                            // under the ToolboxControl type.
                            IDockBar dockBar = mainFrm.DockBarManager[typeof(ToolboxControl)];
                            ToolboxControl toolboxControl = dockBar.Control as ToolboxControl;
                            toolboxControl.InitialTemplateNode(filePath);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Exception, false);
            }
        }

        public override bool Enable()
        {
            IFormWorkflow formWorkflow = Application.ActiveForm as IFormWorkflow;

            return formWorkflow != null;
        }
    }
}
