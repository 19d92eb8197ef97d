// Stand-in for the host's diagram control for workflows (built on the DevExpress diagram, which
// can't be had): draws each process as a box and each relation as a line, with the pointer,
// connector and pan tools, the parameter dialog and the layout XML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraDiagram;

namespace SuperMap.Desktop.UI
{
    public enum WorkflowControlAction { Pointer, Connector, Variable, Pan, Cross }

    /// <summary>A process as the diagram shows it.</summary>
    public class ProcessGraph
    {
        public static readonly Size BoxSize = new Size(140, 50);
        public ProcessGraph(WorkflowProcess process) { Process = process; }
        public WorkflowProcess Process { get; private set; }
        public Point Location { get; set; }
        public Rectangle Bounds { get { return new Rectangle(Location, BoxSize); } }
    }

    public class WorkflowControl : Control, IWorkflowControl
    {
        private static readonly string[] s_stateNames = { "", "Running", "Ready", "Waiting", "Completed", "Cancelled", "Exception", "Exception", "Warning" };
        private readonly List<DiagramItem> m_items = new List<DiagramItem>();
        private readonly List<DiagramItem> m_selection = new List<DiagramItem>();
        private List<IProcessItem> m_lastMerged;
        private Workflow m_workflow;
        private WorkflowControlAction m_action;
        private Point m_offset;
        private Point m_mouse;
        private DiagramItem m_connectFrom;
        private bool m_pressed;
        private bool m_moved;

        public WorkflowControl(Workflow workflow)
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            AllowDrop = true;
            Workflow = workflow;
        }

        public event System.Action ItemsMoved;

        public Workflow Workflow
        {
            get { return m_workflow; }
            set
            {
                ReleaseResource();
                m_workflow = value;
                if (value == null) return;
                value.WorkflowModify += OnWorkflowModify;
                value.MatrixRelationAdded += OnRelationChanged;
                value.MatrixRelationRemoved += OnRelationChanged;
                foreach (WorkflowProcess process in value.Processes) AddGraph(process);
                Invalidate();
            }
        }

        public WorkflowControlAction Action
        {
            get { return m_action; }
            set
            {
                m_action = value;
                Cursor = value == WorkflowControlAction.Pointer ? Cursors.Default : value == WorkflowControlAction.Pan ? Cursors.Hand
                    : value == WorkflowControlAction.Variable ? Cursors.IBeam : Cursors.Cross;
            }
        }

        public IList<DiagramItem> Selection { get { return m_selection.AsReadOnly(); } }

        public IEnumerable<ProcessGraph> Graphs { get { return m_items.Select(item => (ProcessGraph)item.Tag); } }

        private DiagramItem ItemOf(IProcessItem process) { return m_items.FirstOrDefault(item => ((ProcessGraph)item.Tag).Process == process); }

        private void AddGraph(WorkflowProcess process)
        {
            if (ItemOf(process) != null) return;
            int index = m_items.Count;
            ProcessGraph graph = new ProcessGraph(process) { Location = new Point(20 + index % 4 * 170, 20 + index / 4 * 80) };
            m_items.Add(new DiagramItem(graph));
            process.Running += OnProcessRunning;
        }

        private void OnProcessRunning(object sender, RunningEventArgs e) { RepaintSafe(); }

        private void RepaintSafe()
        {
            if (!IsHandleCreated || IsDisposed) return;
            if (InvokeRequired) BeginInvoke(new System.Action(Invalidate));
            else Invalidate();
        }

        private void OnWorkflowModify(WorkflowModifyEventArgs e)
        {
            if (e.Type == WorkflowChangedType.Added && e.Process is WorkflowProcess) AddGraph((WorkflowProcess)e.Process);
            if (e.Type == WorkflowChangedType.Removed)
            {
                DiagramItem item = ItemOf(e.Process);
                m_items.Remove(item);
                m_selection.Remove(item);
            }
            RepaintSafe();
        }

        private void OnRelationChanged(EventArgs e) { RepaintSafe(); }

        public void AddProcess(IWorkFlowProcess process, Point location)
        {
            m_workflow.AddProcess(process);
            ((ProcessGraph)ItemOf(process).Tag).Location = new Point(location.X - m_offset.X, location.Y - m_offset.Y);
            Invalidate();
        }

