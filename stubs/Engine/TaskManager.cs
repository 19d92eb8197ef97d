// Stand-in for the host's workflow engine (run side): one task per process of a workflow, run off
// the UI thread along the relations, with states, progress and cancelling.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

namespace SuperMap.Desktop
{
    public enum WorkflowState { READY, RUNNING }

    public enum ProcessTaskChangeType { ADD, REMOVE }

    public class ProcessTaskChangedEventArgs : EventArgs
    {
        public ProcessTaskChangedEventArgs(ProcessTaskChangeType changeType, ProcessTask task, int taskState)
        {
            ChangeType = changeType;
            Task = task;
            TaskState = taskState;
        }
        public ProcessTaskChangeType ChangeType { get; private set; }
        public ProcessTask Task { get; private set; }
        public int TaskState { get; private set; }
    }

    public delegate void ProcessTaskChangedEventHandler(object sender, ProcessTaskChangedEventArgs e);

    public class ProcessTaskStateChangedEventArgs : EventArgs
    {
        public ProcessTaskStateChangedEventArgs(ProcessTask task, int oldState, int newState)
        {
            Task = task;
            OldState = oldState;
            NewState = newState;
        }
        public ProcessTask Task { get; private set; }
        public int OldState { get; private set; }
        public int NewState { get; private set; }
    }

    public delegate void ProcessTaskStateChangedEventHandler(object sender, ProcessTaskStateChangedEventArgs e);

    public class TaskManager
    {
        public const int RUNNING = 1, READY = 2, WAITING = 3, COMPLETED = 4, CANCELLED = 5, EXCEPTION = 6;

        private Workflow m_workflow;
        private CancellationTokenSource m_cancel = new CancellationTokenSource();
        private int m_running;

        public TaskManager(Workflow workflow, bool flag)
        {
            Tasks = new Dictionary<IWorkFlowProcess, ProcessTask>();
            Workflow = workflow;
        }

        public event EventHandler Runned;
        public event ProcessTaskChangedEventHandler ProcessTaskChanged;
        public event ProcessTaskStateChangedEventHandler ProcessTaskStateChanged;

        public Dictionary<IWorkFlowProcess, ProcessTask> Tasks { get; private set; }

        public WorkflowState Status { get { return m_running > 0 ? WorkflowState.RUNNING : WorkflowState.READY; } }

        /// <summary>The workflow whose processes it runs; the tasks follow its processes.</summary>
        public Workflow Workflow
        {
            get { return m_workflow; }
            set
            {
                if (m_workflow != null) m_workflow.WorkflowModify -= OnWorkflowModify;
                foreach (IWorkFlowProcess process in Tasks.Keys.ToList()) RemoveTask(process);
                m_workflow = value;
                if (value == null) return;
                value.WorkflowModify += OnWorkflowModify;
                foreach (IWorkFlowProcess process in value.ProcessMatrix.Nodes.OfType<IWorkFlowProcess>()) AddTask(process);
            }
        }

        private void OnWorkflowModify(WorkflowModifyEventArgs e)
        {
            IWorkFlowProcess process = e.Process as IWorkFlowProcess;
            if (e.Type == WorkflowChangedType.Added && process != null && !Tasks.ContainsKey(process)) AddTask(process);
            else if (e.Type == WorkflowChangedType.Removed && process != null && Tasks.ContainsKey(process)) RemoveTask(process);
            else if (e.Type == WorkflowChangedType.Reset && Status != WorkflowState.RUNNING)
            {
                foreach (ProcessTask task in Tasks.Values) task.Clear();
            }
        }

        private void AddTask(IWorkFlowProcess process)
        {
            ProcessTask task = new ProcessTask(this, process);
            Tasks.Add(process, task);
            ProcessTaskChanged?.Invoke(this, new ProcessTaskChangedEventArgs(ProcessTaskChangeType.ADD, task, task.State));
        }

        private void RemoveTask(IWorkFlowProcess process)
        {
            ProcessTask task = Tasks[process];
            Tasks.Remove(process);
            ProcessTaskChanged?.Invoke(this, new ProcessTaskChangedEventArgs(ProcessTaskChangeType.REMOVE, task, task.State));
        }

        public int GetProcessState(IWorkFlowProcess process) { return Tasks[process].State; }

        internal void RaiseStateChanged(ProcessTask task, int oldState, int newState)
        {
            ProcessTaskStateChanged?.Invoke(this, new ProcessTaskStateChangedEventArgs(task, oldState, newState));
        }

        internal CancellationToken Token
        {
            get
            {
                if (m_cancel.IsCancellationRequested) m_cancel = new CancellationTokenSource();
                return m_cancel.Token;
            }
        }

