/*
 * xUnit tests that drive the workflow plug-in through the host's main window, as a user would.
 * Each test calls Host.Reset first, because every test shares the one main window, workspace and
 * output. It then opens windows by menu command, drop or import, and pumps messages until the
 * expected state appears. The assertions check processes, relations, graph locations, task states
 * and the output text. Modal dialogs are answered by handlers registered before the call that
 * opens them, since that call does not return until the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SuperMap.Desktop;
using SuperMap.Desktop.UI;
using Xunit;

namespace WorkflowPlugin.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Writes the model that WorkspaceTests.Model builds for the name into a temp file named
        /// after it. TempFile deletes any earlier copy first, so each call writes a fresh file.
        /// </summary>
        private static string ModelFile(string name)
        {
            string xml = WorkspaceTests.Model(name);
            string file = Host.TempFile(name + ".xml");
            File.WriteAllText(file, xml);
            return file;
        }

        /// <summary>
        /// Gives each process's task state as an integer, in the workflow's process order, so a
        /// test can compare a whole run at once with SequenceEqual.
        /// </summary>
        private static int[] States(FormWorkflow form)
        {
            return Host.Processes(form).Select(p => form.TasksManager.GetProcessState(p)).ToArray();
        }

        [Fact]
        public void DropFromToolbox_ProcessAtTheDropPoint_TemplateWithItsLayout()
        {
            // The template goes into the toolbox's template folder, then is deleted once the
            // test's last assertion passes.
            string template = Path.Combine(ToolboxControl.TEMPLATEPATH, "DropTest.xml");
            File.WriteAllText(template, WorkspaceTests.Model("DropTest"));
            Host.Reset();
            // With no window open, the drop is expected to create a window holding the one
            // process, placed at the mouse position in that window's client coordinates.
            Host.Main.DropOnMainWindow(XMLProcess.All.First(p => p.Kind == "Wait"));
            Assert.True(Host.Pump(() => Host.Active != null && Host.Processes(Host.Active).Count == 1));
            Assert.Equal(Host.Active.PointToClient(Control.MousePosition), Host.Control(Host.Active).Graphs.Single().Location);

            // The template opens a second window and keeps its own layout shifted to the drop
            // point. The model's graphs at (30,40) and (230,40) land at (mx,my) and (mx+200,my).
            Host.Main.DropOnMainWindow(new UserModelTemplate(template));
            Assert.True(Host.Pump(() => Host.Main.MdiChildren.Length == 2 && Host.Processes(Host.Active).Count == 2));
            Point mouse = Host.Active.PointToClient(Control.MousePosition);
            Assert.Equal(new[] { mouse, new Point(mouse.X + 200, mouse.Y) }, Host.Control(Host.Active).Graphs.Select(g => g.Location));
            Assert.Single(((Workflow)Host.Active.Workflow).ProcessMatrix.Relations);
            File.Delete(template);
        }

        [Fact]
        public void DropFromToolbox_AMalformedTemplateGivesOneMessage_TheNextDropAddsOneProcess()
        {
            string template = Host.TempFile("broken.xml");
            // A truncated document. The 300 ms pump lets any repeated report arrive before the
            // test asserts that exactly one "Exception: " appears.
            File.WriteAllText(template, "<processflow><processes>");
            Host.Reset();
            Host.Main.DropOnMainWindow(new UserModelTemplate(template));
            Host.Pump(() => false, 300);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Host.Output, "Exception: "));
            Host.Main.DropOnMainWindow(XMLProcess.All.First(p => p.Kind == "Wait"));
            Assert.True(Host.Pump(() => Host.Processes(Host.Active).Count == 1));
            // A second 300 ms wait shows that no leftover work from the failed drop adds another
            // process.
            Host.Pump(() => false, 300);
            Assert.Single(Host.Processes(Host.Active));
        }

        [Fact]
        public void OpenStoredWorkflow_HoldsItsProcessesRelationsAndLayout_AMalformedOneLeavesNoWindow()
        {
            DesktopWorkspace workspace = Host.Reset();
            workspace.Workflows.Add("A", WorkspaceTests.Model("A"));
            // Adds a relation between the ids x and y. The test expects opening this workflow to
            // fail and leave no window.
            workspace.Workflows.Add("Broken", WorkspaceTests.Model("Broken").Replace("<relations>", "<relations><relation from=\"x\" to=\"y\" />"));
            WorkflowPlugin_Open("A");
            Assert.Equal(new[] { "10", "20" }, Host.Processes(Host.Active).Select(p => p["Milliseconds"]));
            Assert.Single(((Workflow)Host.Active.Workflow).ProcessMatrix.Relations);
            Assert.Equal(new[] { new Point(30, 40), new Point(230, 40) }, Host.Control(Host.Active).Graphs.Select(g => g.Location));

            // After the failure, only window "A" remains, the cursor is back to default, and an
            // "Error:" line is written.
            WorkflowPlugin_Open("Broken");
            Host.Pump(() => Host.Main.MdiChildren.Length == 1);
            Assert.Equal(new[] { "A" }, Host.Main.MdiChildren.Select(f => f.Text));
            Assert.Equal(Cursors.Default, Cursor.Current);
            Assert.Contains("Error:", Host.Output);
        }

        /// <summary>
        /// Selects the tree nodes whose text matches the name, then runs the command. With no
        /// match, the selection is empty.
        /// </summary>
        private static void WorkflowPlugin_Open(string name)
        {
            Host.Main.WorkspaceControl.WorkspaceTree.SelectedNodes = Host.Main.WorkspaceControl.WorkflowsNode.Nodes.Cast<TreeNode>().Where(n => n.Text == name).ToArray();
            Host.Click("Open Selected Workflows");
        }

        [Fact]
        public void EditingTools_ToggleTheActionAndShowChecked_DisabledWithoutAWindow()
        {
            Host.Reset();
            // Opened shows the menu first, so the item's state has been refreshed; with no
            // workflow window, Connector is disabled.
            Assert.False(Host.Opened("Connector").Enabled);
            WorkflowControl control = Host.Control(Host.NewWindow());
            Host.Click("Connector");
            Assert.Equal(WorkflowControlAction.Connector, control.Action);
            Assert.True(Host.Opened("Connector").Checked);
            // A second click on an active tool turns it off and goes back to Pointer, but a second
            // click on Pan is pinned here to give Cross instead.
            Host.Click("Connector");
            Assert.Equal(WorkflowControlAction.Pointer, control.Action);
            Host.Click("Pan");
            Assert.True(Host.Opened("Pan").Checked);
            Host.Click("Pan");
            Assert.Equal(WorkflowControlAction.Cross, control.Action);
            Host.Click("Variable");
            Assert.Equal(WorkflowControlAction.Variable, control.Action);
            Host.Click("Variable");
            Assert.Equal(WorkflowControlAction.Pointer, control.Action);
        }

        [Fact]
        public void RightClick_ProcessOpensTheParameterForm_EmptyAreaShowsTheFormMenu()
        {
            Host.Reset();
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"));
            WorkflowControl control = Host.Control(form);
            // (60,60) lies inside the graph that NewWindow places at (30,40). The process menu is
            // the form's private m_contextMenu, read by reflection.
            Host.Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 60, 60, 0));
            ContextMenuStrip menu = (ContextMenuStrip)typeof(FormWorkflow).GetField("m_contextMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
            Assert.True(menu.Visible);
            // NeedSave is cleared first, so the later assertion proves that the parameter edit
            // sets it again.
            form.NeedSave = false;
            // Registered before the menu click because the parameter dialog is modal. The handler
            // sets Milliseconds to 55 and accepts.
            Host.Answer<ProcessParameterForm>(dialog => { dialog.Controls.Find("Milliseconds", true)[0].Text = "55"; ((Button)dialog.AcceptButton).PerformClick(); });
            menu.Items[0].PerformClick();
            menu.Close();
            Assert.Equal("55", Host.Processes(form)[0]["Milliseconds"]);
            Assert.True(form.NeedSave && form.Workflow.IsModified);

            // (400,300) misses every graph. The test expects the selection to be cleared and the
            // form's context menu from the manager to be shown.
            Host.Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 400, 300, 0));
            ContextMenuStrip formMenu = ((_ContextMenu)((_ContextMenuManager)Host.Main.ContextMenuManager)["SuperMap.Desktop.FormWorkflow.FormWorkflowContextMenu"]).Strip;
            Assert.Empty(control.Selection);
            Assert.True(formMenu.Visible);
            formMenu.Close();
        }

        [Fact]
        public void Check_EnabledWithAProcess_ReportsNoErrorOrTheEnginesError()
        {
            Host.Reset();
            FormWorkflow form = Host.NewWindow();
            Assert.False(Host.Opened("Check").Enabled);
            Host.Control(form).AddProcess(Host.Process("Wait", "10"), new Point(10, 10));
            Assert.True(Host.Opened("Check").Enabled);
            Host.Click("Check");
            Assert.Contains(SuperMap.Desktop.Properties.WorkflowResources.String_WorkflowNoError, Host.Output);
            // Clearing the output makes the DoesNotContain check below apply only to the second
            // check.
            Host.Main.OutputWindow.Clear();
            // A CopyFile with no parameters set gives the engine's error for its missing Source.
            Host.Control(form).AddProcess(Host.Process("CopyFile"), new Point(10, 100));
            Host.Click("Check");
            Assert.Contains("the parameter Source is required", Host.Output);
            Assert.DoesNotContain(SuperMap.Desktop.Properties.WorkflowResources.String_WorkflowNoError, Host.Output);
        }

        [Fact]
        public void Check_FailsOnACycle()
        {
            Host.Reset();
            WorkflowProcess a = Host.Process("Wait", "1"), b = Host.Process("Wait", "1");
            FormWorkflow form = Host.NewWindow(a, b);
            ((Workflow)form.Workflow).AddRelation(b, a);
            Assert.False(form.Workflow.IsReady(true));
            Assert.Contains("cycle", Host.Output);
        }

        [Fact]
        public void Run_RunsTasksAlongRelations_AFailingCopyEndsInException_ATaskStartsAlone()
        {
            Host.Reset();
            string source = Host.TempFile("source.txt"), target = Host.TempFile("target.txt");
            File.WriteAllText(source, "data");
            // NewWindow chains the three processes copy, wait, bad. bad copies a file that does
            // not exist, so it must end in its failure state.
            WorkflowProcess copy = Host.Process("CopyFile", source, target), wait = Host.Process("Wait", "100"), bad = Host.Process("CopyFile", source + ".missing", target + "2");
            FormWorkflow form = Host.NewWindow(copy, wait, bad);
            List<WorkflowProcess> started = new List<WorkflowProcess>();
            // Records each process as it enters RUNNING. The list is locked because the handler
            // can be called from a task's thread.
            form.TasksManager.ProcessTaskStateChanged += (s, e) => { if (e.NewState == TaskManager.RUNNING) lock (started) started.Add((WorkflowProcess)e.Task.Process); };
            Host.Click("Run");
            Assert.True(Host.Pump(() => States(form).SequenceEqual(new[] { 4, 4, 6 })));
            // The start order matches the relation order, which shows that tasks run along the
            // relations.
            Assert.Equal(new[] { copy, wait, bad }, started);
            Assert.Equal("data", File.ReadAllText(target));
            Assert.Equal(100, form.TasksManager.Tasks[wait].Percent);
            Assert.Contains("missing", form.TasksManager.Tasks[bad].Message);

            form.TasksManager.Tasks[wait].Start();
            // Accepts either the intermediate states or a fourth start, since the wait task may
            // finish before the pump looks. Either way, the task ran again on its own.
            Assert.True(Host.Pump(() => States(form).SequenceEqual(new[] { 4, 1, 6 }) || started.Count == 4));
            Assert.True(Host.Pump(() => States(form).SequenceEqual(new[] { 4, 4, 6 })));
            // Only the restarted task started again; copy and bad were not rerun.
            Assert.Equal(wait, started.Last());
        }

        [Fact]
        public void Run_AnUnreadyWorkflowDoesNotRun()
        {
            Host.Reset();
            // The CopyFile has no parameters, so the workflow is not ready. After Run, both tasks
            // must keep their initial state.
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"), Host.Process("CopyFile"));
            Host.Click("Run");
            Host.Pump(() => false, 300);
            Assert.Equal(new[] { 3, 3 }, States(form));
        }

        [Fact]
        public void Stop_EndsRunningAndWaitingTasksAsCancelled()
        {
            Host.Reset();
            // The 5000 ms wait keeps the first task running while the second still waits. Stop
            // must end both in the same state.
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "5000"), Host.Process("Wait", "10"));
            Host.Click("Run");
            Assert.True(Host.Pump(() => States(form)[0] == TaskManager.RUNNING));
            Host.Click("Stop");
            Assert.True(Host.Pump(() => States(form).SequenceEqual(new[] { 5, 5 })));
        }

        [Fact]
        public void CloseModifiedWindow_YesSavesNoDiscardsCancelKeeps_ClosingCancelsTasks()
        {
            DesktopWorkspace workspace = Host.Reset();
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "5000"));
            // Answers are registered before Close because the prompts are modal. Cancel must leave
            // the window open.
            Host.AnswerMessageBox(DialogResult.Cancel);
            form.Close();
            Assert.False(form.IsDisposed);
            // Yes brings up the save dialog, answered with the name "Closed". The window closes
            // and the workspace stores the workflow under that name.
            Host.AnswerSaveDialog("Closed");
            Host.AnswerMessageBox(DialogResult.Yes);
            form.Close();
            Assert.True(form.IsDisposed);
            Assert.True(workspace.Workflows.IndexOf("Closed") >= 0);

            WorkflowProcess wait = Host.Process("Wait", "5000");
            form = Host.NewWindow(wait);
            Host.Click("Run");
            Assert.True(Host.Pump(() => wait.State == TaskManager.RUNNING));
            // No closes without saving. The running task must end cancelled, and the workspace
            // still holds only "Closed".
            Host.AnswerMessageBox(DialogResult.No);
            form.Close();
            Assert.True(form.IsDisposed);
            Assert.True(Host.Pump(() => wait.State == TaskManager.CANCELLED));
            Assert.Single(workspace.Workflows.Names);
        }

        [Fact]
        public void ExportToFile_WritesTheModelAndReportsIt()
        {
            Host.Reset();
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"));
            string file = Host.TempFile("exported.xml");
            Host.AnswerFileDialog(file, "Save");
            Host.Click("Export Model...");
            // The exported file holds exactly the text of the form's ToXML, and the success
            // message names the path.
            Assert.Equal(form.ToXML(), File.ReadAllText(file));
            Assert.Contains(string.Format(SuperMap.Desktop.Properties.WorkflowResources.String_Output_ModelFile_Succeed, file), Host.Output);
        }

        [Fact]
        public void Import_OpensTheFilesWorkflowAndLayout_AMalformedFileGivesAMessage()
        {
            string file = ModelFile("Imported");
            Host.Reset();
            Host.AnswerFileDialog(file, "Open");
            Host.Click("Import Model...");
            // The window takes its title from the file name without ".xml", and keeps the model's
            // layout and relation.
            Assert.Equal("Imported", Host.Active.Text);
            Assert.Equal(new[] { new Point(30, 40), new Point(230, 40) }, Host.Control(Host.Active).Graphs.Select(g => g.Location));
            Assert.Single(((Workflow)Host.Active.Workflow).ProcessMatrix.Relations);

            string bad = Host.TempFile("bad.xml");
            File.WriteAllText(bad, "<processflow><processes>");
            Host.Main.OutputWindow.Clear();
            Host.AnswerFileDialog(bad, "Open");
            Host.Click("Import Model...");
            // A malformed import is reported as "Information:", unlike the "Error:" that a broken
            // stored workflow gives when opened.
            Assert.Contains("Information:", Host.Output);
        }

        [Fact]
        public void ImportIntoCurrentWindow_MergesKeepingBothWorkflowsProcesses()
        {
            string file = ModelFile("Merged");
            Host.Reset();
            FormWorkflow form = Host.NewWindow(Host.Process("CopyFile", "a", "b"));
            // Two imports of a two-process model into a window with one CopyFile: 1 + 2 + 2 = 5
            // processes, one relation per import, and ids renumbered so all five are distinct.
            for (int i = 0; i < 2; i++)
            {
                Host.AnswerFileDialog(file, "Open");
                Host.Click("Import Model into Current Window...");
            }
            Assert.Equal(5, Host.Processes(form).Count);
            Assert.Equal(5, Host.Processes(form).Select(p => p.Id).Distinct().Count());
            Assert.Equal(2, ((Workflow)form.Workflow).ProcessMatrix.Relations.Count);

            FormWorkflow copy = Host.NewWindow();
            // A round trip through ToXML and LoadXML into a fresh window must keep each process's
            // kind and first parameter, the graph locations and both relations.
            copy.LoadXML(form.ToXML());
            Assert.Equal(Host.Processes(form).Select(p => p.Kind + p.Parameters[0].Value), Host.Processes(copy).Select(p => p.Kind + p.Parameters[0].Value));
            Assert.Equal(Host.Control(form).Graphs.Select(g => g.Location), Host.Control(copy).Graphs.Select(g => g.Location));
            Assert.Equal(2, ((Workflow)copy.Workflow).ProcessMatrix.Relations.Count);
        }
    }
}
