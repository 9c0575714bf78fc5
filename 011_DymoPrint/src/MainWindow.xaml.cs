/*
 * Reads one command-line argument as a patient data file path when the window loads, passes the
 * loaded patient to the main view model, then wires the Print and Close commands to their buttons.
 * A wrong argument count, a DataContext that is not a MainVm, a failed Init or any thrown
 * exception shuts the application down. Print is enabled only while the view model has a selected
 * printer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DymoPrint.Model;
using DymoPrint.Vm;

namespace DymoPrint
{
    public partial class MainWindow
    {
        public static RoutedUICommand CmdPrint { get; } = new RoutedUICommand("Print", "CmdPrint", typeof(MainWindow));
        public static RoutedUICommand CmdClose { get; } = new RoutedUICommand("Close", "CmdClose", typeof(MainWindow));

        private MainVm VmMain { get; set; }

        public MainWindow()
        {
            InitializeComponent();
        }

        private void InitCommands()
        {
            CommandBindings.Add(new CommandBinding(CmdPrint, CmdPrintOnExecuted, CmdPrintOnCanExecute));
            PrintButton.Command = CmdPrint;

            CommandBindings.Add(new CommandBinding(CmdClose, CmdCloseOnExecuted, CmdCloseOnCanExecute));
            CloseButton.Command = CmdClose;
        }

        private bool _inited;
        private void MainWindowOnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once for a window, so this guard keeps the setup to the
            // first call.
            if (_inited)
                return;
            _inited = true;

            // Element 0 is the program path, so Skip(1) keeps only user arguments; for example,
            // "app.exe data.json" leaves exactly one entry.
            var list = Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (list.Length != 1)
            {
                Application.Current.Shutdown();
                return;
            }

            var jsonFile = list[0];
            try
            {
                DymoPatientInfo patient = DymoPatientInfo.Load(jsonFile);

                VmMain = DataContext as MainVm;
                if (VmMain == null)
                {
                    Application.Current.Shutdown();
                    return;
                }

                if (!VmMain.Init(this, patient))
                {
                    Application.Current.Shutdown();
                    return;
                }

                Title = "Folder label for " + patient.ClientName;

                // Commands are bound only after VmMain is set, because CmdPrintOnCanExecute
                // dereferences VmMain.
                InitCommands();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Makes WPF re-run every CanExecute handler, so the Print button's enabled state follows
        /// changes to SelectedPrinter.
        /// </summary>
        public void CommandsRefresh()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        #region CMD_PRINT

        private void CmdPrintOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            VmMain.PrintLabelAction();
        }

        private void CmdCloseOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void CmdPrintOnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VmMain.SelectedPrinter != null;
        }

        private void CmdCloseOnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion
    }
}
