// Stand-in for the host program: its start, its main window (workspace tree, toolbox, output
// window, menus, dock bars) and the loading of plug-ins described by *.plugin.xml files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using SuperMap.Desktop.CommonToolkit;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.CommonToolkit;

namespace SuperMap.Desktop
{
    public class FormMain : Form, IFormMain, IApplication
    {
        private readonly MenuStrip m_menu = new MenuStrip();
        private readonly ToolStripMenuItem m_viewMenu = new ToolStripMenuItem("View");
        private readonly _ContextMenuManager m_contextMenuManager = new _ContextMenuManager();
        private readonly DockBarManager m_dockBarManager = new DockBarManager();
        private readonly List<Plugin> m_plugins = new List<Plugin>();
        private readonly LicenseManager m_licenseManager = new LicenseManager();
        private readonly HostMessageBox m_messageBox = new HostMessageBox();
        private bool m_uiLoaded;
        private Form m_activeChild;

        public static FormMain Current { get; private set; }

        /// <summary>The host's own folder, where plug-ins, processes and templates are found.</summary>
        public static string Folder { get { return Path.GetDirectoryName(typeof(FormMain).Assembly.Location); } }

        public event EventHandler UILoaded;
        public event EventHandler ActiveFormChanged;

        public OutputWindow OutputWindow { get; private set; }
        public DesktopWorkspaceControl WorkspaceControl { get; private set; }
        public ToolboxControl Toolbox { get; private set; }
        public SuperMap.Data.Workspace Workspace { get; private set; }
        public IOutput Output { get { return OutputWindow; } }
        public IMessageBox MessageBox { get { return m_messageBox; } }
        public IFormMain MainForm { get { return this; } }
        public ILicenseManager LicenseManager { get { return m_licenseManager; } }
        public object ContextMenuManager { get { return m_contextMenuManager; } }
        public IDockBarManager DockBarManager { get { return m_dockBarManager; } }
        public MenuStrip Menu { get { return m_menu; } }

        /// <summary>Creates and shows the main window with the workspace of the file (none: a default workspace).</summary>
        public static FormMain Create(string workspaceFile)
        {
            FormMain form = new FormMain();
            Current = form;
            form.BuildWindow();
            form.OpenWorkspace(workspaceFile);
            form.Show();
            return form;
        }

        private void BuildWindow()
        {
            Text = GlobalParameters.DesktopTitle;
            IsMdiContainer = true;
            Width = 1200;
            Height = 800;
            OutputWindow = new OutputWindow { Dock = DockStyle.Bottom, Height = 120 };
            WorkspaceControl = new DesktopWorkspaceControl { Dock = DockStyle.Fill };
            Toolbox = new ToolboxControl();
            DockBar toolboxBar = new DockBar("Toolbox", typeof(ToolboxControl)) { Dock = DockStyle.Fill, Visible = true };
            toolboxBar.Control = Toolbox;
            m_dockBarManager.Add(toolboxBar);
            SplitContainer left = new SplitContainer { Dock = DockStyle.Left, Width = 260, Orientation = Orientation.Horizontal };
            left.Panel1.Controls.Add(WorkspaceControl);
            left.Panel2.Controls.Add(toolboxBar);

            ToolStripMenuItem fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.Add("New workflow window", null, (s, e) => FormWrap.RaiseNewWindow(WindowType.Workflow));
            fileMenu.DropDownItems.Add("Save workspace", null, (s, e) => Workspace.Save());
            fileMenu.DropDownItems.Add("Exit", null, (s, e) => Close());
            m_menu.Items.Add(fileMenu);
            m_menu.Items.Add(m_viewMenu);
            MainMenuStrip = m_menu;
            Controls.Add(OutputWindow);
            Controls.Add(left);
            Controls.Add(m_menu);
            left.SplitterDistance = 380;

            foreach (Control control in Controls)
            {
                MdiClient client = control as MdiClient;
                if (client == null) continue;
                client.AllowDrop = true;
                client.DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(HostDragData.Format) ? DragDropEffects.Copy : DragDropEffects.None;
                client.DragDrop += (s, e) => DropOnMainWindow(e.Data.GetData(HostDragData.Format));
            }
            // Mono raises MdiChildActivate when a child opens, not when one is clicked back into or the last one closes.
            MdiChildActivate += UpdateActiveChild;
            System.Windows.Forms.Application.Idle += UpdateActiveChild;
        }