        /// <summary>Runs the tasks off the UI thread, each after the processes related before it.</summary>
        public void Run()
        {
            List<IWorkFlowProcess> order = m_workflow.RunOrder();
            if (order == null) throw new InvalidOperationException("The relations of the processes form a cycle.");
            List<ProcessTask> tasks = order.Select(process => Tasks[process]).ToList();
            CancellationToken token = Token;
            foreach (ProcessTask task in tasks) task.Clear();
            Interlocked.Increment(ref m_running);
            ThreadPool.QueueUserWorkItem(state =>
            {
                foreach (ProcessTask task in tasks)
                {
                    bool blocked = m_workflow.ProcessMatrix.Relations.Any(r => r.Value == task.Process
                        && Tasks.ContainsKey((IWorkFlowProcess)r.Key) && Tasks[(IWorkFlowProcess)r.Key].State != COMPLETED);
                    if (token.IsCancellationRequested || blocked) task.SetState(CANCELLED);
                    else task.Execute(token);
                }
                Interlocked.Decrement(ref m_running);
                Runned?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>Ends the running and waiting tasks as cancelled.</summary>
        public void Cancel() { m_cancel.Cancel(); }

        public void Dispose()
        {
            Cancel();
            if (m_workflow != null) m_workflow.WorkflowModify -= OnWorkflowModify;
        }

        internal void TaskStarted() { Interlocked.Increment(ref m_running); }
        internal void TaskEnded() { Interlocked.Decrement(ref m_running); }
    }

    /// <summary>The run of one process: its state, progress and times.</summary>
    public class ProcessTask
    {
        private static readonly Dictionary<int, Bitmap> s_statusImages = new Dictionary<int, Bitmap>();
        private static Bitmap s_executeImage;
        private readonly TaskManager m_manager;

        internal ProcessTask(TaskManager manager, IWorkFlowProcess process)
        {
            m_manager = manager;
            Process = process;
            process.Running += (sender, e) => { Percent = e.Percent; Message = e.Message; };
        }

        public IWorkFlowProcess Process { get; private set; }
        public string ProcessName { get { return ((WorkflowProcess)Process).Title; } }
        public string WorkflowName { get { return m_manager.Workflow == null ? string.Empty : m_manager.Workflow.Name; } }
        public int Percent { get; private set; }
        public string Message { get; private set; }
        public string StartTime { get; private set; }
        public string EndTime { get; private set; }
        public int State { get { return ((WorkflowProcess)Process).State; } }

        public Image StatusImage
        {
            get
            {
                lock (s_statusImages)
                {
                    Bitmap image;
                    if (!s_statusImages.TryGetValue(State, out image))
                    {
                        Color[] colors = { Color.Gray, Color.DodgerBlue, Color.LightGray, Color.Orange, Color.ForestGreen, Color.DarkGray, Color.Red, Color.Red, Color.Gold };
                        image = new Bitmap(16, 16);
                        using (Graphics graphics = Graphics.FromImage(image))
                        using (Brush brush = new SolidBrush(colors[Math.Min(State, colors.Length - 1)]))
                        {
                            graphics.FillEllipse(brush, 2, 2, 12, 12);
                        }
                        s_statusImages[State] = image;
                    }
                    return image;
                }
            }
        }

        public Image ExecuteImage
        {
            get
            {
                lock (s_statusImages)
                {
                    if (s_executeImage == null)
                    {
                        s_executeImage = new Bitmap(16, 16);
                        using (Graphics graphics = Graphics.FromImage(s_executeImage))
                        {
                            graphics.FillPolygon(Brushes.ForestGreen, new[] { new Point(4, 2), new Point(13, 8), new Point(4, 14) });
                        }
                    }
                    return s_executeImage;
                }
            }
        }

        /// <summary>A new state is also reported through the process's Running event, with the task's percent and message.</summary>
        internal void SetState(int state)
        {
            int old = State;
            if (old == state) return;
            ((WorkflowProcess)Process).State = state;
            m_manager.RaiseStateChanged(this, old, state);
            ((WorkflowProcess)Process).Report(Percent, Message);
        }

        /// <summary>Back to waiting, with no progress.</summary>
        internal void Clear()
        {
            Percent = 0;
            Message = string.Empty;
            StartTime = EndTime = string.Empty;
            SetState(TaskManager.WAITING);
        }

        internal void Execute(CancellationToken token)
        {
            StartTime = DateTime.Now.ToString("HH:mm:ss");
            SetState(TaskManager.RUNNING);
            int state = TaskManager.COMPLETED;
            try
            {
                ((WorkflowProcess)Process).Execute(token);
            }
            catch (OperationCanceledException)
            {
                Message = "Cancelled";
                state = TaskManager.CANCELLED;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                state = TaskManager.EXCEPTION;
            }
            EndTime = DateTime.Now.ToString("HH:mm:ss");
            SetState(state);
        }

        /// <summary>Runs this task alone, off the UI thread.</summary>
        public void Start()
        {
            if (State == TaskManager.RUNNING) return;
            CancellationToken token = m_manager.Token;
            Clear();
            m_manager.TaskStarted();
            ThreadPool.QueueUserWorkItem(state =>
            {
                Execute(token);
                m_manager.TaskEnded();
            });
        }
    }

    /// <summary>Calls its callback periodically from a timer thread.</summary>
    public class ProcessTaskScheduler
    {
        private readonly TimerCallback m_callback;
        private readonly object m_state;
        private Timer m_timer;

        public ProcessTaskScheduler(TimerCallback callback, object state)
        {
            m_callback = callback;
            m_state = state;
        }

        public void Start()
        {
            m_timer = new Timer(state =>
            {
                try { m_callback(state); }
                catch (Exception) { m_timer.Dispose(); }
            }, m_state, 0, 200);
        }

        public void Stop()
        {
            if (m_timer != null) m_timer.Dispose();
        }
    }
}
