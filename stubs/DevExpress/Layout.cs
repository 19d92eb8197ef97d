// Stand-in for the DevExpress layout, navigation, docking, diagram and tree-list controls, which
// can't be had: groups stacked top to bottom as group boxes, tab pages, a dock panel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never }

    public static class LayoutVisibilityConvertor
    {
        public static LayoutVisibility FromBoolean(bool visible) { return visible ? LayoutVisibility.Always : LayoutVisibility.Never; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum LayoutType { Horizontal, Vertical }

    public class LayoutGroupEventArgs : EventArgs { }

    public delegate void LayoutGroupEventHandler(object sender, LayoutGroupEventArgs e);

    public class BaseLayoutItem
    {
        private LayoutVisibility m_visibility;

        public LayoutVisibility Visibility
        {
            get { return m_visibility; }
            set { m_visibility = value; if (Owner != null) Owner.Relayout(); }
        }

        public bool TextVisible { get; set; }
        public LayoutControlGroup Parent { get; internal set; }
        internal LayoutControl OwnerControl { get; set; }
        internal LayoutControl Owner { get { return Parent != null ? Parent.Owner : OwnerControl; } }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public LayoutControlItem(Control control) { Control = control; }
        public Control Control { get; private set; }
        /// <summary>
        /// Text and TextVisible are never drawn in this stub, while DevExpress shows the text as a
        /// caption beside the control.
        /// </summary>
        public string Text { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem { }

    /// <summary>A group shown as a group box captioned with its text, its items stacked inside.</summary>
    public class LayoutControlGroup : BaseLayoutItem, ISupportInitialize
    {
        public LayoutControlGroup() { Items = new List<BaseLayoutItem>(); Box = new GroupBox(); }

        internal GroupBox Box { get; private set; }
        public string Text { get { return Box.Text; } set { Box.Text = value; } }
        public LayoutType DefaultLayoutType { get; set; }
        public bool ExpandButtonVisible { get; set; }
        public List<BaseLayoutItem> Items { get; private set; }
        public string Name { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public bool GroupBordersVisible { get; set; }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }

        public LayoutControlGroup AddGroup(LayoutControlGroup group)
        {
            Add(group);
            return group;
        }

        public LayoutControlItem AddItem(string text, Control control)
        {
            LayoutControlItem item = new LayoutControlItem(control) { Text = text };
            Add(item);
            return item;
        }

        internal void Add(BaseLayoutItem item)
        {
            item.Parent = this;
            Items.Add(item);
            BestFit();
        }

        public void Remove(BaseLayoutItem item)
        {
            Items.Remove(item);
            item.Parent = null;
            LayoutControlItem controlItem = item as LayoutControlItem;
            if (controlItem != null && controlItem.Control.Parent == Box) Box.Controls.Remove(controlItem.Control);
            BestFit();
        }

        public void Clear()
        {
            foreach (BaseLayoutItem item in Items.ToArray()) Remove(item);
        }

        public void BestFit() { if (Owner != null) Owner.Relayout(); }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutOptionsView
    {
        public DefaultBoolean AllowExpandAnimation { get; set; }
    }

    public class LayoutControl : Panel, ISupportInitialize
    {
        private LayoutControlGroup m_root;
        private int m_updates;

        public LayoutControl() { AutoScroll = true; OptionsView = new LayoutOptionsView(); }

        /// <summary>
        /// This event is never raised in this stub, which has no collapsing of groups.
        /// </summary>
        public event LayoutGroupEventHandler GroupExpandChanged;

        public LayoutOptionsView OptionsView { get; private set; }

        public LayoutControlGroup Root
        {
            get { return m_root; }
            set { m_root = value; value.OwnerControl = this; Relayout(); }
        }

        public void AddItem(BaseLayoutItem item) { Root.Add(item); }
        public void BestFit() { Relayout(); }
        public void BeginUpdate() { m_updates++; }
        public void EndUpdate() { m_updates--; Relayout(); }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            Relayout();
        }

        /// <summary>Stacks the visible groups top to bottom and each group's visible controls inside it.</summary>
        internal void Relayout()
        {
            if (m_updates > 0 || m_root == null || IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Relayout));
                return;
            }
            int y = 0;
            // Only groups placed directly in Root are laid out, one under another, and inside them
            // only control items. Items put straight in Root, nested groups, empty space items,
            // DefaultLayoutType, Location and Size have no effect here, unlike in the DevExpress
            // layout control.
            foreach (LayoutControlGroup group in m_root.Items.OfType<LayoutControlGroup>())
            {
                GroupBox box = group.Box;
                if (box.Parent != this) Controls.Add(box);
                box.Visible = group.Visibility == LayoutVisibility.Always;
                if (!box.Visible) continue;
                int inner = 20;
                foreach (LayoutControlItem item in group.Items.OfType<LayoutControlItem>())
                {
                    Control control = item.Control;
                    if (control.Parent != box) box.Controls.Add(control);
                    control.Visible = item.Visibility == LayoutVisibility.Always;
                    if (!control.Visible) continue;
                    control.SetBounds(6, inner, Math.Max(ClientSize.Width - 24, 50), control.Height);
                    inner += control.Height + 2;
                }
                box.SetBounds(0, y, Math.Max(ClientSize.Width - 6, 60), inner + 6);
                y += box.Height + 4;
            }
        }
    }
}

namespace DevExpress.XtraBars.Navigation
{
    public class NavigationPageBase : TabPage { }
}

namespace DevExpress.XtraBars.Docking
{
    /// <summary>A docked panel with a caption, hidden until shown.</summary>
    public class DockPanel : Panel
    {
        private readonly Label m_caption = new Label { Dock = DockStyle.Top, Height = 18, BackColor = SystemColors.ActiveCaption, ForeColor = SystemColors.ActiveCaptionText };

        /// <summary>
        /// This is only a fixed panel with a caption: it cannot float, auto-hide or be dragged to
        /// another side, unlike the DevExpress dock panel.
        /// </summary>
        public DockPanel()
        {
            Controls.Add(m_caption);
            TextChanged += (s, e) => m_caption.Text = Text;
        }
    }
}

namespace DevExpress.XtraDiagram
{
    public class DiagramItem
    {
        public DiagramItem(object tag) { Tag = tag; }
        public object Tag { get; private set; }
    }
}

namespace DevExpress.XtraTreeList
{
    public class VirtualTreeGetCellValueInfo { }
    public class VirtualTreeGetChildNodesInfo { }
    public class VirtualTreeSetCellValueInfo { }
}
