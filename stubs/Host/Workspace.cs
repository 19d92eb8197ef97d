// Stand-in for the host's workspace library (SuperMap.Data, SuperMap.UI) and its workspace tree:
// a workspace that keeps named workflows in an XML file of this stand-in's own, and the tree that
// shows them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SuperMap.Desktop;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.CommonToolkit;

namespace SuperMap.Data
{
    /// <summary>
    /// Imitates the host's workspace so the plug-in has workflows to store and a tree to show them
    /// in. A workspace given a path reads each "workflow" element's name and text from that file
    /// into Workflows, and Save writes them back under a "workspace" root; a workspace with no path
    /// skips both. Workflows keeps name and XML pairs in insertion order and raises Added, Removed
    /// and Renamed. DesktopWorkspaceControl subscribes to these events and mirrors them as child
    /// nodes of one Workflows node, and renames the stored workflow when a node's label edit ends.
    /// WorkspaceTree adds ctrl-click multi-selection, a right-click menu looked up by node type,
    /// and dragging of the selected workflow names.
    /// </summary>
    public enum WorkspaceType { Default, File }

    public class License { }

    public abstract class Workspace
    {
        protected Workspace(string filePath)
        {
            FilePath = filePath;
            Type = filePath == null ? WorkspaceType.Default : WorkspaceType.File;
        }

        public string FilePath { get; private set; }
        public WorkspaceType Type { get; private set; }

        /// <summary>Writes the workspace file; a default workspace has none.</summary>
        public void Save()
        {
            if (Type == WorkspaceType.Default) return;
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateElement("workspace"));
            Write(document.DocumentElement);
            document.Save(FilePath);
        }

        protected abstract void Write(XmlElement root);
    }

}

namespace SuperMap.Desktop
{
    public class DesktopWorkspace : SuperMap.Data.Workspace
    {
        public DesktopWorkspace(string filePath) : base(filePath)
        {
            Workflows = new Workflows();
            if (filePath == null || !File.Exists(filePath)) return;
            XmlDocument document = new XmlDocument();
            document.Load(filePath);
            foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("workflow"))
            {
                Workflows.Add(element.GetAttribute("name"), element.InnerText);
            }
        }

        public Workflows Workflows { get; private set; }

