// Stand-in for the host's UI kit (SuperMap.Desktop.UI): base controls and dialogs, built on plain
// Windows Forms controls; settings they can't show are kept as plain properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Navigation;

namespace SuperMap.Desktop.UI
{
    public class UIUserControl : UserControl { }

    public class UITextBox : TextBox { }

    public class UIButton : Button
    {
        public bool UseDefaultFont { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
    }

    /// <summary>Colours of a control, applied to it as they are set.</summary>
    public class Appearance
    {
        private readonly Control m_owner;
        public Appearance(Control owner) { m_owner = owner; Options = new AppearanceOptions(); }
        public Color ForeColor { get { return m_owner.ForeColor; } set { m_owner.ForeColor = value; } }
        public Color BackColor { get { return m_owner.BackColor; } set { m_owner.BackColor = value; } }
        public AppearanceOptions Options { get; private set; }
    }

    /// <summary>A dialog of the host: its texts come from InitializeResources, called as it loads.</summary>
    public class UIForm : Form
    {
        public UIForm() { Appearance = new Appearance(this); }
        public Appearance Appearance { get; private set; }
        protected virtual void InitializeResources() { }

        protected override void OnLoad(EventArgs e)
        {
            InitializeResources();
            base.OnLoad(e);
        }
    }

    public class UILabel : Label
    {
        public UILabel() { Appearance = new Appearance(this); }
        public Appearance Appearance { get; private set; }
        public bool IsAutoSizeLabel { get { return AutoSize; } set { AutoSize = value; } }
        public bool ShowToolTips { get; set; }
    }

    /// <summary>One tab per page, captioned with the page's caption.</summary>
    public class UIDevTabControl : TabControl, ISupportInitialize
    {
        public UIDevTabControl() { Pages = new List<NavigationPageBase>(); }
        public List<NavigationPageBase> Pages { get; private set; }
        public Size RegularSize { get; set; }
        public NavigationPageBase SelectedPage { get { return SelectedTab as NavigationPageBase; } set { SelectedTab = value; } }
        public void BeginInit() { }

        public void EndInit()
        {
            foreach (NavigationPageBase page in Pages)
            {
                if (!TabPages.Contains(page)) TabPages.Add(page);
            }
        }
    }

    public class UIDevTabPage : NavigationPageBase
    {
        public UIDevTabPage(IContainer container) { if (container != null) container.Add(this); }
        public string Caption { get { return Text; } set { Text = value; } }
    }

    public class UILayoutControl : DevExpress.XtraLayout.LayoutControl { }
}
