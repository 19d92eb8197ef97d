using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using SuperMap.Desktop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorkflowPlugin.Tests
{
    /// <summary>The host's main window as the start makes it, with the plug-in registered behind the licence check.</summary>
    internal static class Host
    {
        private static FormMain s_main;

        // Mono finalizes undisposed dialogs at exit while their owner is gone, and crashes there.
        private static readonly System.Collections.Generic.List<Form> Answered = new System.Collections.Generic.List<Form>();
        private static readonly System.Collections.Generic.List<System.Windows.Forms.Timer> Answering = new System.Collections.Generic.List<System.Windows.Forms.Timer>();

        static Host()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Answered.ForEach(GC.SuppressFinalize);
        }

        public static string OutputAfterLoad { get; private set; }
        public static string[] MenusAfterLoad { get; private set; }
        public static SuperMap.Desktop.WorkflowPlugin Plugin { get; private set; }
        public static string Folder { get { return FormMain.Folder; } }

        public static FormMain Main
        {
            get
            {
                if (s_main != null) return s_main;
                s_main = FormMain.Create(null);
                s_main.LoadPlugins();
                OutputAfterLoad = s_main.OutputWindow.Text;
                MenusAfterLoad = s_main.Menu.Items.Cast<ToolStripItem>().Select(item => item.Text).ToArray();
                Plugin = (SuperMap.Desktop.WorkflowPlugin)FormatterServices.GetUninitializedObject(typeof(SuperMap.Desktop.WorkflowPlugin));
                Plugin.Initialize();
                s_main.RegisterPlugin(Plugin, Path.Combine(Folder, "WorkflowPlugin.plugin.xml"));
                s_main.RaiseUILoaded();
                return s_main;
            }
        }

        /// <summary>No windows open, an empty workspace (kept in the file when one is given), an empty output.</summary>
        public static DesktopWorkspace Reset(string workspaceFile = null)
        {
            Answering.ForEach(timer => timer.Stop());
            CloseWindows();
            Main.OpenWorkspace(workspaceFile);
            Main.OutputWindow.Clear();
            return (DesktopWorkspace)Main.Workspace;
        }

        public static void CloseWindows()
        {
            foreach (FormTaskManager window in System.Windows.Forms.Application.OpenForms.OfType<FormTaskManager>().ToArray()) window.Close();
            foreach (Form form in Main.MdiChildren)
            {
                ((FormBaseChild)form).NeedSave = false;
                form.Close();
            }
            Pump(() => Main.MdiChildren.Length == 0);
        }

        public static string Output { get { return Main.OutputWindow.Text; } }

        public static FormWorkflow Active { get { return SuperMap.Desktop.Application.ActiveForm as FormWorkflow; } }

        public static ToolStripMenuItem Item(string caption, string menu = "Workflow")
        {
            ToolStripMenuItem parent = Main.Menu.Items.Cast<ToolStripMenuItem>().First(item => item.Text == menu);
            return parent.DropDownItems.OfType<ToolStripMenuItem>().First(item => item.Text == caption);
        }

        /// <summary>Opens the Workflow menu as a user does and reads the item's state.</summary>
        public static ToolStripMenuItem Opened(string caption)
        {
            ToolStripMenuItem menu = Main.Menu.Items.Cast<ToolStripMenuItem>().First(item => item.Text == "Workflow");
            menu.ShowDropDown();
            Pump(() => true);
            menu.HideDropDown();
            return Item(caption);
        }

        /// <summary>Runs a command's menu item as a click does.</summary>
        public static void Click(string caption, string menu = "Workflow")
        {
            Item(caption, menu).PerformClick();
            Pump(() => true);
        }

        /// <summary>Pumps messages, going idle as the program's message loop does, until the condition holds (at most the timeout); returns it.</summary>
        public static bool Pump(Func<bool> condition, int timeout = 8000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            do
            {
                System.Windows.Forms.Application.DoEvents();
                System.Windows.Forms.Application.RaiseIdle(EventArgs.Empty);
                if (condition()) return true;
                Thread.Sleep(10);
            } while (DateTime.Now < end);
            return condition();
        }

        /// <summary>Answers the next dialog of the type (or with the text) once it opens.</summary>
        public static void Answer<T>(Action<T> answer, string text = null, string typeName = null) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray().OfType<T>()
                    .FirstOrDefault(f => f.Visible && (text == null || f.Text == text) && (typeName == null || f.GetType().Name == typeName));
                if (form == null) return;
                timer.Stop();
                Answered.Add(form);
                answer(form);
            };
            Answering.Add(timer);
            timer.Start();
        }

        /// <summary>Answers the next save dialog with the name (none: the proposed one) and OK; a refused name cancels it.</summary>
        public static void AnswerSaveDialog(string name = null)
        {
            Answer<_FormSaveAsWorkflow>(dialog =>
            {
                if (name != null) All(dialog).OfType<SuperMap.Desktop.UI.UITextBox>().First().Text = name;
                All(dialog).OfType<SuperMap.Desktop.UI.UIButton>().First(b => b.Text == "OK").PerformClick();
                if (dialog.DialogResult != DialogResult.OK) dialog.DialogResult = DialogResult.Cancel;
            });
        }

        /// <summary>Answers the next message box with the result; the flag tells it was shown.</summary>
        public static bool[] AnswerMessageBox(DialogResult result)
        {
            bool[] shown = new bool[1];
            Answer<Form>(form => { shown[0] = true; form.DialogResult = result; }, GlobalParameters.DesktopTitle, "MessageBoxForm");
            return shown;
        }

        /// <summary>Answers the next file dialog with the path.</summary>
        public static void AnswerFileDialog(string path, string accept)
        {
            Answer<Form>(form =>
            {
                ComboBox box = All(form).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1);
                box.Text = path;
                All(form).OfType<Button>().First(b => b.Text == accept).PerformClick();
            }, null, "DialogForm");
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
        }

        /// <summary>A process of the engine's kind with its parameters set.</summary>
        public static WorkflowProcess Process(string kind, params string[] values)
        {
            WorkflowProcess process = (WorkflowProcess)XMLProcess.All.First(item => item.Kind == kind).LoadProcess();
            for (int i = 0; i < values.Length; i++) process.Parameters[i].Value = values[i];
            return process;
        }

        /// <summary>A new workflow window (the New Workflow command) holding the processes, the first related to the second and so on.</summary>
        public static FormWorkflow NewWindow(params WorkflowProcess[] processes)
        {
            Click("New Workflow");
            FormWorkflow form = Active;
            for (int i = 0; i < processes.Length; i++)
            {
                Control(form).AddProcess(processes[i], new System.Drawing.Point(30 + 200 * i, 40));
                if (i > 0) ((Workflow)form.Workflow).AddRelation(processes[i - 1], processes[i]);
            }
            return form;
        }

        public static SuperMap.Desktop.UI.WorkflowControl Control(FormWorkflow form)
        {
            return (SuperMap.Desktop.UI.WorkflowControl)form.WorkflowControl;
        }

        public static System.Collections.Generic.List<WorkflowProcess> Processes(FormWorkflow form)
        {
            return ((Workflow)form.Workflow).Processes.ToList();
        }

        /// <summary>Calls a protected event method (OnMouseDown, OnAfterLabelEdit, ...) as the control's window would.</summary>
        public static void Raise(object target, string method, EventArgs e)
        {
            Type type = target.GetType();
            System.Reflection.MethodInfo info = null;
            while (info == null) { info = type.GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { e.GetType() }, null); type = type.BaseType; }
            info.Invoke(target, new object[] { e });
        }

        public static string TempFile(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), "workflow-tests");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            if (File.Exists(path)) File.Delete(path);
            return path;
        }
    }
}