        /// <summary>Raises ActiveFormChanged when the active child window is another than before.</summary>
        private void UpdateActiveChild(object sender, EventArgs e)
        {
            if (ActiveMdiChild == m_activeChild) return;
            m_activeChild = ActiveMdiChild;
            ActiveFormChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Opens the workspace kept in the file; without a file, a default workspace that is never written.</summary>
        public void OpenWorkspace(string workspaceFile)
        {
            Workspace = new DesktopWorkspace(workspaceFile);
            WorkspaceControl.Workspace = (DesktopWorkspace)Workspace;
        }

        /// <summary>What is dropped on the main window's empty area goes to the plug-ins.</summary>
        internal void DropOnMainWindow(object data)
        {
            WorkspaceManagerWrap.WorkspaceTreeDragData treeData = data as WorkspaceManagerWrap.WorkspaceTreeDragData;
            if (treeData != null) WorkspaceManagerWrap.RaiseWorkspaceTreeDragData(treeData);
            else if (data != null) WorkflowWrap.RaiseToolBoxDragData(data);
        }

        /// <summary>Loads every plug-in described in the host's folder.</summary>
        public void LoadPlugins()
        {
            string folder = Folder;
            foreach (string file in Directory.GetFiles(folder, "*.plugin.xml"))
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(file);
                    XmlElement root = document.DocumentElement;
                    Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, root.GetAttribute("assembly")));
                    Type type = assembly.GetType(root.GetAttribute("class"), true);
                    Plugin plugin;
                    try
                    {
                        plugin = (Plugin)Activator.CreateInstance(type, new object[] { new PluginInfo() });
                    }
                    catch (TargetInvocationException ex)
                    {
                        OutputWindow.Output(ex.InnerException.Message, InfoType.Error);
                        continue;
                    }
                    plugin.Initialize();
                    RegisterPlugin(plugin, file);
                }
                catch (Exception ex)
                {
                    OutputWindow.Output(ex);
                }
            }
        }

        /// <summary>Registers a plug-in's commands, menus, context menus and dock bars from its description.</summary>
        public void RegisterPlugin(Plugin plugin, string descriptionFile)
        {
            m_plugins.Add(plugin);
            Assembly assembly = plugin.GetType().Assembly;
            XmlDocument document = new XmlDocument();
            document.Load(descriptionFile);
            foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                switch (element.Name)
                {
                    case "menu":
                        ToolStripMenuItem menu = new ToolStripMenuItem(element.GetAttribute("caption"));
                        AddItems(menu.DropDownItems, element, assembly);
                        menu.DropDownOpening += (s, e) => HostMenuItem.UpdateStates(menu.DropDownItems);
                        m_menu.Items.Add(menu);
                        break;
                    case "contextmenu":
                        ContextMenuStrip strip = new ContextMenuStrip();
                        AddItems(strip.Items, element, assembly);
                        strip.Opening += (s, e) => HostMenuItem.UpdateStates(strip.Items);
                        m_contextMenuManager.Add(element.GetAttribute("key"), new _ContextMenu(strip));
                        break;
                    case "dockbar":
                        DockBar bar = new DockBar(element.GetAttribute("caption"), assembly.GetType(element.GetAttribute("control"), true));
                        bar.Control = (Control)Activator.CreateInstance(bar.ControlType, true);
                        m_dockBarManager.Add(bar);
                        Controls.Add(bar);
                        m_viewMenu.DropDownItems.Add(bar.Text, null, (s, e) => bar.Show());
                        break;
                }
            }
        }

        private static void AddItems(ToolStripItemCollection items, XmlElement parent, Assembly assembly)
        {
            foreach (XmlElement element in parent.GetElementsByTagName("item"))
            {
                HostMenuItem item = new HostMenuItem(element.GetAttribute("caption"));
                Type type = assembly.GetType(element.GetAttribute("action"), true);
                item.Action = (CtrlAction)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { item }, null);
                items.Add(item);
            }
        }

        /// <summary>Raised once, after the main window is shown and the plug-ins are loaded.</summary>
        public void RaiseUILoaded()
        {
            if (m_uiLoaded) return;
            m_uiLoaded = true;
            UILoaded?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            System.Windows.Forms.Application.Idle -= UpdateActiveChild;
            foreach (Plugin plugin in m_plugins) plugin.ExitInstance();
        }

        [STAThread]
        public static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            FormMain form = Create(args.Length > 0 ? Path.GetFullPath(args[0]) : null);
            form.LoadPlugins();
            form.RaiseUILoaded();
            System.Windows.Forms.Application.Run(form);
        }
    }

    /// <summary>What the toolbox and the workspace tree drag.</summary>
    public static class HostDragData
    {
        public const string Format = "DesktopHost.DragData";
        public static DataObject Wrap(object data) { return new DataObject(Format, data); }
    }
}