        /// <summary>Adds the other workflow's processes and relations to this one.</summary>
        public void MergeWokflow(Workflow workflow)
        {
            m_lastMerged = new List<IProcessItem>(workflow.ProcessMatrix.Nodes);
            var relations = workflow.ProcessMatrix.Relations.ToList();
            foreach (WorkflowProcess process in workflow.Processes.ToList())
            {
                if (m_workflow.Processes.Any(p => p.Id == process.Id)) process.Id = Guid.NewGuid().ToString("N");
                m_workflow.AddProcess(process);
            }
            foreach (var relation in relations) m_workflow.AddRelation(relation.Key, relation.Value);
        }

        public void LoadUI(string xml) { ApplyLayout(xml, m_workflow.ProcessMatrix.Nodes, null); }

        public void LoadUI(string xml, List<IProcessItem> nodes) { ApplyLayout(xml, nodes, null); }

        /// <summary>Lays out the processes merged last, the layout shifted to start at the point.</summary>
        public void LoadUI(string xml, Point location) { ApplyLayout(xml, m_lastMerged ?? m_workflow.ProcessMatrix.Nodes, location); }

        private void ApplyLayout(string xml, List<IProcessItem> nodes, Point? location)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            Dictionary<string, Point> positions = new Dictionary<string, Point>();
            foreach (XmlElement element in document.DocumentElement.SelectNodes("ui/node"))
            {
                positions[element.GetAttribute("id")] = new Point(int.Parse(element.GetAttribute("x")), int.Parse(element.GetAttribute("y")));
            }
            var placed = nodes.OfType<WorkflowProcess>().Where(p => ItemOf(p) != null && positions.ContainsKey(p.LayoutId ?? p.Id))
                .Select(p => new { Graph = (ProcessGraph)ItemOf(p).Tag, Position = positions[p.LayoutId ?? p.Id] }).ToList();
            if (placed.Count == 0) return;
            Point shift = Point.Empty;
            if (location.HasValue)
            {
                shift = new Point(location.Value.X - m_offset.X - placed.Min(p => p.Position.X), location.Value.Y - m_offset.Y - placed.Min(p => p.Position.Y));
            }
            foreach (var item in placed) item.Graph.Location = new Point(item.Position.X + shift.X, item.Position.Y + shift.Y);
            Invalidate();
        }

        /// <summary>The position of each process, as the ui element of the model XML holds it.</summary>
        public string SerializeToXML()
        {
            return string.Concat(Graphs.Select(graph => string.Format("<node id=\"{0}\" x=\"{1}\" y=\"{2}\" />",
                graph.Process.Id, graph.Location.X, graph.Location.Y)));
        }

        public void ReleaseResource()
        {
            if (m_workflow != null)
            {
                m_workflow.WorkflowModify -= OnWorkflowModify;
                m_workflow.MatrixRelationAdded -= OnRelationChanged;
                m_workflow.MatrixRelationRemoved -= OnRelationChanged;
            }
            foreach (ProcessGraph graph in Graphs) graph.Process.Running -= OnProcessRunning;
            m_items.Clear();
            m_selection.Clear();
        }

        /// <summary>Opens the dialog for the process's parameters; OK applies them.</summary>
        public void ShowParamForm(DiagramItem item)
        {
            WorkflowProcess process = ((ProcessGraph)item.Tag).Process;
            using (ProcessParameterForm form = new ProcessParameterForm(process))
            {
                if (form.ShowDialog(this) != DialogResult.OK) return;
                form.Apply();
                m_workflow.NotifyEdited(process);
            }
        }

        private DiagramItem ItemAt(Point point)
        {
            Point at = new Point(point.X - m_offset.X, point.Y - m_offset.Y);
            return m_items.LastOrDefault(item => ((ProcessGraph)item.Tag).Bounds.Contains(at));
        }

        private Point Center(IProcessItem process)
        {
            Rectangle bounds = ((ProcessGraph)ItemOf(process).Tag).Bounds;
            return new Point(bounds.X + bounds.Width / 2 + m_offset.X, bounds.Y + bounds.Height / 2 + m_offset.Y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            using (Pen pen = new Pen(Color.DimGray, 2) { CustomEndCap = new AdjustableArrowCap(5, 5) })
            {
                foreach (var relation in m_workflow.ProcessMatrix.Relations.Where(r => ItemOf(r.Key) != null && ItemOf(r.Value) != null))
                {
                    graphics.DrawLine(pen, Center(relation.Key), Center(relation.Value));
                }
                if (m_connectFrom != null) graphics.DrawLine(pen, Center(((ProcessGraph)m_connectFrom.Tag).Process), m_mouse);
            }
            foreach (DiagramItem item in m_items)
            {
                ProcessGraph graph = (ProcessGraph)item.Tag;
                Rectangle box = graph.Bounds;
                box.Offset(m_offset);
                graphics.FillRectangle(Brushes.AliceBlue, box);
                graphics.DrawRectangle(m_selection.Contains(item) ? Pens.OrangeRed : Pens.SteelBlue, box);
                TextRenderer.DrawText(graphics, graph.Process.Title + "\n" + s_stateNames[graph.Process.State], Font, box, Color.Black,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            DiagramItem hit = ItemAt(e.Location);
            m_mouse = e.Location;
            m_pressed = e.Button == MouseButtons.Left;
            m_moved = false;
            if (m_action == WorkflowControlAction.Pointer)
            {
                if (e.Button == MouseButtons.Left && (ModifierKeys & Keys.Control) != 0 && hit != null)
                {
                    if (!m_selection.Remove(hit)) m_selection.Add(hit);
                }
                else if (hit == null || !m_selection.Contains(hit))
                {
                    m_selection.Clear();
                    if (hit != null) m_selection.Add(hit);
                }
            }
            else if (m_action == WorkflowControlAction.Connector && m_pressed)
            {
                m_connectFrom = hit;
            }
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Size delta = new Size(e.X - m_mouse.X, e.Y - m_mouse.Y);
            m_mouse = e.Location;
            if (m_pressed && m_action == WorkflowControlAction.Pointer && m_selection.Count > 0)
            {
                foreach (DiagramItem item in m_selection) ((ProcessGraph)item.Tag).Location += delta;
                m_moved = true;
            }
            else if (m_pressed && m_action == WorkflowControlAction.Pan)
            {
                m_offset += delta;
            }
            if (m_pressed) Invalidate();
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_connectFrom != null)
            {
                DiagramItem target = ItemAt(e.Location);
                if (target != null) m_workflow.AddRelation(((ProcessGraph)m_connectFrom.Tag).Process, ((ProcessGraph)target.Tag).Process);
                m_connectFrom = null;
            }
            if (m_moved) ItemsMoved?.Invoke();
            m_pressed = m_moved = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && m_action == WorkflowControlAction.Pointer)
            {
                foreach (DiagramItem item in m_selection.ToList()) m_workflow.RemoveProcess(((ProcessGraph)item.Tag).Process);
            }
            base.OnKeyDown(e);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            e.Effect = e.Data.GetDataPresent(HostDragData.Format) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            Drop(e.Data.GetData(HostDragData.Format), PointToClient(new Point(e.X, e.Y)));
        }

        /// <summary>A toolbox item dropped here is added at the point.</summary>
        internal void Drop(object data, Point point)
        {
            XMLProcess process = data as XMLProcess;
            UserModelTemplate template = data as UserModelTemplate;
            if (process != null) AddProcess(process.LoadProcess(), point);
            if (template == null) return;
            XmlDocument document = new XmlDocument();
            document.Load(template.TemplateFile);
            Workflow model = new Workflow();
            model.SeriablizeFrom(document.OuterXml);
            MergeWokflow(model);
            LoadUI(document.OuterXml, point);
        }
    }

    /// <summary>The parameters of one process, a text box each (a star marks the required ones).</summary>
    public class ProcessParameterForm : Form
    {
        private readonly WorkflowProcess m_process;
        private readonly Dictionary<ProcessParameter, TextBox> m_boxes = new Dictionary<ProcessParameter, TextBox>();

        public ProcessParameterForm(WorkflowProcess process)
        {
            m_process = process;
            Text = "Parameters: " + process.Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            int y = 10;
            foreach (ProcessParameter parameter in process.Parameters)
            {
                Controls.Add(new Label { Text = parameter.Name + (parameter.Required ? " *" : ""), Location = new Point(10, y + 3), Width = 100 });
                TextBox box = new TextBox { Name = parameter.Name, Text = parameter.Value, Location = new Point(115, y), Width = 260 };
                Controls.Add(box);
                m_boxes.Add(parameter, box);
                y += 30;
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(219, y) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(300, y) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(390, y + 35);
        }

        internal void Apply()
        {
            foreach (var pair in m_boxes) pair.Key.Value = pair.Value.Text;
        }
    }
}
