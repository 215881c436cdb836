// Stand-in for AvalonDock 1.x (assembly AvalonDock), which no registry serves: the three controls
// DravilioLite's MainWindow.xaml uses, with the one member it sets, built on WPF's own controls so
// that the window lays out its documents. No docking, floating or layout persistence.
using System.Windows.Controls;

namespace AvalonDock
{
    /// <summary>
    /// Hosts the panes of a window; here a plain content control around its one pane.
    /// </summary>
    public class DockingManager : ContentControl
    {
    }

    /// <summary>
    /// Shows its documents as tabs.
    /// </summary>
    public class DocumentPane : TabControl
    {
    }

    /// <summary>
    /// One document of a pane; its Title is the tab's header.
    /// </summary>
    public class DocumentContent : TabItem
    {
        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }
    }
}
