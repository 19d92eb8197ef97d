/*
 * Checks how workflow runs appear in three views: the docked task panel grid, the separate
 * task-manager window and the state-group container. Each test starts from Host.Reset, builds
 * workflow windows from Wait and CopyFile processes, and clicks commands by caption. It then polls
 * Host.Pump until the views reach the expected state and reads grid cells by column header through
 * Cell. TaskPanelGrid finds the panel's grid, and Bar finds the progress bar inside a state
 * group's first item. The last test covers the task list built from a workflow and the progress
 * message formatter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using SuperMap.Desktop;
using Xunit;

namespace WorkflowPlugin.Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// Finds the column whose HeaderText equals header and returns that column's cell value in
        /// the given row. First throws when no column carries the header, which fails the calling
        /// test.
        /// </summary>
        private static object Cell(GridControl grid, int row, string header)
        {
            return grid.Rows[row].Cells[grid.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == header).Index].Value;
        }

        private static GridControl TaskPanelGrid()
        {
            // The dock bar registered for TaskManagerControl must be visible by the time a run has
            // started.
            DockBar bar = (DockBar)Host.Main.DockBarManager[typeof(TaskManagerControl)];
            Assert.True(bar.Visible);
            // The panel's grid is picked out of all controls under the bar as the first one with
            // exactly seven columns.
            return Host.All(bar.Control).OfType<GridControl>().First(grid => grid.Columns.Count == 7);
        }

        [Fact]
        public void Run_ShowsTasksStatesAndProgressInTheTaskPanelAndTheTaskWindow()
        {
            Host.Reset();
            // Two Wait processes with arguments 100 and 50 go into one window, so both task rows
            // are expected to reach progress 100.
            WorkflowProcess first = Host.Process("Wait", "100"), second = Host.Process("Wait", "50");
            FormWorkflow form = Host.NewWindow(first, second);
            Host.Click("Run");
            GridControl panel = TaskPanelGrid();
            FormTaskManager window = System.Windows.Forms.Application.OpenForms.OfType<FormTaskManager>().Single();
            GridControl windowGrid = Host.All(window).OfType<GridControl>().Single();
            // A grid counts as done once it holds exactly two rows and each ProgressInfo cell
            // equals the integer 100. Equals compares the boxed cell value with that number.
            Func<GridControl, bool> done = grid => grid.Rows.Count == 2 && Enumerable.Range(0, 2).All(row => Equals(Cell(grid, row, "ProgressInfo"), 100));
            // The docked panel and the task window must both finish, so one condition covers them
            // together.
            Assert.True(Host.Pump(() => done(panel) && done(windowGrid)));
            // The Status cell must hold the StatusImage of that process's task object in the
            // window's TasksManager.
            Assert.Equal(form.TasksManager.Tasks[first].StatusImage, Cell(panel, 0, "Status"));
            Assert.Equal(new object[] { "Wait", "Wait" }, new[] { Cell(windowGrid, 0, "Process"), Cell(windowGrid, 1, "Process") });
            Assert.Equal(form.TasksManager.Tasks[second].StatusImage, Cell(windowGrid, 1, "Status"));

            // This Wait gets 3000, against the earlier 100 and 50, so it is still running through
            // the window close and Stop below.
            WorkflowProcess slow = Host.Process("Wait", "3000");
            Host.Control(form).AddProcess(slow, new System.Drawing.Point(10, 200));
            Host.Click("Run");
            // A second run reuses the open task window; Single fails if another one was opened.
            Assert.Same(window, System.Windows.Forms.Application.OpenForms.OfType<FormTaskManager>().Single());
            Assert.True(Host.Pump(() => slow.State == TaskManager.RUNNING && windowGrid.Rows.Count == 3));
            // Closing the task window while a task runs must leave the main window alive. The
            // pump's condition never becomes true, so it only gives close handling time to run
            // before the check.
            window.Close();
            Host.Pump(() => false, 400);
            Assert.False(Host.Main.IsDisposed);
            Host.Click("Stop");
            Assert.True(Host.Pump(() => slow.State == TaskManager.CANCELLED));
            // After cancelling, any of the three panel rows must show the slow task's status
            // image.
            Assert.True(Host.Pump(() => Enumerable.Range(0, 3).Any(row => Equals(Cell(panel, row, "Status"), form.TasksManager.Tasks[slow].StatusImage))));
            ((TaskManagerControl)Host.Main.DockBarManager[typeof(TaskManagerControl)].Control).TaskManager = null;
            // Clearing the panel control's TaskManager empties its grid.
            Assert.Equal(0, panel.Rows.Count);
        }

        [Fact]
        public void TaskWindow_ShowsTheTasksOfTheWorkflowRunLast()
        {
            Host.Reset();
            // A Wait window runs first and a CopyFile window runs second. The single task window
            // must then list the later run, whose process caption is Copy file.
            Host.NewWindow(Host.Process("Wait", "10"));
            Host.Click("Run");
            Host.NewWindow(Host.Process("CopyFile", "a", "b"));
            Host.Click("Run");
            FormTaskManager window = System.Windows.Forms.Application.OpenForms.OfType<FormTaskManager>().Single();
            Assert.Equal("Copy file", Cell(Host.All(window).OfType<GridControl>().Single(), 0, "Process"));
        }

        [Fact]
        public void ClickingARunCell_StartsThatTaskAlone()
        {
            Host.Reset();
            // The source file does not exist at the first run, so the copy task ends in EXCEPTION.
            // Writing the file afterwards lets a rerun of that task alone succeed.
            string source = Host.TempFile("late.txt");
            WorkflowProcess copy = Host.Process("CopyFile", source, Host.TempFile("late-copy.txt"));
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"), copy);
            Host.Click("Run");
            Assert.True(Host.Pump(() => copy.State == TaskManager.EXCEPTION));
            File.WriteAllText(source, "now");
            GridControl panel = TaskPanelGrid();
            // The Copy file row is located by its Process cell instead of a fixed row index.
            int row = Enumerable.Range(0, 2).Single(r => Equals(Cell(panel, r, "Process"), "Copy file"));
            int column = panel.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == "Run").Index;
            // Raising OnCellClick at the Run column of that row stands in for a user click on the
            // task's run cell.
            Host.Raise(panel, "OnCellClick", new DataGridViewCellEventArgs(column, row));
            Assert.True(Host.Pump(() => copy.State == TaskManager.COMPLETED));
            // The first process, the short Wait, still reads COMPLETED after the single-task
            // rerun.
            Assert.Equal(TaskManager.COMPLETED, form.TasksManager.GetProcessState(Host.Processes(form)[0]));
        }

        [Fact]
        public void StateGroups_MoveATaskFromWaitingToRunningToCompleted_ShowingOnlyGroupsThatHoldSomething()
        {
            Host.Reset();
            WorkflowProcess wait = Host.Process("Wait", "1500");
            FormWorkflow form = Host.NewWindow(wait);
            // The View menu's Task States command docks a WorkerProgressContainer for the active
            // window. A second container built directly over the same TasksManager is checked at
            // the end to follow the same moves.
            Host.Click("Task States", "View");
            WorkerProgressContainer container = (WorkerProgressContainer)((DockBar)Host.Main.DockBarManager[typeof(WorkerProgressContainer)]).Control;
            WorkerProgressContainer built = new WorkerProgressContainer(form.TasksManager);
            // Before running, only the waiting group holds the task, and only that group has
            // Always visibility.
            Assert.True(Host.Pump(() => container.GroupWaiting.Items.Count == 1));
            Assert.Equal(new[] { true, false, false }, new[] { container.GroupWaiting, container.GroupRunning, container.GroupCompleted }.Select(g => g.Visibility == DevExpress.XtraLayout.Utils.LayoutVisibility.Always));
            Host.Click("Run");
            Assert.True(Host.Pump(() => container.GroupRunning.Items.Count == 1 && container.GroupWaiting.Items.Count == 0));
            // The progress bar in the running group's item must rise above zero while the task is
            // still in that group.
            Assert.True(Host.Pump(() => container.GroupRunning.Items.Count == 1 && Bar(container.GroupRunning).Value > 0));
            // Once finished, the item moves to the completed group; the other two groups are
            // hidden and the bar shows 100.
            Assert.True(Host.Pump(() => container.GroupCompleted.Items.Count == 1 && container.GroupRunning.Items.Count == 0));
            Assert.Equal(new[] { false, false, true }, new[] { container.GroupWaiting, container.GroupRunning, container.GroupCompleted }.Select(g => g.Visibility == DevExpress.XtraLayout.Utils.LayoutVisibility.Always));
            Assert.Equal(100, Bar(container.GroupCompleted).Value);
            // The directly built container must also end with its item in the completed group; it
            // is disposed by hand since no dock bar owns it.
            Assert.True(Host.Pump(() => built.GroupCompleted.Items.Count == 1 && built.GroupWaiting.Items.Count == 0));
            built.Dispose();
        }

        /// <summary>
        /// Returns the single ProgressBar found among the controls of the group's first layout
        /// item. Single fails when there is none or more than one.
        /// </summary>
        private static ProgressBar Bar(DevExpress.XtraLayout.LayoutControlGroup group)
        {
            return Host.All(((DevExpress.XtraLayout.LayoutControlItem)group.Items[0]).Control).OfType<ProgressBar>().Single();
        }

        [Fact]
        public void StateGroups_FollowTheWindowClickedBackInto_AnEmptyWindowShowsNoGroup()
        {
            Host.Reset();
            FormWorkflow first = Host.NewWindow(Host.Process("Wait", "10"));
            Host.NewWindow(Host.Process("Wait", "10"));
            // A click back into a window under Mono brings it to the front with no MdiChildActivate.
            first.BringToFront();
            WorkerProgressContainer container = (WorkerProgressContainer)Host.Main.DockBarManager[typeof(WorkerProgressContainer)].Control;
            // The container must switch its TaskManager to the first window's manager after that
            // window is brought forward.
            Assert.True(Host.Pump(() => container.TaskManager == first.TasksManager));
            // The control shown for the first window's waiting task is kept so its disposal can be
            // checked after the next switch.
            Control shown = ((DevExpress.XtraLayout.LayoutControlItem)container.GroupWaiting.Items[0]).Control;
            // A window with no processes switches the container again: the waiting group is hidden
            // and the earlier item control is disposed.
            FormWorkflow empty = Host.NewWindow();
            Assert.True(Host.Pump(() => container.TaskManager == empty.TasksManager));
            Assert.Equal(DevExpress.XtraLayout.Utils.LayoutVisibility.Never, container.GroupWaiting.Visibility);
            Assert.True(shown.IsDisposed);
        }

        [Fact]
        public void TaskList_AndMessageFormatter()
        {
            Host.Reset();
            WorkflowProcess wait = Host.Process("Wait", "10");
            FormWorkflow form = Host.NewWindow(wait, Host.Process("CopyFile", "a", "b"));
            form.Workflow.Name = "Flow";
            List<WorkflowTaskInfo> list = WorkflowTaskInfo.LoadTaskManager(form.TasksManager);
            // Each ID joins the workflow name and the process caption with an underscore. The root
            // entry's ID is the bare workflow name with an empty ParentID, and both processes list
            // it as their parent.
            Assert.Equal(new[] { "Flow", "Flow_Wait", "Flow_Copy file" }, list.Select(info => info.ID));
            Assert.Equal(new[] { "", "Flow", "Flow" }, list.Select(info => info.ParentID));
            // The formatter writes the double in full, ignoring the N2 specifier, and formats the
            // string argument as usual.
            Assert.Equal("3.14159 of x", string.Format(new ProgressMessageFormatter(), "{0:N2} of {1}", 3.14159, "x"));
        }
    }
}
