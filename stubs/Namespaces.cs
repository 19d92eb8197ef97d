// Stand-in for namespaces of the host's libraries and of DevExpress that src/ imports without
// using a type from them. Compiled into the plug-in, since an empty namespace exists only within
// its own compilation.
namespace SuperMap.Data.Conversion { }
namespace SuperMap.Desktop.UI.Controls { }
namespace SuperMap.Desktop.UI.TreeViewControls { }
namespace SuperMap.Desktop.UI.FormManagers { }
namespace SuperMap.Desktop.DiagramControls { }
namespace SuperMap.Desktop.Controls.ProviderSetting { }
namespace DevExpress.XtraGrid.Views.Grid { }
namespace DevExpress.XtraGrid.Views.Grid.ViewInfo { }
