// Stand-in for the host's helper library (SuperMap.Desktop.CommonToolkit) and its string
// resources: name rules, file helpers and the events the host raises for plug-ins.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace SuperMap.Desktop.CommonToolkit
{
    public static class WorkflowWrap
    {
        public static event EventHandler<ToolBoxDragDataEventArgs> ToolBoxDragDataEvent;

        /// <summary>
        /// The name itself when free, else the name with the smallest free number appended. Taken: stored in
        /// the workspace, or the title of an open workflow window; a window saving itself (isNewWindow false,
        /// formTitle its title) may keep its own title.
        /// </summary>
        public static string GetAvaliableWorkflowName(string workflowName, string formTitle, bool isNewWindow, bool flag)
        {
            Func<string, bool> taken = name =>
            {
                DesktopWorkspace workspace = Application.ActiveApplication.Workspace as DesktopWorkspace;
                if (workspace != null && workspace.Workflows.IndexOf(name) >= 0) return true;
                return FormMain.Current.MdiChildren.Any(form => form is IFormWorkflow && !form.IsDisposed
                    && form.Text == name && (isNewWindow || string.IsNullOrEmpty(formTitle) || form.Text != formTitle));
            };
            if (!taken(workflowName)) return workflowName;
            int number = 1;
            while (taken(workflowName + number)) number++;
            return workflowName + number;
        }

        internal static void RaiseToolBoxDragData(object data)
        {
            ToolBoxDragDataEvent?.Invoke(null, new ToolBoxDragDataEventArgs(data));
        }

        public class ToolBoxDragDataEventArgs : EventArgs
        {
            public ToolBoxDragDataEventArgs(object data) { ToolBoxDragData = data; }
            public object ToolBoxDragData { get; private set; }
        }
    }

    public static class CommonTools
    {
        public static bool WriteToFile(string filePath, string content)
        {
            try
            {
                File.WriteAllText(filePath, content);
                return true;
            }
            catch (Exception ex)
            {
                Application.ActiveApplication.Output.Output(ex.Message, InfoType.Error);
                return false;
            }
        }
    }

    public static class DirectoryWrap
    {
        /// <summary>A name that no file matching the pattern in the folder has (without its extension).</summary>
        public static string GetAvailableName(string name, string directoryPath, string searchPattern)
        {
            string[] used = Directory.GetFiles(directoryPath, searchPattern).Select(Path.GetFileNameWithoutExtension).ToArray();
            if (!used.Contains(name, StringComparer.OrdinalIgnoreCase)) return name;
            int number = 1;
            while (used.Contains(name + number, StringComparer.OrdinalIgnoreCase)) number++;
            return name + number;
        }
    }

    public static class StringWrap
    {
        /// <summary>False for a name with characters a file name can't hold.</summary>
        public static bool IsLawName(string name, bool flag)
        {
            return name.Trim().Length > 0 && name.IndexOfAny("\\/:*?\"<>|".ToCharArray()) < 0 && !name.Any(char.IsControl);
        }
    }

    public static class XmlWrap
    {
        public static void AddXmlNode(XmlElement element, string value, string name)
        {
            element.SetAttribute(name, value);
        }
    }

    public static class FormWrap
    {
        public delegate void NewWindowEventHandler(object sender, NewWindowEventArgs e);

        public static event NewWindowEventHandler NewWindowEvent;

        /// <summary>Asks the plug-ins for a new window of the type; the one that answers sets NewForm.</summary>
        public static Form RaiseNewWindow(WindowType type)
        {
            NewWindowEventArgs args = new NewWindowEventArgs(type);
            NewWindowEvent?.Invoke(null, args);
            return args.NewForm;
        }
    }
}

namespace SuperMap.Desktop.Properties
{
    public static class CoreResources
    {
        public static string String_WorkspaceNodeCaptionWorkflow { get { return "Workflow"; } }
    }

    public static class Resources
    {
        public static string String_GroupBox_ParamSetting { get { return "Parameter settings"; } }
        public static string String_LicenseAdvanceEnterpriseStanard { get { return "Advanced, Enterprise or Standard"; } }
        public static string String_Button_OK { get { return "OK"; } }
        public static string String_Button_Cancel { get { return "Cancel"; } }
    }
}

namespace SuperMap.Desktop.UI.Properties
{
    public static class ControlsResources
    {
        public static string String_SaveModelFileFilter { get { return "Model files (*.xml)|*.xml|All files (*.*)|*.*"; } }
        public static string String_Message_WorkflowDelete_Confirm { get { return "Delete the selected workflows?"; } }
        public static string String_Message_WorkflowDelete_One { get { return "Workflow: {0}"; } }
        public static string String_Message_WorkflowDelete_Mulit { get { return "{0} workflows are selected."; } }
        public static string String_Ready { get { return "Ready ({0})"; } }
        public static string String_Warning { get { return "Warning ({0})"; } }
        public static string String_Running { get { return "Running ({0})"; } }
        public static string String_Waiting { get { return "Waiting ({0})"; } }
        public static string String_Completed { get { return "Completed ({0})"; } }
        public static string String_Cancelled { get { return "Cancelled ({0})"; } }
        public static string String_Exception { get { return "Exception ({0})"; } }
    }
}
