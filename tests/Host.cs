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

        public static string OutputAfterLoad { get; private set; }
        public static string[] MenusAfterLoad { get; private set; }
        public static SuperMap.Desktop.WorkflowPlugin Plugin { get; private set; }
        public static string Folder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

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
            foreach (Form form in Main.MdiChildren)
            {
                ((FormBaseChild)form).NeedSave = false;
                form.Close();
            }
            Main.OpenWorkspace(workspaceFile);
            Main.OutputWindow.Clear();
            Pump(() => Main.MdiChildren.Length == 0);
            return (DesktopWorkspace)Main.Workspace;
        }

        public static string Output { get { return Main.OutputWindow.Text; } }

        public static FormWorkflow Active { get { return SuperMap.Desktop.Application.ActiveForm as FormWorkflow; } }

        public static HostMenuItem Item(string caption, string menu = "Workflow")
        {
            ToolStripMenuItem parent = Main.Menu.Items.Cast<ToolStripMenuItem>().First(item => item.Text == menu);
            return parent.DropDownItems.OfType<HostMenuItem>().First(item => item.Text == caption);
        }

        /// <summary>Runs a command's menu item as a click does.</summary>
        public static void Click(string caption)
        {
            Item(caption).PerformClick();
            Pump(() => true);
        }

        /// <summary>Pumps messages until the condition holds (at most the timeout); returns it.</summary>
        public static bool Pump(Func<bool> condition, int timeout = 8000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            do
            {
                System.Windows.Forms.Application.DoEvents();
                if (condition()) return true;
                Thread.Sleep(10);
            } while (DateTime.Now < end);
            return condition();
        }

        /// <summary>Answers the next dialog of the type (or with the text) once it opens.</summary>
        public static void Answer<T>(Action<T> answer, string text = null) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray().OfType<T>()
                    .FirstOrDefault(f => f.Visible && (text == null || f.Text == text));
                if (form == null) return;
                timer.Stop();
                answer(form);
            };
            timer.Start();
        }

        /// <summary>Answers the next message box with the result, keeping its text.</summary>
        public static string[] AnswerMessageBox(DialogResult result)
        {
            string[] text = new string[1];
            Answer<Form>(form => { text[0] = form.Controls.Cast<Control>().Select(c => c.Text).FirstOrDefault(t => t.Length > 20) ?? form.Text; form.DialogResult = result; },
                GlobalParameters.DesktopTitle);
            return text;
        }

        /// <summary>Answers the next file dialog with the path.</summary>
        public static void AnswerFileDialog(string path, string accept)
        {
            Answer<Form>(form =>
            {
                form.Controls.Find("", true);
                ComboBox box = All(form).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1);
                box.Text = path;
                All(form).OfType<Button>().First(b => b.Text == accept).PerformClick();
            }, accept == "Open" ? "Open" : "Save");
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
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
