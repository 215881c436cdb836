/*
 * Hosts the main window around one DravilioLoader, binding its FractionView to the grid and
 * calling Exit when the window closes. The two connect actions run the loader's connect calls on
 * BackgroundWorker threads. Their completion handlers, back on the UI thread, paint the matching
 * status item green or red, and on success they subscribe to feed shutdown events and enable the
 * add button. Feed shutdowns are marshalled through the status item's Dispatcher to turn it red.
 * Adding a pair sends the two symbol texts to a worker that calls Fraction.AddOrUpdate, and column
 * clicks swap in a custom comparer for sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DravilioLite
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // Delegates
        public delegate void UpdateStatusBarConnectionDelegate(params object[] args);

        /// <summary>
        /// Shared by every handler in the window; it is created once in the constructor.
        /// </summary>
        private DravilioLoader _dravilioLoader;

        public MainWindow()
        {
            InitializeComponent();

            _dravilioLoader = new DravilioLoader("demo_user");
            
            // Set the version text for the user
            _statusBar_ItemVersion.Content = Assembly.GetExecutingAssembly().GetName().Name + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            
            // Fraction
            _dataGrid_Fraction.AutoGenerateColumns = false;
            _dataGrid_Fraction.ItemsSource = _dravilioLoader.FractionView;

            // Lets the loader shut down its connections once the window has closed.
            Closed += (sender, e) => _dravilioLoader.Exit();
        }

        /// <summary>
        /// Adding pairs is enabled only once a connect succeeds with a Fraction manager, which the
        /// live Sterling mode does not make. Passing false changes nothing.
        /// </summary>
        private void Connected(bool isEnabled)
        {
            if (isEnabled)
            {
                // Both feeds route to one handler, which reads the loader's toggles to decide
                // which status item to turn red.
                _dravilioLoader.TradingFeed.OnTradingFeedShutdown += OnFeedShutdown;
                _dravilioLoader.MarketFeed.OnMarketFeedShutdown += OnFeedShutdown;

                _button_FractionAdd.IsEnabled = _dravilioLoader.Fraction != null;
            }
        }

        private void OnFeedShutdown()
        {
            // Checked in order: with the live toggle on, the Sterling item turns Tomato; otherwise
            // the simulation item does; with neither on, nothing changes.
            if (_dravilioLoader.IsSterlingTraderToggleOn)
                _statusBar_ConnectionSterling.Dispatcher.BeginInvoke(
                    new MainWindow.UpdateStatusBarConnectionDelegate(UpdateStatusBarConnection),
                    _statusBar_ConnectionSterling,
                    new SolidColorBrush(Colors.Tomato));

            else if (_dravilioLoader.IsSterlingSimulationToggleOn)
                _statusBar_ConnectionSterlingSimulation.Dispatcher.BeginInvoke(
                new MainWindow.UpdateStatusBarConnectionDelegate(UpdateStatusBarConnection),
                _statusBar_ConnectionSterlingSimulation,
                new SolidColorBrush(Colors.Tomato));
        }

        /// <summary>
        /// Dispatcher target: args[0] must be a Control and args[1] a Brush, in the order
        /// OnFeedShutdown passes them.
        /// </summary>
        private void UpdateStatusBarConnection(params object[] args)
        {
            Control control = (Control)args[0];
            control.Background = (Brush)args[1];
        }

        #region Connection
        private void ButtonConnectSterling_Click(object sender, RoutedEventArgs e)
        {
            // Marks the chosen mode and disables both connect menus, so neither kind of connect
            // can be started again from the menu.
            _menu_ConnectSterling.IsChecked = true;
            _menu_ConnectSterling.IsEnabled = false;
            _menu_ConnectSterlingSimulation.IsEnabled = false;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += ButtonConnectSterling_Worker_DoWork;
            worker.RunWorkerCompleted += ButtonConnectSterling_Worker_RunWorkerCompleted;

            // Connect_Sterling runs on a background thread so the UI stays responsive; its bool
            // comes back through e.Result.
            worker.RunWorkerAsync();
        }

        private void ButtonConnectSterling_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = _dravilioLoader.Connect_Sterling();
        }

        private void ButtonConnectSterling_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled or false result paints the item red; only success paints it green and
            // wires up the feeds.
            if (e.Cancelled || (bool)e.Result == false)
            {
                _statusBar_ConnectionSterling.Background = new SolidColorBrush(Colors.Tomato);
            }
            else
            {
                _statusBar_ConnectionSterling.Background = new SolidColorBrush(Colors.YellowGreen);

                Connected(true);
            }
        }

        /// <summary>
        /// Same sequence as the live connect, but it checks the simulation menu and calls
        /// Connect_SterlingSimulation.
        /// </summary>
        private void ButtonConnectSterlingSimulation_Click(object sender, RoutedEventArgs e)
        {
            _menu_ConnectSterlingSimulation.IsChecked = true;
            _menu_ConnectSterling.IsEnabled = false;
            _menu_ConnectSterlingSimulation.IsEnabled = false;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += ButtonConnectSterlingSimulation_Worker_DoWork;
            worker.RunWorkerCompleted += ButtonConnectSterlingSimulation_Worker_RunWorkerCompleted;

            worker.RunWorkerAsync();
        }

        private void ButtonConnectSterlingSimulation_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = _dravilioLoader.Connect_SterlingSimulation();
        }

        private void ButtonConnectSterlingSimulation_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || (bool)e.Result == false) // Don't need to check cancel but leave for the future
            {
                // UI Indicate connection failed
                _statusBar_ConnectionSterlingSimulation.Background = new SolidColorBrush(Colors.Tomato);
            }
            else // Connected
            {
                _statusBar_ConnectionSterlingSimulation.Background = new SolidColorBrush(Colors.YellowGreen);

                Connected(true);
            }
        }
        #endregion

        #region Fraction
        /// <summary>
        /// Sorts the pairs with DravilioDataGridSorter; each click on a column turns its direction.
        /// </summary>
        private void DataGridFraction_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // SortDirection is null before a column's first click, so the first click sorts
            // ascending and later clicks alternate between the two directions.
            ListSortDirection direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            e.Column.SortDirection = direction;
            _dravilioLoader.FractionView.CustomSort = new DravilioDataGridSorter(direction, e.Column);
            // Marking the event handled keeps the grid's default sort from replacing CustomSort.
            e.Handled = true;
        }

        private void ButtonFractionAdd_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until the worker completes, so this button runs only one
            // add at a time.
            _button_FractionAdd.IsEnabled = false;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += ButtonFractionAdd_Worker_DoWork;
            worker.RunWorkerCompleted += ButtonFractionAdd_Worker_RunWorkerCompleted;

            // The texts are read here on the UI thread, because the text boxes belong to it, and
            // are handed to the worker as its argument.
            Tuple<string, string> symbol = new Tuple<string, string>(_textBox_Fraction_StockA.Text, _textBox_Fraction_StockB.Text);
            worker.RunWorkerAsync(symbol);
        }

        private void ButtonFractionAdd_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Tuple<string, string> symbol = e.Argument as Tuple<string, string>;

            // Each add gets a fresh Guid as its key; an exception thrown here reaches the
            // completion handler as e.Error.
            _dravilioLoader.Fraction.AddOrUpdate(Guid.NewGuid(), symbol.Item1, symbol.Item2);
        }

        private void ButtonFractionAdd_Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs back on the UI thread. The button is re-enabled; the boxes are cleared only
            // when the add worked, else the user is shown why it failed.
            _button_FractionAdd.IsEnabled = true;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Fraction");
                return;
            }

            _textBox_Fraction_StockA.Clear();
            _textBox_Fraction_StockB.Clear();
        }
        #endregion
    }

    /// <summary>
    /// Comparer assigned to FractionView.CustomSort; the direction and the column's SortMemberPath
    /// are fixed when it is constructed.
    /// </summary>
    public class DravilioDataGridSorter : IComparer
    {
        private ListSortDirection _direction;
        private DataGridColumn _column;
        private string _sortProperty;

        public DravilioDataGridSorter(ListSortDirection direction, DataGridColumn column)
        {
            _direction = direction;
            _column = column;
            _sortProperty = column.SortMemberPath;
        }

        public int Compare(object x, object y)
        {
            // Casts both items to FractionComponent, so every item in the view must be of that
            // type.
            return Compare((Belrarix.Structure.Finance.Strategies.FractionPrototype.FractionComponent)x, (Belrarix.Structure.Finance.Strategies.FractionPrototype.FractionComponent)y);
        }

        public int Compare(Belrarix.Structure.Finance.Strategies.FractionPrototype.FractionComponent x, Belrarix.Structure.Finance.Strategies.FractionPrototype.FractionComponent y)
        {
            // Only SymbolA and SymbolB sort; any other SortMemberPath returns 0 for every pair,
            // leaving items unordered. Descending swaps the operands: if x.SymbolA sorts before
            // y.SymbolA, ascending gives a negative value and descending gives a positive one.
            switch (_sortProperty)
            {
                case "SymbolA":
                    return _direction == ListSortDirection.Ascending ? x.SymbolA.CompareTo(y.SymbolA) : y.SymbolA.CompareTo(x.SymbolA);

                case "SymbolB":
                    return _direction == ListSortDirection.Ascending ? x.SymbolB.CompareTo(y.SymbolB) : y.SymbolB.CompareTo(x.SymbolB);
            }

            // -1 = x is less than y
            // 0 = x equals y
            // 1 = x is greater than y


            return 0;
        }
    }
}