        protected override void Write(XmlElement root)
        {
            foreach (string name in Workflows.Names)
            {
                XmlElement element = root.OwnerDocument.CreateElement("workflow");
                element.SetAttribute("name", name);
                element.InnerText = Workflows.GetWorkflowXML(name);
                root.AppendChild(element);
            }
        }
    }

    /// <summary>The workflows stored in a workspace: their XML by name, in the order they were added.</summary>
    public class Workflows
    {
        private readonly List<KeyValuePair<string, string>> m_items = new List<KeyValuePair<string, string>>();

        public event Action<string> Added;
        public event Action<string> Removed;
        public event Action<string, string> Renamed;

        public IEnumerable<string> Names { get { return m_items.Select(item => item.Key).ToList(); } }

        public int IndexOf(string name) { return m_items.FindIndex(item => item.Key == name); }

        public void Add(string name, string xml)
        {
            if (string.IsNullOrEmpty(name) || IndexOf(name) >= 0) throw new ArgumentException("The workflow name is empty or taken: " + name);
            m_items.Add(new KeyValuePair<string, string>(name, xml));
            Added?.Invoke(name);
        }

        public void Remove(string name)
        {
            int index = IndexOf(name);
            if (index < 0) throw new ArgumentException("No workflow named " + name);
            m_items.RemoveAt(index);
            Removed?.Invoke(name);
        }

        public string GetWorkflowXML(string name)
        {
            int index = IndexOf(name);
            if (index < 0) throw new ArgumentException("No workflow named " + name);
            return m_items[index].Value;
        }

        public bool SetWorkflowXML(string name, string xml)
        {
            int index = IndexOf(name);
            if (index < 0) return false;
            m_items[index] = new KeyValuePair<string, string>(name, xml);
            return true;
        }

        /// <summary>Renames a stored workflow; false for an empty or taken name.</summary>
        public bool Rename(string oldName, string newName)
        {
            int index = IndexOf(oldName);
            if (index < 0 || string.IsNullOrEmpty(newName) || IndexOf(newName) >= 0) return false;
            m_items[index] = new KeyValuePair<string, string>(newName, m_items[index].Value);
            Renamed?.Invoke(oldName, newName);
            return true;
        }
    }

    /// <summary>The host's workspace tree panel: a Workflows node with a node per stored workflow.</summary>
    public class DesktopWorkspaceControl : SuperMap.UI.WorkspaceControl
    {
        private DesktopWorkspace m_workspace;

        public SuperMap.UI.WorkspaceTreeNodeBase WorkflowsNode { get; private set; }

        public DesktopWorkspace Workspace
        {
            get { return m_workspace; }
            set
            {
                if (m_workspace != null)
                {
                    m_workspace.Workflows.Added -= OnAdded;
                    m_workspace.Workflows.Removed -= OnRemoved;
                    m_workspace.Workflows.Renamed -= OnRenamed;
                }
                m_workspace = value;
                WorkspaceTree.Nodes.Clear();
                WorkflowsNode = new SuperMap.UI.WorkspaceTreeNodeBase("Workflows", WorkspaceTreeNodeDataTypeEx.Workflows);
                WorkspaceTree.Nodes.Add(WorkflowsNode);
                foreach (string name in value.Workflows.Names) OnAdded(name);
                value.Workflows.Added += OnAdded;
                value.Workflows.Removed += OnRemoved;
                value.Workflows.Renamed += OnRenamed;
                WorkflowsNode.Expand();
            }
        }

        private TreeNode FindNode(string name)
        {
            return WorkflowsNode.Nodes.Cast<TreeNode>().FirstOrDefault(node => node.Text == name);
        }

        private void OnAdded(string name) { WorkflowsNode.Nodes.Add(new WorkspaceTreeNodeWorkflowName(name)); }

        private void OnRemoved(string name)
        {
            TreeNode node = FindNode(name);
            if (node == null) return;
            WorkspaceTree.SelectedNodes = WorkspaceTree.SelectedNodes.Where(selected => selected != node).ToArray();
            node.Remove();
        }

        private void OnRenamed(string oldName, string newName)
        {
            TreeNode node = FindNode(oldName);
            if (node != null) node.Text = newName;
        }

        /// <summary>A finished label edit renames the stored workflow; an empty or taken name cancels it.</summary>
        internal void CommitLabelEdit(NodeLabelEditEventArgs e)
        {
            if (e.Label == null) return;
            WorkspaceTreeNodeWorkflowName node = e.Node as WorkspaceTreeNodeWorkflowName;
            if (node == null || !m_workspace.Workflows.Rename(node.WorkflowName, e.Label.Trim()))
            {
                e.CancelEdit = true;
            }
        }
    }

    public class NodeTextCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            return string.Compare(((TreeNode)x).Text, ((TreeNode)y).Text, StringComparison.CurrentCulture);
        }
    }
}

namespace SuperMap.Desktop.UI
{
    public enum WorkspaceTreeNodeDataTypeEx { Workflow, Workflows }

    public class WorkspaceTreeNodeWorkflowName : SuperMap.UI.WorkspaceTreeNodeBase
    {
        public WorkspaceTreeNodeWorkflowName(string name) : base(name, WorkspaceTreeNodeDataTypeEx.Workflow) { }
        public string WorkflowName { get { return Text; } }
    }
}

namespace SuperMap.Desktop.UI.CommonToolkit
{
    public static class WorkspaceManagerWrap
    {
        public delegate void WorkspaceTreeDragDataEventHandler(object sender, WorkspaceTreeDragDataEventArgs e);

        public static event WorkspaceTreeDragDataEventHandler WorkspaceTreeDragDataEvent;

        public static DesktopWorkspaceControl GetWorkspaceManager()
        {
            return FormMain.Current == null ? null : FormMain.Current.WorkspaceControl;
        }

        internal static void RaiseWorkspaceTreeDragData(WorkspaceTreeDragData data)
        {
            WorkspaceTreeDragDataEvent?.Invoke(null, new WorkspaceTreeDragDataEventArgs(data));
        }

