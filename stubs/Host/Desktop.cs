// Stand-in for the host program's core library (SuperMap.Desktop): the application object,
// output window, message box, licence manager, plug-in and command bases, child windows, menus and
// dock bars, as the plug-in in src/ calls them. The real host can't be had.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SuperMap.Desktop
{
    public interface IBaseItem { }

    public abstract class CtrlAction
    {
        protected CtrlAction(IBaseItem caller) { }
        public virtual void Run() { }
        public virtual bool Enable() { return true; }
        public virtual CheckState Check() { return CheckState.Unchecked; }
    }

    public class PluginInfo
    {
        public object LicenseInfo { get; set; }
    }

    public abstract class Plugin
    {
        protected Plugin(PluginInfo pluginInfo) { PluginInfo = pluginInfo; }
        public PluginInfo PluginInfo { get; private set; }
        public virtual bool Initialize() { return true; }
        public virtual bool ExitInstance() { return true; }
    }

    public enum InfoType { Message, Information, Error, Exception }

    public interface IOutput
    {
        void Output(string message);
        void Output(string message, InfoType infoType);
        void Output(string message, InfoType infoType, bool flag);
        void Output(Exception exception);
    }

    public interface IMessageBox
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons);
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }

    public interface IDesktopLicense
    {
        bool IsDesktopStandardAvailable { get; }
        object GetDesktopLicenseInfo();
    }

    public interface ILicenseManager { IDesktopLicense License { get; } }

    public interface IForm { }

    public interface IDockBar { Control Control { get; set; } }

    public interface IDockBarManager { IDockBar this[Type controlType] { get; } }

    public interface IFormMain
    {
        event EventHandler UILoaded;
        event EventHandler ActiveFormChanged;
        object ContextMenuManager { get; }
        IDockBarManager DockBarManager { get; }
    }

    public interface IApplication
    {
        SuperMap.Data.Workspace Workspace { get; }
        IOutput Output { get; }
        IMessageBox MessageBox { get; }
        IFormMain MainForm { get; }
        ILicenseManager LicenseManager { get; }
    }

    public interface IWorkflowControl { }

    public interface IFormWorkflow : IForm
    {
        IWorkflow Workflow { get; }
        IWorkflowControl WorkflowControl { get; }
        bool Save();
    }

    /// <summary>The running host: the main window and what it holds.</summary>
    public static class Application
    {
        public static IApplication ActiveApplication { get { return FormMain.Current; } }

        public static IForm ActiveForm
        {
            get { return FormMain.Current == null ? null : FormMain.Current.ActiveMdiChild as IForm; }
        }
    }

    public static class GlobalParameters
    {
        public static string DesktopTitle { get { return "Desktop"; } }
        public static bool ShowFormClosingInfo { get { return true; } }
    }

    /// <summary>Output window: each line goes to the window and to standard output.</summary>
    public class OutputWindow : TextBox, IOutput
    {
        public OutputWindow()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Vertical;
        }

        public void Output(string message) { Output(message, InfoType.Message); }

        public void Output(string message, InfoType infoType) { Output(message, infoType, false); }

        public void Output(string message, InfoType infoType, bool flag)
        {
            string line = infoType == InfoType.Message ? message : infoType + ": " + message;
            Console.WriteLine(line);
            if (InvokeRequired) BeginInvoke(new Action(() => AppendText(line + Environment.NewLine)));
            else AppendText(line + Environment.NewLine);
        }

        public void Output(Exception exception) { Output(exception.ToString(), InfoType.Exception); }
    }

    public class HostMessageBox : IMessageBox
    {
        public DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons);
        }

        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
        }
    }

    /// <summary>Stand-in for the licence server: it always refuses.</summary>
    public class LicenseManager : ILicenseManager, IDesktopLicense
    {
        public IDesktopLicense License { get { return this; } }
        public bool IsDesktopStandardAvailable { get { return false; } }
        public object GetDesktopLicenseInfo() { return null; }
    }

    public class BeforeSaveEventArgs : EventArgs
    {
        public BeforeSaveEventArgs(bool showFormClosingInfo) { ShowFormClosingInfo = showFormClosingInfo; }
        public bool ShowFormClosingInfo { get; set; }
        public bool Cancel { get; set; }
    }

    /// <summary>A child window of the main window, opened filling its empty area as a tabbed-document host shows it.</summary>
    public class FormBaseChild : Form, IForm
    {
        public static event EventHandler<BeforeSaveEventArgs> BeforeSave;

        public FormBaseChild()
        {
            if (FormMain.Current != null) MdiParent = FormMain.Current;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Parent != null) Bounds = Parent.ClientRectangle;
        }

        /// <summary>Mono redraws a child window's caption only when its bounds change.</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (IsHandleCreated && MdiParent != null)
            {
                Width++;
                Width--;
            }
        }

        public virtual bool NeedSave { get; set; }
        public virtual bool Save() { return true; }
        public virtual bool Save(bool notify, bool newWindow) { return true; }

        protected virtual void OnBeforeSave(BeforeSaveEventArgs e)
        {
            BeforeSave?.Invoke(this, e);
        }
    }

    public enum WindowType { Workflow }

    public class NewWindowEventArgs : EventArgs
    {
        public NewWindowEventArgs(WindowType type) { NewWindowType = type; }
        public WindowType NewWindowType { get; private set; }
        public Form NewForm { get; set; }
    }

    public static class CommonUtilities
    {
        public static Form GetFormByTitle(string title, WindowType windowType)
        {
            if (FormMain.Current == null) return null;
            foreach (Form form in FormMain.Current.MdiChildren)
            {
                if (form.Text == title && form is IFormWorkflow && !form.IsDisposed) return form;
            }
            return null;
        }
    }

    public static class WaitingManager
    {
        public static void ShowWaitForm() { Cursor.Current = Cursors.WaitCursor; }
        public static void CloseWaitForm() { Cursor.Current = Cursors.Default; }
    }

    /// <summary>A menu of the host, filled from plug-in descriptions.</summary>
    public class _ContextMenu
    {
        public _ContextMenu(ContextMenuStrip strip) { Strip = strip; }
        public ContextMenuStrip Strip { get; private set; }
        public void Show(Point screenLocation) { Strip.Show(screenLocation); }
    }

    public class _ContextMenuManager
    {
        private readonly Dictionary<string, _ContextMenu> m_menus = new Dictionary<string, _ContextMenu>();
        public object this[string key]
        {
            get { _ContextMenu menu; return m_menus.TryGetValue(key, out menu) ? menu : null; }
        }
        internal void Add(string key, _ContextMenu menu) { m_menus[key] = menu; }
    }

    /// <summary>A menu item of the host that runs a plug-in's command.</summary>
    public class HostMenuItem : ToolStripMenuItem, IBaseItem
    {
        public HostMenuItem(string caption) : base(caption) { }
        public CtrlAction Action { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            try { if (Action != null) Action.Run(); }
            catch (Exception ex) { FormMain.Current.OutputWindow.Output(ex); }
        }

        /// <summary>Sets each command item's state from its command, as a menu opens.</summary>
        internal static void UpdateStates(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                HostMenuItem menuItem = item as HostMenuItem;
                if (menuItem == null || menuItem.Action == null) continue;
                menuItem.Enabled = menuItem.Action.Enable();
                menuItem.Checked = menuItem.Action.Check() == CheckState.Checked;
            }
        }
    }

    /// <summary>A dock bar of the main window, hidden until shown.</summary>
    public class DockBar : DevExpress.XtraBars.Docking.DockPanel, IDockBar
    {
        private Control m_control;

        public DockBar(string caption, Type controlType)
        {
            Text = caption;
            ControlType = controlType;
            Visible = false;
            Width = 420;
            Dock = DockStyle.Right;
        }

        public Type ControlType { get; private set; }

        public Control Control
        {
            get { return m_control; }
            set
            {
                if (m_control != null) Controls.Remove(m_control);
                m_control = value;
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    Controls.Add(value);
                    value.BringToFront();
                }
            }
        }
    }

    public class DockBarManager : IDockBarManager
    {
        private readonly List<DockBar> m_bars = new List<DockBar>();
        public IDockBar this[Type controlType]
        {
            get { return m_bars.Find(bar => bar.ControlType == controlType); }
        }
        internal void Add(DockBar bar) { m_bars.Add(bar); }
    }

    /// <summary>Name dialog: OK only for a non-empty name.</summary>
    public class FormNewFolderName : Form
    {
        private readonly Label m_label = new Label { Location = new Point(10, 8), AutoSize = true };
        private readonly TextBox m_textBox = new TextBox { Location = new Point(10, 28), Width = 300 };
        private readonly Button m_buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(154, 58), Enabled = false };
        private readonly Button m_buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 58) };

        public FormNewFolderName()
        {
            Text = "Name";
            ClientSize = new Size(320, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[] { m_label, m_textBox, m_buttonOK, m_buttonCancel });
            AcceptButton = m_buttonOK;
            CancelButton = m_buttonCancel;
            m_textBox.TextChanged += (s, e) => m_buttonOK.Enabled = m_textBox.Text.Trim().Length > 0;
        }

        public string LabelName { set { m_label.Text = value; } }
        public string DirectoryPath { get; set; }
        public string FolderName { get { return m_textBox.Text.Trim(); } }
    }
}
