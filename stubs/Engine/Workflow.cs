// Stand-in for the host's workflow engine (model side): a workflow of processes and the relations
// between them, its XML, its checks, and the two process kinds listed in Processes.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace SuperMap.Desktop
{
    public interface IProcessItem { }

    public enum FunctionalEntryType { Default, Toolbox }

    public class RunningEventArgs : EventArgs
    {
        public RunningEventArgs(int percent, string message) { Percent = percent; Message = message; }
        public int Percent { get; private set; }
        public string Message { get; private set; }
    }

    public delegate void RunningEventHandler(object sender, RunningEventArgs e);

    public interface IWorkFlowProcess : IProcessItem
    {
        event RunningEventHandler Running;
        FunctionalEntryType FunctionalEntryType { get; set; }
    }

    public class ProcessParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Required { get; set; }
    }

    /// <summary>A process of the engine: "CopyFile" copies Source to Target, "Wait" waits Milliseconds.</summary>
    public class WorkflowProcess : IWorkFlowProcess
    {
        public WorkflowProcess(XmlElement definition)
        {
            Id = Guid.NewGuid().ToString("N");
            Kind = definition.GetAttribute("kind");
            Title = definition.GetAttribute("title");
            State = TaskManager.WAITING;
            Parameters = definition.GetElementsByTagName("parameter").Cast<XmlElement>().Select(element => new ProcessParameter
            {
                Name = element.GetAttribute("name"),
                Value = element.GetAttribute("value"),
                Required = element.GetAttribute("required") == "true"
            }).ToList();
        }

        public event RunningEventHandler Running;

        public string Id { get; internal set; }
        /// <summary>The id this process had in the XML it was read from; its layout is kept under it.</summary>
        internal string LayoutId { get; set; }
        public string Kind { get; private set; }
        public string Title { get; set; }
        public FunctionalEntryType FunctionalEntryType { get; set; }
        public List<ProcessParameter> Parameters { get; private set; }
        /// <summary>The state of its last run, as TaskManager numbers it.</summary>
        public int State { get; internal set; }

        public string this[string name]
        {
            get { return Parameters.First(parameter => parameter.Name == name).Value; }
            set { Parameters.First(parameter => parameter.Name == name).Value = value; }
        }

        internal void Execute(CancellationToken token)
        {
            Report(0, "Started");
            if (Kind == "CopyFile")
            {
                File.Copy(this["Source"], this["Target"], true);
                Report(100, "Copied " + this["Source"] + " to " + this["Target"]);
                return;
            }
            int milliseconds = int.Parse(this["Milliseconds"]);
            for (int step = 1; step <= 10; step++)
            {
                if (token.WaitHandle.WaitOne(milliseconds / 10)) token.ThrowIfCancellationRequested();
                Report(step * 10, "Waited " + milliseconds * step / 10 + " ms");
            }
        }

        internal void Report(int percent, string message) { Running?.Invoke(this, new RunningEventArgs(percent, message)); }
    }

    /// <summary>A process kind of the engine's catalogue (Processes.xml beside the host).</summary>
    public class XMLProcess
    {
        private static List<XMLProcess> s_all;
        private readonly XmlElement m_definition;

        private XMLProcess(XmlElement definition) { m_definition = definition; }

        public string Kind { get { return m_definition.GetAttribute("kind"); } }
        public string Title { get { return m_definition.GetAttribute("title"); } }

        public static IList<XMLProcess> All
        {
            get
            {
                if (s_all == null)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(Path.Combine(FormMain.Folder, "Processes.xml"));
                    s_all = document.DocumentElement.GetElementsByTagName("process").Cast<XmlElement>().Select(e => new XMLProcess(e)).ToList();
                }
                return s_all;
            }
        }

        public IWorkFlowProcess LoadProcess() { return new WorkflowProcess(m_definition); }

        internal static WorkflowProcess Create(string kind)
        {
            XMLProcess process = All.FirstOrDefault(item => item.Kind == kind);
            if (process == null) throw new FormatException("Unknown process kind: " + kind);
            return (WorkflowProcess)process.LoadProcess();
        }
    }

    public class UserModelTemplate
    {
        public UserModelTemplate(string templateFile) { TemplateFile = templateFile; }
        public string TemplateFile { get; private set; }
        public string Name { get { return Path.GetFileNameWithoutExtension(TemplateFile); } }
    }

    public enum WorkflowChangedType { Added, Edited, Removed, Reset, Refreshed }

    public class WorkflowModifyEventArgs : EventArgs
    {
        public WorkflowModifyEventArgs(WorkflowChangedType type, IProcessItem process) { Type = type; Process = process; }
        public WorkflowChangedType Type { get; private set; }
        public IProcessItem Process { get; private set; }
    }

    public class RelationAddedEventArgs<T> : EventArgs
    {
        public RelationAddedEventArgs(T from, T to) { From = from; To = to; }
        public T From { get; private set; }
        public T To { get; private set; }
    }

    public class RelationRemovedEventArgs<T> : EventArgs
    {
        public RelationRemovedEventArgs(T from, T to) { From = from; To = to; }
        public T From { get; private set; }
        public T To { get; private set; }
    }

    public class ProcessMatrix
    {
        public ProcessMatrix()
        {
            Nodes = new List<IProcessItem>();
            Relations = new List<KeyValuePair<IProcessItem, IProcessItem>>();
        }

        public List<IProcessItem> Nodes { get; private set; }
        /// <summary>Each relation runs its first process before its second.</summary>
        public List<KeyValuePair<IProcessItem, IProcessItem>> Relations { get; private set; }
    }

    public interface IWorkflow
    {
        string Name { get; set; }
        bool IsModified { get; set; }
        bool IsReady(bool flag);
    }

    public class Workflow : IWorkflow
    {
        public Workflow() : this(string.Empty) { }

        public Workflow(string name)
        {
            Name = name;
            ProcessMatrix = new ProcessMatrix();
        }

        public event Action<WorkflowModifyEventArgs> WorkflowModify;
        public event Action<RelationAddedEventArgs<IProcessItem>> MatrixRelationAdded;
        public event Action<RelationRemovedEventArgs<IProcessItem>> MatrixRelationRemoved;

        public string Name { get; set; }
        public bool IsModified { get; set; }
        public ProcessMatrix ProcessMatrix { get; private set; }

        public IEnumerable<WorkflowProcess> Processes { get { return ProcessMatrix.Nodes.OfType<WorkflowProcess>(); } }

        public void AddProcess(IWorkFlowProcess process)
        {
            ProcessMatrix.Nodes.Add(process);
            Raise(WorkflowChangedType.Added, process);
        }

        /// <summary>Deletes a process and the relations it takes part in.</summary>
        public void RemoveProcess(IProcessItem process)
        {
            foreach (var relation in ProcessMatrix.Relations.Where(r => r.Key == process || r.Value == process).ToList())
            {
                ProcessMatrix.Relations.Remove(relation);
                MatrixRelationRemoved?.Invoke(new RelationRemovedEventArgs<IProcessItem>(relation.Key, relation.Value));
            }
            ProcessMatrix.Nodes.Remove(process);
            Raise(WorkflowChangedType.Removed, process);
        }

        /// <summary>Adds a relation; false for a process related to itself or a relation already there.</summary>
        public bool AddRelation(IProcessItem from, IProcessItem to)
        {
            if (from == to || ProcessMatrix.Relations.Any(r => r.Key == from && r.Value == to)) return false;
            ProcessMatrix.Relations.Add(new KeyValuePair<IProcessItem, IProcessItem>(from, to));
            MatrixRelationAdded?.Invoke(new RelationAddedEventArgs<IProcessItem>(from, to));
            return true;
        }

        public void NotifyEdited(IProcessItem process) { Raise(WorkflowChangedType.Edited, process); }

        private void Raise(WorkflowChangedType type, IProcessItem process)
        {
            WorkflowModify?.Invoke(new WorkflowModifyEventArgs(type, process));
        }

        /// <summary>False, with each problem written to the output, for an empty required parameter or a cycle.</summary>
        public bool IsReady(bool flag)
        {
            bool ready = true;
            foreach (WorkflowProcess process in Processes)
            {
                foreach (ProcessParameter parameter in process.Parameters.Where(p => p.Required && string.IsNullOrWhiteSpace(p.Value)))
                {
                    Application.ActiveApplication.Output.Output(process.Title + ": the parameter " + parameter.Name + " is required.", InfoType.Error);
                    ready = false;
                }
            }
            if (RunOrder() == null)
            {
                Application.ActiveApplication.Output.Output(Name + ": the relations of the processes form a cycle.", InfoType.Error);
                ready = false;
            }
            return ready;
        }

        /// <summary>The processes, each after those related before it; null when the relations form a cycle.</summary>
        internal List<IWorkFlowProcess> RunOrder()
        {
            List<IProcessItem> order = new List<IProcessItem>();
            List<IProcessItem> left = new List<IProcessItem>(ProcessMatrix.Nodes);
            while (left.Count > 0)
            {
                IProcessItem next = left.FirstOrDefault(node => !ProcessMatrix.Relations.Any(r => r.Value == node && left.Contains(r.Key)));
                if (next == null) return null;
                order.Add(next);
                left.Remove(next);
            }
            return order.OfType<IWorkFlowProcess>().ToList();
        }

        /// <summary>Clears the state of earlier runs.</summary>
        public void Reset() { Raise(WorkflowChangedType.Reset, null); }

        /// <summary>Tells the views that the run state of the processes changed.</summary>
        public void Refresh() { Raise(WorkflowChangedType.Refreshed, null); }

        public void Dispose()
        {
            WorkflowModify = null;
            MatrixRelationAdded = null;
            MatrixRelationRemoved = null;
        }

        public string SerializeToXML()
        {
            XmlDocument document = new XmlDocument();
            XmlElement processes = document.CreateElement("processes");
            foreach (WorkflowProcess process in Processes)
            {
                XmlElement element = document.CreateElement("process");
                element.SetAttribute("id", process.Id);
                element.SetAttribute("kind", process.Kind);
                element.SetAttribute("title", process.Title);
                foreach (ProcessParameter parameter in process.Parameters)
                {
                    XmlElement parameterElement = document.CreateElement("parameter");
                    parameterElement.SetAttribute("name", parameter.Name);
                    parameterElement.SetAttribute("value", parameter.Value);
                    element.AppendChild(parameterElement);
                }
                processes.AppendChild(element);
            }
            XmlElement relations = document.CreateElement("relations");
            foreach (var relation in ProcessMatrix.Relations)
            {
                XmlElement element = document.CreateElement("relation");
                element.SetAttribute("from", ((WorkflowProcess)relation.Key).Id);
                element.SetAttribute("to", ((WorkflowProcess)relation.Value).Id);
                relations.AppendChild(element);
            }
            return processes.OuterXml + relations.OuterXml;
        }

        /// <summary>Reads the processes and relations of a whole processflow document; an unnamed workflow takes its title.</summary>
        public void SeriablizeFrom(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement root = document.DocumentElement;
            if (root.Name != "processflow") throw new FormatException("Not a workflow model: the root element is " + root.Name);
            if (string.IsNullOrEmpty(Name)) Name = root.GetAttribute("title");
            Dictionary<string, WorkflowProcess> byId = new Dictionary<string, WorkflowProcess>();
            foreach (XmlElement element in root.SelectNodes("processes/process"))
            {
                WorkflowProcess process = XMLProcess.Create(element.GetAttribute("kind"));
                process.Id = process.LayoutId = element.GetAttribute("id");
                process.Title = element.GetAttribute("title");
                foreach (XmlElement parameter in element.SelectNodes("parameter"))
                {
                    process[parameter.GetAttribute("name")] = parameter.GetAttribute("value");
                }
                byId.Add(process.Id, process);
                AddProcess(process);
            }
            foreach (XmlElement element in root.SelectNodes("relations/relation"))
            {
                WorkflowProcess from, to;
                if (!byId.TryGetValue(element.GetAttribute("from"), out from) || !byId.TryGetValue(element.GetAttribute("to"), out to))
                {
                    throw new FormatException("A relation names a process that is not in the model.");
                }
                AddRelation(from, to);
            }
        }
    }
}
