/*
 * Tests how the plugin handles workflows stored in the workspace. It covers opening them from the
 * tree by double-click, command or drag, and saving under new, proposed or taken names. It also
 * covers the tree commands for rename, delete, export and sort, template export, and the naming
 * helpers. Each test starts from Host.Reset, which returns the DesktopWorkspace whose Workflows
 * collection the assertions read; passing a path backs the workspace with that file. Model
 * produces stored XML for a two-process workflow, and SelectStored sets the tree selection. Dialog
 * and message-box answers are queued through Host before the command that opens them is clicked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SuperMap.Desktop;
using SuperMap.Desktop.CommonToolkit;
using SuperMap.Desktop.UI;
using SuperMap.Desktop.UI.CommonToolkit;
using Xunit;

namespace WorkflowPlugin.Tests
{
    public class WorkspaceTests
    {
        /// <summary>
        /// Opens a window with Wait processes of 10 and 20, sets its workflow name to title and
        /// returns the window's XML. It then closes every window, so callers start with none open.
        /// </summary>
        internal static string Model(string title)
        {
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"), Host.Process("Wait", "20"));
            form.Workflow.Name = title;
            string xml = form.ToXML();
            Host.CloseWindows();
            return xml;
        }

        /// <summary>
        /// Replaces the tree selection with the nodes under the Workflows node whose text is among
        /// names; names with no matching node are skipped.
        /// </summary>
        private static void SelectStored(params string[] names)
        {
            var tree = Host.Main.WorkspaceControl.WorkspaceTree;
            tree.SelectedNodes = Host.Main.WorkspaceControl.WorkflowsNode.Nodes.Cast<TreeNode>().Where(node => names.Contains(node.Text)).ToArray();
        }

        [Fact]
        public void PluginLifeCycle_AttachesHandlersOnUILoadedAndExitInstanceDetachesThemAll()
        {
            DesktopWorkspace workspace = Host.Reset();
            workspace.Workflows.Add("A", Model("A"));
            SelectStored("A");
            // ExitInstance detaches the plugin's handlers. Afterwards the double-click, toolbox
            // drop, tree drag and new-window requests below must open nothing, and RaiseNewWindow
            // returns null.
            Host.Plugin.ExitInstance();
            try
            {
                Host.Raise(Host.Main.WorkspaceControl.WorkspaceTree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
                Host.Main.DropOnMainWindow(XMLProcess.All[1]);
                Host.Main.DropOnMainWindow(new WorkspaceManagerWrap.WorkspaceTreeDragData(WorkspaceTreeNodeDataTypeEx.Workflow, new List<string> { "A" }));
                // The condition never becomes true, so the pump only lets any queued handler run
                // before the checks.
                Host.Pump(() => false, 300);
                Assert.Null(FormWrap.RaiseNewWindow(WindowType.Workflow));
                Assert.Empty(Host.Main.MdiChildren);
            }
            finally
            {
                // The four handlers are reattached by method name on the plugin instance, so later
                // tests find the plugin wired up again. Delegate.CreateDelegate throws if a named
                // method does not exist.
                WorkspaceManagerWrap.WorkspaceTreeDragDataEvent += (WorkspaceManagerWrap.WorkspaceTreeDragDataEventHandler)Delegate.CreateDelegate(typeof(WorkspaceManagerWrap.WorkspaceTreeDragDataEventHandler), Host.Plugin, "WorkspaceManagerWrap_WorkspaceTreeDragDataEvent");
                FormWrap.NewWindowEvent += (FormWrap.NewWindowEventHandler)Delegate.CreateDelegate(typeof(FormWrap.NewWindowEventHandler), Host.Plugin, "FormWrap_NewWindowEvent");
                Host.Main.WorkspaceControl.WorkspaceTree.MouseDoubleClick += (MouseEventHandler)Delegate.CreateDelegate(typeof(MouseEventHandler), Host.Plugin, "WorkspaceTree_MouseDoubleClick");
                WorkflowWrap.ToolBoxDragDataEvent += (EventHandler<WorkflowWrap.ToolBoxDragDataEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<WorkflowWrap.ToolBoxDragDataEventArgs>), Host.Plugin, "WorkflowWrap_ToolBoxDragDataEvent");
            }
        }

        [Fact]
        public void NewWorkflowCommand_OpensChildWindowsWithFreeNames()
        {
            // A stored entry named Workflow makes the first new window take Workflow1. The second
            // takes Workflow2 because the open Workflow1 window also counts as taken.
            Host.Reset().Workflows.Add("Workflow", "<processflow />");
            Host.Click("New Workflow");
            Assert.Equal("Workflow1", Host.Active.Text);
            Assert.Same(Host.Main, Host.Active.MdiParent);
            Host.Click("New Workflow");
            Assert.Equal("Workflow2", Host.Active.Text);
        }

        [Fact]
        public void NewWindowRequest_ShowsAWorkflowWindowAndHandsItBack()
        {
            Host.Reset();
            // The plugin answers a Workflow new-window request with a visible FormWorkflow that
            // becomes the active child.
            Form form = FormWrap.RaiseNewWindow(WindowType.Workflow);
            Assert.IsType<FormWorkflow>(form);
            Assert.True(form.Visible);
            Assert.Same(form, Host.Active);
        }

        [Fact]
        public void OpenStoredWorkflow_ByDoubleClickCommandAndDrag_OneWindowEach()
        {
            DesktopWorkspace workspace = Host.Reset();
            workspace.Workflows.Add("A", Model("A"));
            workspace.Workflows.Add("B", Model("B"));
            SelectStored("A");
            Host.Raise(Host.Main.WorkspaceControl.WorkspaceTree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
            Assert.Equal("A", Host.Active.Text);
            SelectStored("A", "B");
            // Opening A and B together leaves two windows, so the already open A is reused, not
            // duplicated.
            Host.Click("Open Selected Workflows");
            Assert.Equal(2, Host.Main.MdiChildren.Length);
            Host.Main.MdiChildren.First(f => f.Text == "A").Activate();
            // Dragging B from the tree while A is active brings the open B forward without a third
            // window. The two processes from Model confirm B's content was loaded.
            Host.Main.DropOnMainWindow(new WorkspaceManagerWrap.WorkspaceTreeDragData(WorkspaceTreeNodeDataTypeEx.Workflow, new List<string> { "B" }));
            Host.Pump(() => Host.Active.Text == "B");
            Assert.Equal(2, Host.Main.MdiChildren.Length);
            Assert.Equal(2, Host.Processes(Host.Active).Count);
        }

        [Fact]
        public void Save_NewNameGoesThroughTheDialog_StoredNameIsOverwritten_WorkspaceFileWritten()
        {
            string file = Host.TempFile("save.xml");
            DesktopWorkspace workspace = Host.Reset(file);
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"));
            // With the save dialog answered Saved, the first Save stores the window as the only
            // entry under that name, retitles the window and clears NeedSave.
            Host.AnswerSaveDialog("Saved");
            Host.Click("Save");
            Assert.Equal(0, workspace.Workflows.IndexOf("Saved"));
            Assert.Equal("Saved", form.Text);
            Assert.False(form.NeedSave);
            // After a Wait of 30 is added, the next Save writes into the stored Saved entry, and
            // the workspace file on disk contains the name.
            Host.Control(form).AddProcess(Host.Process("Wait", "30"), new System.Drawing.Point(10, 200));
            Host.Click("Save");
            Assert.Contains("\"30\"", workspace.Workflows.GetWorkflowXML("Saved"));
            Assert.Contains("Saved", File.ReadAllText(file));
            // Reloading the file finds exactly one workflow, so the second Save overwrote the
            // entry.
            Host.Reset(file);
            Assert.Equal(1, ((DesktopWorkspace)Host.Main.Workspace).Workflows.Names.Count());
        }

        [Fact]
        public void Save_ANewWindowKeepsItsProposedNameWithNoMessage()
        {
            DesktopWorkspace workspace = Host.Reset();
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"));
            // message[0] records whether a message box appeared; the save dialog is accepted as
            // proposed.
            bool[] message = Host.AnswerMessageBox(DialogResult.OK);
            Host.AnswerSaveDialog();
            Host.Click("Save");
            // No message box appears, and the window is stored under its proposed name Workflow,
            // which it keeps as its title.
            Assert.False(message[0]);
            Assert.Equal(new[] { "Workflow" }, workspace.Workflows.Names);
            Assert.Equal("Workflow", form.Text);
        }

        [Fact]
        public void TreeCopy_OpensUnderItsOwnNameAndSavesToItsOwnEntry()
        {
            DesktopWorkspace workspace = Host.Reset();
            workspace.Workflows.Add("Zeta", Model("Zeta"));
            SelectStored("Zeta");
            // Save Selected Workflow As, accepted as proposed, copies Zeta to Zeta1 and selects
            // the copy, so the open command shows Zeta1.
            Host.AnswerSaveDialog();
            Host.Click("Save Selected Workflow As...");
            Host.Click("Open Selected Workflows");
            Assert.Equal("Zeta1", Host.Active.Text);
            Host.Control(Host.Active).AddProcess(Host.Process("Wait", "4321"), new System.Drawing.Point(10, 200));
            // Saving the edited copy writes only to Zeta1; Zeta stays without the 4321 process.
            Host.Click("Save");
            Assert.Contains("4321", workspace.Workflows.GetWorkflowXML("Zeta1"));
            Assert.DoesNotContain("4321", workspace.Workflows.GetWorkflowXML("Zeta"));
        }

        [Fact]
        public void SaveWindowAs_PrefillsAFreeNameAndStoresACopyUnderTheNewName()
        {
            DesktopWorkspace workspace = Host.Reset();
            FormWorkflow form = Host.NewWindow(Host.Process("Wait", "10"));
            string prefilled = null;
            // The answer records the name the dialog was filled with before clicking OK. The
            // window then takes that name, and its XML is stored under it.
            Host.Answer<_FormSaveAsWorkflow>(dialog => { prefilled = dialog.WorkflowName; Host.All(dialog).OfType<UIButton>().First(b => b.Text == "OK").PerformClick(); });
            Host.Click("Save Window As...");
            Assert.Equal("Workflow1", prefilled);
            Assert.Equal("Workflow1", form.Text);
            Assert.Contains("<processes>", workspace.Workflows.GetWorkflowXML("Workflow1"));
        }

        [Fact]
        public void SaveDialog_RejectsEmptyIllegalAndTakenNames()
        {
            Host.Reset().Workflows.Add("Taken", "<processflow />");
            // Each flag starts opposite to its expected outcome, so a step the dialog answer never
            // reaches fails its assertion.
            bool emptyEnabled = true, illegalEnabled = true, stayedOpen = false;
            bool[] message = null;
            _FormSaveAsWorkflow form = new _FormSaveAsWorkflow { WorkflowName = "x" };
            // The answer runs while the dialog shown below is open and drives every step through
            // its text box and OK button.
            Host.Answer<_FormSaveAsWorkflow>(dialog =>
            {
                TextBox box = Host.All(dialog).OfType<UITextBox>().First();
                Button ok = Host.All(dialog).OfType<UIButton>().First(b => b.Text == "OK");
                // An empty name and a name containing a slash both disable OK.
                box.Text = "";
                emptyEnabled = ok.Enabled;
                box.Text = "a/b";
                illegalEnabled = ok.Enabled;
                // A taken name keeps OK enabled, but clicking it shows a message box and leaves
                // the dialog open with DialogResult None.
                box.Text = "Taken";
                message = Host.AnswerMessageBox(DialogResult.OK);
                ok.PerformClick();
                stayedOpen = dialog.Visible && dialog.DialogResult == DialogResult.None;
                // A free name then closes the dialog with OK and becomes its WorkflowName.
                box.Text = "Free";
                ok.PerformClick();
            });
            Assert.Equal(DialogResult.OK, form.ShowDialog());
            Assert.False(emptyEnabled);
            Assert.False(illegalEnabled);
            Assert.True(stayedOpen);
            Assert.True(message[0]);
            Assert.Equal("Free", form.WorkflowName);
        }

        [Fact]
        public void ExportAsTemplate_WritesAFreeTemplateNameAndShowsItInTheToolbox()
        {
            Host.Reset();
            Host.NewWindow(Host.Process("Wait", "10"));
            // A random six-character suffix keeps the template name apart from files left in
            // TEMPLATEPATH by earlier runs.
            string name = "T" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Exporting twice with the same answered name gives the second template the free name
            // with 1 appended, and that template appears under the toolbox's templates node.
            for (int i = 0; i < 2; i++)
            {
                Host.Answer<FormNewFolderName>(dialog => { Host.All(dialog).OfType<TextBox>().First().Text = name; Host.All(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick(); });
                Host.Click("Export as Template...");
            }
            Assert.True(File.Exists(Path.Combine(ToolboxControl.TEMPLATEPATH, name + ".xml")));
            Assert.True(File.Exists(Path.Combine(ToolboxControl.TEMPLATEPATH, name + "1.xml")));
            Assert.Contains(Host.Main.Toolbox.TemplatesNode.Nodes.Cast<TreeNode>(), node => node.Text == name + "1");
        }

        [Fact]
        public void WorkspaceTreeCommands_SaveAsRenameDeleteExportSort()
        {
            DesktopWorkspace workspace = Host.Reset();
            workspace.Workflows.Add("C", Model("C"));
            workspace.Workflows.Add("A", "<processflow title=\"A\" />");
            SelectStored("C");
            Host.AnswerSaveDialog();
            Host.Click("Save Selected Workflow As...");
            // The copy C1 holds XML identical to C and becomes the single selected node.
            Assert.Equal(workspace.Workflows.GetWorkflowXML("C"), workspace.Workflows.GetWorkflowXML("C1"));
            Assert.Equal("C1", Host.Main.WorkspaceControl.WorkspaceTree.SelectedNodes.Single().Text);

            // Rename starts label editing on the selected node. Finishing the edit with B renames
            // the entry C1 to B and turns LabelEdit off again.
            Host.Click("Rename Selected Workflow");
            TreeNode node = Host.Main.WorkspaceControl.WorkspaceTree.SelectedNodes[0];
            Assert.True(node.IsEditing);
            Host.Raise(Host.Main.WorkspaceControl.WorkspaceTree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(node, "B"));
            Assert.True(workspace.Workflows.IndexOf("B") >= 0 && workspace.Workflows.IndexOf("C1") < 0);
            Assert.False(Host.Main.WorkspaceControl.WorkspaceTree.LabelEdit);

            string file = Host.TempFile("export.xml");
            SelectStored("C");
            // The file dialog is answered with the temp path, and export writes C's stored XML to
            // it unchanged.
            Host.AnswerFileDialog(file, "Save");
            Host.Click("Export Selected Workflow...");
            Assert.Equal(workspace.Workflows.GetWorkflowXML("C"), File.ReadAllText(file));

            // Sorting runs with the Workflows node itself selected and reorders its children by
            // name.
            Host.Main.WorkspaceControl.WorkspaceTree.SelectedNodes = new TreeNode[] { Host.Main.WorkspaceControl.WorkflowsNode };
            Host.Click("Sort Workflows by Name");
            Assert.Equal(new[] { "A", "B", "C" }, Host.Main.WorkspaceControl.WorkflowsNode.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // With the message box confirmed, deleting A and B removes both entries and their tree
            // nodes, leaving C.
            SelectStored("A", "B");
            Host.AnswerMessageBox(DialogResult.OK);
            Host.Click("Delete Selected Workflows");
            Assert.Equal(new[] { "C" }, workspace.Workflows.Names);
            Assert.Single(Host.Main.WorkspaceControl.WorkflowsNode.Nodes);
        }

        [Fact]
        public void NameRules_FreeTakenIllegalAndTemplateClash()
        {
            DesktopWorkspace workspace = Host.Reset();
            // With M and M1 stored, the helper appends the lowest free number and returns M2.
            Assert.Equal("M", WorkflowWrap.GetAvaliableWorkflowName("M", "", false, false));
            workspace.Workflows.Add("M", "<processflow />");
            workspace.Workflows.Add("M1", "<processflow />");
            Assert.Equal("M2", WorkflowWrap.GetAvaliableWorkflowName("M", "", false, false));
            Host.Click("New Workflow");
            // With an open window titled W, passing W as the current name keeps W free unless the
            // third argument is true. With an empty current name, the open window makes W taken.
            Host.Active.Text = "W";
            Assert.Equal("W", WorkflowWrap.GetAvaliableWorkflowName("W", "W", false, true));
            Assert.Equal("W1", WorkflowWrap.GetAvaliableWorkflowName("W", "W", true, true));
            Assert.Equal("W1", WorkflowWrap.GetAvaliableWorkflowName("W", "", false, false));
            // A colon makes a name illegal; plain letters pass.
            Assert.False(StringWrap.IsLawName("a:b", false));
            Assert.True(StringWrap.IsLawName("ab", false));
            // With t.xml in the folder, matching the *.xml pattern makes t taken, so t1 is
            // returned.
            string folder = Path.GetDirectoryName(Host.TempFile("t.xml"));
            File.WriteAllText(Path.Combine(folder, "t.xml"), "");
            Assert.Equal("t1", DirectoryWrap.GetAvailableName("t", folder, "*.xml"));
        }

        [Fact]
        public void LabelEdit_ToATakenOrEmptyNameIsCancelled()
        {
            DesktopWorkspace workspace = Host.Reset();
            workspace.Workflows.Add("A", "<processflow />");
            workspace.Workflows.Add("B", "<processflow />");
            TreeNode node = Host.Main.WorkspaceControl.WorkflowsNode.Nodes[0];
            // A taken label and an empty label both cancel the edit. LabelEdit is set and
            // BeginEdit called on every pass because a finished edit turns LabelEdit off.
            foreach (string label in new[] { "B", "" })
            {
                Host.Main.WorkspaceControl.WorkspaceTree.LabelEdit = true;
                node.BeginEdit();
                NodeLabelEditEventArgs e = new NodeLabelEditEventArgs(node, label);
                Host.Raise(Host.Main.WorkspaceControl.WorkspaceTree, "OnAfterLabelEdit", e);
                Assert.True(e.CancelEdit);
            }
            // Both cancelled edits leave the stored names unchanged.
            Assert.Equal(new[] { "A", "B" }, workspace.Workflows.Names);
        }

        [Fact]
        public void SaveWorkspaceItem_WritesTheFile_ADefaultWorkspaceIsNotWritten()
        {
            DesktopWorkspace workspace = Host.Reset();
            // With a Default-type workspace, Save workspace leaves the file listing of Host.Folder
            // exactly as before.
            Assert.Equal(SuperMap.Data.WorkspaceType.Default, workspace.Type);
            string[] before = Directory.GetFiles(Host.Folder);
            workspace.Workflows.Add("A", "<processflow />");
            Host.Click("Save workspace", "File");
            Assert.Equal(before, Directory.GetFiles(Host.Folder));
            string file = Host.TempFile("kept.xml");
            // A workspace reset onto a file is written by the same command, and reloading that
            // file yields only B.
            Host.Reset(file).Workflows.Add("B", "<processflow />");
            Host.Click("Save workspace", "File");
            Assert.Equal(new[] { "B" }, Host.Reset(file).Workflows.Names);
        }
    }
}
