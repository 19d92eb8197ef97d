// Stand-in for the host's toolbox panel: the engine's processes and the model templates kept in
// the Templates folder beside the host, each draggable onto the main window or a workflow.
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SuperMap.Desktop
{
    public class ToolboxControl : UserControl
    {
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill };

        public ToolboxControl()
        {
            ProcessesNode = m_tree.Nodes.Add("Processes");
            TemplatesNode = m_tree.Nodes.Add("Templates");
            foreach (XMLProcess process in XMLProcess.All) ProcessesNode.Nodes.Add(new TreeNode(process.Title) { Tag = process });
            foreach (string file in Directory.GetFiles(TEMPLATEPATH, "*.xml")) InitialTemplateNode(file);
            m_tree.ExpandAll();
            m_tree.ItemDrag += (s, e) =>
            {
                object data = ((TreeNode)e.Item).Tag;
                if (data != null) DoDragDrop(HostDragData.Wrap(data), DragDropEffects.Copy);
            };
            Controls.Add(m_tree);
        }

        /// <summary>The Templates folder beside the host, made when missing.</summary>
        public static string TEMPLATEPATH
        {
            get
            {
                string path = Path.Combine(FormMain.Folder, "Templates");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public TreeNode ProcessesNode { get; private set; }
        public TreeNode TemplatesNode { get; private set; }

        public void InitialTemplateNode(string templateFilePath)
        {
            string fullPath = Path.GetFullPath(templateFilePath);
            if (TemplatesNode.Nodes.Cast<TreeNode>().Any(node => ((UserModelTemplate)node.Tag).TemplateFile == fullPath)) return;
            UserModelTemplate template = new UserModelTemplate(fullPath);
            TemplatesNode.Nodes.Add(new TreeNode(template.Name) { Tag = template });
        }
    }
}