        public class WorkspaceTreeDragDataEventArgs : EventArgs
        {
            public WorkspaceTreeDragDataEventArgs(WorkspaceTreeDragData data) { WorkspaceTreeDragData = data; }
            public WorkspaceTreeDragData WorkspaceTreeDragData { get; private set; }
        }

        public class WorkspaceTreeDragData
        {
            public WorkspaceTreeDragData(WorkspaceTreeNodeDataTypeEx dataType, object data)
            {
                DataType = dataType;
                Data = data;
            }
            public WorkspaceTreeNodeDataTypeEx DataType { get; private set; }
            public object Data { get; private set; }
        }
    }
}

namespace SuperMap.UI
{
    public class WorkspaceTreeNodeBase : TreeNode
    {
        public WorkspaceTreeNodeBase(string text, WorkspaceTreeNodeDataTypeEx nodeType) : base(text) { NodeType = nodeType; }
        public WorkspaceTreeNodeDataTypeEx NodeType { get; private set; }
        public TreeNode ParentNode { get { return Parent; } }
    }

    public class WorkspaceControl : UserControl
    {
        public WorkspaceControl()
        {
            WorkspaceTree = new WorkspaceTree { Dock = DockStyle.Fill };
            Controls.Add(WorkspaceTree);
        }

        public WorkspaceTree WorkspaceTree { get; private set; }
        public TreeNode[] SelectedNodes { get { return WorkspaceTree.SelectedNodes; } }
    }

    /// <summary>A tree in which several nodes can be selected (ctrl-click).</summary>
    public class WorkspaceTree : TreeView
    {
        private List<TreeNode> m_selected = new List<TreeNode>();

        public WorkspaceTree() { HideSelection = false; }

        public TreeNode[] SelectedNodes
        {
            get { return m_selected.ToArray(); }
            set
            {
                foreach (TreeNode node in m_selected) node.BackColor = Color.Empty;
                m_selected = new List<TreeNode>(value);
                foreach (TreeNode node in m_selected) node.BackColor = SystemColors.Highlight;
                if (m_selected.Count > 0 && SelectedNode != m_selected[0]) SelectedNode = m_selected[0];
            }
        }

        public void SortNodes(WorkspaceTreeNodeBase node, IComparer comparer)
        {
            TreeNode[] children = node.Nodes.Cast<TreeNode>().ToArray();
            Array.Sort(children, comparer);
            node.Nodes.Clear();
            node.Nodes.AddRange(children);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeNode node = GetNodeAt(e.Location);
            if (node != null)
            {
                if ((ModifierKeys & Keys.Control) != 0)
                {
                    SelectedNodes = m_selected.Contains(node) ? m_selected.Where(n => n != node).ToArray() : m_selected.Concat(new[] { node }).ToArray();
                }
                else if (!(e.Button == MouseButtons.Right && m_selected.Contains(node)))
                {
                    SelectedNodes = new[] { node };
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if ((ModifierKeys & Keys.Control) == 0 && !m_selected.Contains(e.Node)) SelectedNodes = new[] { e.Node };
            base.OnAfterSelect(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            WorkspaceTreeNodeBase node = GetNodeAt(e.Location) as WorkspaceTreeNodeBase;
            if (e.Button != MouseButtons.Right || node == null || FormMain.Current == null) return;
            _ContextMenu menu = ((_ContextMenuManager)FormMain.Current.ContextMenuManager)["WorkspaceTree." + node.NodeType] as _ContextMenu;
            if (menu != null) menu.Show(PointToScreen(e.Location));
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            e.CancelEdit = !(e.Node is WorkspaceTreeNodeWorkflowName);
            base.OnBeforeLabelEdit(e);
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            DesktopWorkspaceControl control = Parent as DesktopWorkspaceControl;
            if (control != null) control.CommitLabelEdit(e);
            base.OnAfterLabelEdit(e);
            LabelEdit = false;
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            List<string> names = m_selected.OfType<WorkspaceTreeNodeWorkflowName>().Select(node => node.WorkflowName).ToList();
            if (names.Count == 0) return;
            DoDragDrop(HostDragData.Wrap(new WorkspaceManagerWrap.WorkspaceTreeDragData(WorkspaceTreeNodeDataTypeEx.Workflow, names)), DragDropEffects.Copy);
        }
    }
}
