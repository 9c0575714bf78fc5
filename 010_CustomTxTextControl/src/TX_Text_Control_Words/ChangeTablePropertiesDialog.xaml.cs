/*
 * Shows a WPF dialog that applies cell background, border color, border width, text color, font
 * name and font size to the tables of a TX Text Control document, optionally only to tables whose
 * cells all share one border or background color. Each setting is a dependency property paired
 * with a boolean flag, and SubmitCommand's enabled state is bound to the six Apply flags through
 * AnyBooleanConverter. After construction, GetTableColors runs through the Dispatcher and collects
 * the distinct colors already used in table cells into TableBrushes, which feed the two filter
 * selectors. SelectBrushCommand opens the Win32 color picker and stores the pick in one of five
 * brush properties, chosen by the command argument. On submit, the filter brushes narrow the table
 * list, the Apply values build one TableCellFormat plus a font change for each remaining table,
 * the caret is restored, and DialogResult ends the dialog.
 */
using CustomElements.Commands;
using CustomElements.Converters;
using CustomTxTextControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using TXTextControl;
using TXTextControl.WPF;

namespace TX_Text_Control_Words {
    /// <summary>
    /// Interaction logic for ChangeTablePropertiesDialog.xaml
    /// </summary>
    public partial class ChangeTablePropertiesDialog : Window {

        /// <summary>
        /// Mirrors the Win32 CHOOSECOLOR structure that ChooseColor reads by reference, so the
        /// field order and types must stay as they are for the marshaled layout to match;
        /// lStructSize is filled from Marshal.SizeOf before each call.
        /// </summary>
        public struct CHOOSECOLOR {
            public int lStructSize;
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public int rgbResult;
            public IntPtr lpCustColors;
            public int Flags;
            public IntPtr lCustData;
            public IntPtr lpfnHook;
            public IntPtr lpTemplateName;
        }

        /// <summary>
        /// Binds the comdlg32 color picker explicitly by entry point; it returns true only when the
        /// user confirms a color, which is then in rgbResult.
        /// </summary>
        [DllImport("comdlg32.dll", EntryPoint = "ChooseColor")]
        private static extern bool ChooseColor(ref CHOOSECOLOR lpChooseColor);
        /// <summary>
        /// Palette for the two filter selectors: a null-brush entry first, then the distinct colors
        /// found in the document's table cells, appended by GetTableColors.
        /// </summary>
        public ObservableCollection<SolidColorBrushPresenter> TableBrushes { get; }
        /// <summary>
        /// Palette for the value selectors, with a fixed set of colors after a null-brush entry;
        /// colors picked through SelectBrushCommand that are not already present are appended.
        /// </summary>
        public ObservableCollection<SolidColorBrushPresenter> ColorBrushes { get; }
        /// <summary>
        /// The properties come in pairs, a value plus a Use or Apply flag. None is registered with
        /// metadata, so each starts at its type's default: false for the flags, 0 for the integers
        /// and null for the brushes and the font name, until the constructor sets them.
        /// </summary>
        public static readonly DependencyProperty TablePatternLineColorBrushProperty = DependencyProperty.Register(nameof(TablePatternLineColorBrush), typeof(SolidColorBrushPresenter), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty UseTablelinePatternProperty = DependencyProperty.Register(nameof(UseTableLinePattern), typeof(bool), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty TablePatternBackgroundColorBrushProperty = DependencyProperty.Register(nameof(TablePatternBackgroundColorBrush), typeof(SolidColorBrushPresenter), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty UseTableBackgroundPatternProperty = DependencyProperty.Register(nameof(UseTableBackgroundPattern), typeof(bool), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty TableLineWidthProperty = DependencyProperty.Register(nameof(TableLineWidth), typeof(int), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty ApplyTableLineWidthProperty = DependencyProperty.Register(nameof(ApplyTableLineWidth), typeof(bool), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty TableLineColorBrushProperty = DependencyProperty.Register(nameof(TableLineColorBrush), typeof(SolidColorBrushPresenter), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty ApplyTablelineColorProperty = DependencyProperty.Register(nameof(ApplyTableLineColor), typeof(bool), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty TableBackgroundColorBrushProperty = DependencyProperty.Register(nameof(TableBackgroundColorBrush), typeof(SolidColorBrushPresenter), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty ApplyTableBackgroundColorProperty = DependencyProperty.Register(nameof(ApplyTableBackgroundColor), typeof(bool), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty TableForegroundColorBrushProperty = DependencyProperty.Register(nameof(TableForegroundColorBrush), typeof(SolidColorBrushPresenter), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty ApplyTableForegroundColorProperty = DependencyProperty.Register(nameof(ApplyTableForegroundColor), typeof(bool), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty TableFontNameProperty = DependencyProperty.Register(nameof(TableFontName), typeof(string), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty ApplyTableFontNameProperty = DependencyProperty.Register(nameof(ApplyTableFontName), typeof(bool), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty TableFontSizeProperty = DependencyProperty.Register(nameof(TableFontSize), typeof(int), typeof(ChangeTablePropertiesDialog));
        public static readonly DependencyProperty ApplyTableFontSizeProperty = DependencyProperty.Register(nameof(ApplyTableFontSize), typeof(bool), typeof(ChangeTablePropertiesDialog));
        /// <summary>
        /// The three commands are wired to their handlers in the constructor; each Name is the
        /// caption text carried by the command.
        /// </summary>
        public NamedModelCommand SubmitCommand { get; } = new NamedModelCommand() { Name = "Apply" };
        public NamedModelCommand CancelCommand { get; } = new NamedModelCommand() { Name = "Cancel" };
        public NamedModelCommand SelectBrushCommand { get; } = new NamedModelCommand() { Name = "Other..." };
        /// <summary>
        /// Names of the font families installed on the machine, read once from a single
        /// InstalledFontCollection when the dialog is created.
        /// </summary>
        public IEnumerable<string> FontNames { get; } = (from font in new System.Drawing.Text.InstalledFontCollection().Families
                                                         select font.Name);
        /// <summary>
        /// Document whose tables are read by GetTableColors and rewritten on submit; it is supplied
        /// by the constructor and never replaced.
        /// </summary>
        private TextControl textControl;
        /// <summary>
        /// Fallback for the border and text colors whenever the chosen presenter holds a null
        /// brush.
        /// </summary>
        private readonly System.Drawing.Color defaultLineColor = System.Drawing.SystemColors.WindowText;
        /// <summary>
        /// Fallback for the cell background whenever the chosen presenter holds a null brush:
        /// opaque white, with all four ARGB components at 255.
        /// </summary>
        private readonly System.Drawing.Color defaultBackgroundColor = System.Drawing.Color.FromArgb(255, 255, 255, 255);

        public SolidColorBrushPresenter TablePatternLineColorBrush {
            get { return (SolidColorBrushPresenter)GetValue(TablePatternLineColorBrushProperty); }
            set { SetValue(TablePatternLineColorBrushProperty, value); }
        }
        public bool UseTableLinePattern {
            get { return (bool)GetValue(UseTablelinePatternProperty); }
            set { SetValue(UseTablelinePatternProperty, value); }
        }

        public SolidColorBrushPresenter TablePatternBackgroundColorBrush {
            get { return (SolidColorBrushPresenter)GetValue(TablePatternBackgroundColorBrushProperty); }
            set { SetValue(TablePatternBackgroundColorBrushProperty, value); }
        }
        public bool UseTableBackgroundPattern {
            get { return (bool)GetValue(UseTableBackgroundPatternProperty); }
            set { SetValue(UseTableBackgroundPatternProperty, value); }
        }
        public int TableLineWidth {
            get { return (int)GetValue(TableLineWidthProperty); }
            set { SetValue(TableLineWidthProperty, value); }
        }
        public bool ApplyTableLineWidth {
            get { return (bool)GetValue(ApplyTableLineWidthProperty); }
            set { SetValue(ApplyTableLineWidthProperty, value); }
        }
        public SolidColorBrushPresenter TableLineColorBrush {
            get { return (SolidColorBrushPresenter)GetValue(TableLineColorBrushProperty); }
            set { SetValue(TableLineColorBrushProperty, value); }
        }
        public bool ApplyTableLineColor {
            get { return (bool)GetValue(ApplyTablelineColorProperty); }
            set { SetValue(ApplyTablelineColorProperty, value); }
        }
        public SolidColorBrushPresenter TableBackgroundColorBrush {
            get { return (SolidColorBrushPresenter)GetValue(TableBackgroundColorBrushProperty); }
            set { SetValue(TableBackgroundColorBrushProperty, value); }
        }
        public bool ApplyTableBackgroundColor {
            get { return (bool)GetValue(ApplyTableBackgroundColorProperty); }
            set { SetValue(ApplyTableBackgroundColorProperty, value); }
        }
        public SolidColorBrushPresenter TableForegroundColorBrush {
            get { return (SolidColorBrushPresenter)GetValue(TableForegroundColorBrushProperty); }
            set { SetValue(TableForegroundColorBrushProperty, value); }
        }
        public bool ApplyTableForegroundColor {
            get { return (bool)GetValue(ApplyTableForegroundColorProperty); }
            set { SetValue(ApplyTableForegroundColorProperty, value); }
        }
        public string TableFontName {
            get { return (string)GetValue(TableFontNameProperty); }
            set { SetValue(TableFontNameProperty, value); }
        }
        public bool ApplyTableFontName {
            get { return (bool)GetValue(ApplyTableFontNameProperty); }
            set { SetValue(ApplyTableFontNameProperty, value); }
        }
        public int TableFontSize {
            get { return (int)GetValue(TableFontSizeProperty); }
            set { SetValue(TableFontSizeProperty, value); }
        }

        public bool ApplyTableFontSize {
            get { return (bool)GetValue(ApplyTableFontSizeProperty); }
            set { SetValue(ApplyTableFontSizeProperty, value); }
        }

        /// <summary>
        /// Handlers must be attached and the collections filled before the first property
        /// assignments, because those assignments take entries from ColorBrushes.
        /// </summary>
        public ChangeTablePropertiesDialog(TextControl textControl) {
            InitializeComponent();
            this.textControl = textControl;

            SubmitCommand.Executed += SubmitCommand_Executed;
            CancelCommand.Executed += CancelCommand_Executed;
            SelectBrushCommand.Executed += SelectBrushCommand_Executed;

            // Starts with only the null entry, so the filter selectors have something to show
            // before the queued color scan has run.
            TableBrushes = new ObservableCollection<SolidColorBrushPresenter>() {
                new SolidColorBrushPresenter(null)
            };
            ColorBrushes = new ObservableCollection<SolidColorBrushPresenter>() {
                new SolidColorBrushPresenter(null),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.White)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Black)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Gray)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.DarkGray)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.LightGray)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Red)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.DarkRed)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.IndianRed)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Green)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.DarkGreen)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.LightGreen)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Blue)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.DarkBlue)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.LightBlue)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Yellow)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.LightGoldenrodYellow)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.LightYellow)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Cyan)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.DarkCyan)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.LightCyan)),
                new SolidColorBrushPresenter(new SolidColorBrush(Colors.Magenta))
            };


            // The first entry holds a null brush. On submit a null brush maps to defaultLineColor
            // or defaultBackgroundColor.
            TableLineColorBrush = ColorBrushes.First();
            TableForegroundColorBrush = ColorBrushes.First();
            TableBackgroundColorBrush = ColorBrushes.First();
            // Default font choices shown in the dialog; the size is in the unit ChangeTableFont
            // multiplies by 20, so 6 is sent to the document as 120.
            TableFontName = "Segoe UI";
            TableFontSize = 6;


            // Submit is enabled from a combination of all six Apply flags; the two Use pattern
            // flags are not part of it, so a filter alone cannot enable Apply.
            MultiBinding mb = new MultiBinding() {
                Converter = new AnyBooleanConverter()
            };
            mb.Bindings.Add(new Binding(nameof(ApplyTableBackgroundColor)) {
                Source = this
            });
            mb.Bindings.Add(new Binding(nameof(ApplyTableLineColor)) {
                Source = this
            });
            mb.Bindings.Add(new Binding(nameof(ApplyTableLineWidth)) {
                Source = this
            });
            mb.Bindings.Add(new Binding(nameof(ApplyTableForegroundColor)) {
                Source = this
            });
            mb.Bindings.Add(new Binding(nameof(ApplyTableFontName)) {
                Source = this
            });
            mb.Bindings.Add(new Binding(nameof(ApplyTableFontSize)) {
                Source = this
            });
            // The binding targets the command object itself, so any control using SubmitCommand
            // picks up the enabled state without its own binding.
            BindingOperations.SetBinding(SubmitCommand, ModelCommand.IsEnabledProperty, mb);

            // The text control may only be read on the UI thread, so the scan is queued on the
            // Dispatcher. GetTableColors hands the results back through the Dispatcher.
            Dispatcher.BeginInvoke(new Action(GetTableColors));
        }

        /// <summary>
        /// Scans every cell of every table and keeps each background and border color once, in the
        /// order first met. List.Contains uses System.Drawing.Color equality, so two colors with
        /// the same ARGB value but a different named-color identity are both kept. The brushes are
        /// added in a second queued step, which also resets both filter selections to the null
        /// entry at index 0.
        /// </summary>
        private void GetTableColors() {
            var tableColors = new List<System.Drawing.Color>();
            textControl.Tables.OfType<Table>().ToList()
                .ForEach(table => table.Cells.OfType<TableCell>().ToList()
                    .ForEach(tableCell => {
                        if(!tableColors.Contains(tableCell.CellFormat.BackColor)) {
                            tableColors.Add(tableCell.CellFormat.BackColor);
                        }
                        if(!tableColors.Contains(tableCell.CellFormat.LeftBorderColor)) {
                            tableColors.Add(tableCell.CellFormat.LeftBorderColor);
                        }
                        if(!tableColors.Contains(tableCell.CellFormat.TopBorderColor)) {
                            tableColors.Add(tableCell.CellFormat.TopBorderColor);
                        }
                        if(!tableColors.Contains(tableCell.CellFormat.RightBorderColor)) {
                            tableColors.Add(tableCell.CellFormat.RightBorderColor);
                        }
                        if(!tableColors.Contains(tableCell.CellFormat.BottomBorderColor)) {
                            tableColors.Add(tableCell.CellFormat.BottomBorderColor);
                        }
                    }
                )
            );
            Dispatcher.BeginInvoke(new Action(() => {
                tableColors.ForEach(tableColor => {
                    // Copies all four channels, including alpha, from the System.Drawing color
                    // into a WPF color so the brush renders exactly the stored cell color.
                    var color = new Color() {
                        A = tableColor.A,
                        R = tableColor.R,
                        G = tableColor.G,
                        B = tableColor.B,
                    };
                    TableBrushes.Add(new SolidColorBrushPresenter(new SolidColorBrush(color)));
                });
                // Index 0 is still the null-brush entry created in the constructor, so both
                // filters start with no color chosen.
                TablePatternLineColorBrush = TableBrushes.First();
                TablePatternBackgroundColorBrush = TableBrushes.First();
            }));
        }

        /// <summary>
        /// Builds one format holding only the requested parts: a null argument leaves that part
        /// unset, and a line width or line color is applied to all four borders alike. For example,
        /// (null, Red, 2) yields red borders two units wide and no background setting.
        /// </summary>
        private TableCellFormat CreateCellFormat(System.Drawing.Color? backColor, System.Drawing.Color? lineColor, int? lineWidth) {
            var cellFormat = new TableCellFormat();
            if (backColor.HasValue) {
                cellFormat.BackColor = backColor.Value;
            }
            if (lineWidth.HasValue) {
                cellFormat.LeftBorderWidth = lineWidth.Value;
                cellFormat.TopBorderWidth = lineWidth.Value;
                cellFormat.RightBorderWidth = lineWidth.Value;
                cellFormat.BottomBorderWidth = lineWidth.Value;
            }
            if (lineColor.HasValue) {
                cellFormat.LeftBorderColor = lineColor.Value;
                cellFormat.TopBorderColor = lineColor.Value;
                cellFormat.RightBorderColor = lineColor.Value;
                cellFormat.BottomBorderColor = lineColor.Value;
            }
            return cellFormat;
        }
        /// <summary>
        /// Assigns the one shared format object to every cell of the table; the caller builds it
        /// once and passes it for all selected tables.
        /// </summary>
        private void ChangeTableProperties(Table table, TableCellFormat cellFormat) {
            table.Cells.OfType<TableCell>().ToList()
                .ForEach(cell => {
                    cell.CellFormat = cellFormat;
                });
        }
        /// <summary>
        /// Text formatting is applied through the selection, so the whole table is selected first;
        /// when all three arguments are null it returns before selecting, leaving the selection
        /// untouched.
        /// </summary>
        private void ChangeTableFont(Table table, System.Drawing.Color? foreColor, string fontName, int? fontSize) {
            if(foreColor == null && fontName == null && fontSize == null) {
                return;
            }
            table.Select();
            if(foreColor != null) {
                textControl.Selection.ForeColor = foreColor.Value;
            }
            if(fontName != null) {
                textControl.Selection.FontName = fontName;
            }
            if(fontSize != null) {
                // The dialog value is multiplied by 20 before it reaches the document, so a size
                // of 12 is sent as 240.
                textControl.Selection.FontSize = fontSize.Value * 20;
            }
        }

        /// <summary>
        /// The command argument names which of the five brush properties to edit; an unknown or
        /// missing argument leaves activePresenter null, the picker opens with black, and a
        /// confirmed pick is added to ColorBrushes but assigned to no property.
        /// </summary>
        private void SelectBrushCommand_Executed(object sender, DoWorkEventArgs e) {
            var activeColor = 0;
            SolidColorBrushPresenter activePresenter = null;
            switch(e.Argument as string) {
                case "tableLine":
                    activePresenter = TableLineColorBrush;
                    break;
                case "tableForeground":
                    activePresenter = TableForegroundColorBrush;
                    break;
                case "tableBackground":
                    activePresenter = TableBackgroundColorBrush;
                    break;
                case "tableLinePattern":
                    activePresenter = TablePatternLineColorBrush;
                    break;
                case "tableBackgroundPattern":
                    activePresenter = TablePatternBackgroundColorBrush;
                    break;
            }
            // A null-brush presenter also keeps the starting color 0; otherwise the current color
            // becomes a Win32 COLORREF with alpha dropped, where ToWin32 puts red in the low byte,
            // so R=255, G=128, B=0 gives 0x000080FF.
            if(activePresenter?.ColorBrush != null) {
                var color = activePresenter.ColorBrush.Color;
                activeColor = System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(color.R, color.G, color.B));
            }

            SolidColorBrush selectedColorBrush = null;
            // The dialog's window handle makes the picker owned by this window.
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            CHOOSECOLOR cc = new CHOOSECOLOR();
            cc.lStructSize = Marshal.SizeOf(cc);
            cc.hwndOwner = hWnd;
            cc.rgbResult = activeColor;
            cc.Flags = 0x0001 | // RGBINIT
                       0x0002 | // FULLOPEN
                       0x0004 | // PREVENTFULLOPEN
                       0x0100 | // ANYCOLOR
                       0x0200;
            // The picker needs a buffer of 16 COLORREF values for its custom-color slots; it is
            // taken from COM task memory and freed right after the call, whether or not a color
            // was chosen.
            cc.lpCustColors = Marshal.AllocCoTaskMem(16 * sizeof(int));
            if(ChooseColor(ref cc)) {
                // Unpacks the COLORREF byte by byte: red from bits 0 to 7, green from 8 to 15,
                // blue from 16 to 23, so 0x00FF8000 gives R=0x00, G=0x80, B=0xFF.
                var color = Color.FromRgb(
                    (byte)(cc.rgbResult & 0xff),
                    (byte)((cc.rgbResult >> 8) & 0xff),
                    (byte)((cc.rgbResult >> 16) & 0xff)
                    );
                selectedColorBrush = new SolidColorBrush(color);
            }
            Marshal.FreeCoTaskMem(cc.lpCustColors);

            // A cancelled picker leaves every property and palette unchanged.
            if(selectedColorBrush == null) {
                return;
            }
            // Reuses an existing ColorBrushes entry with the same color so the list does not grow
            // with duplicates; the null entry is skipped because its brush is null.
            var matchingPresenter = ColorBrushes.FirstOrDefault(item => item.ColorBrush?.Color == selectedColorBrush.Color);
            if(matchingPresenter == null) {
                var newPresenter = new SolidColorBrushPresenter(selectedColorBrush);
                ColorBrushes.Add(newPresenter);
                activePresenter = newPresenter;
            } else {
                activePresenter = matchingPresenter;
            }

            // Same argument mapping as the switch above, now storing the matched or new presenter
            // in the chosen property.
            switch(e.Argument as string) {
                case "tableLine":
                    TableLineColorBrush = activePresenter;
                    break;
                case "tableForeground":
                    TableForegroundColorBrush = activePresenter;
                    break;
                case "tableBackground":
                    TableBackgroundColorBrush = activePresenter;
                    break;
                case "tableLinePattern":
                    TablePatternLineColorBrush = activePresenter;
                    break;
                case "tableBackgroundPattern":
                    TablePatternBackgroundColorBrush = activePresenter;
                    break;
            }
        }

        /// <summary>
        /// Works in two phases: the pattern brushes choose which tables are affected, then the
        /// Apply brushes and values decide what is written into them.
        /// </summary>
        private void SubmitCommand_Executed(object sender, DoWorkEventArgs e) {
            if(textControl.Tables == null) {
                return;
            }
            // The fallback goes through ToArgb and FromArgb so the comparison below is by ARGB
            // value; System.Drawing.Color equality treats a named system color such as WindowText
            // as different from a plain color with the same value.
            var lineDrawingColor = TablePatternLineColorBrush?.ColorBrush?.Color is Color temp ? System.Drawing.Color.FromArgb(temp.A, temp.R, temp.G, temp.B) : System.Drawing.Color.FromArgb(defaultLineColor.ToArgb());
            var bacDrawingColor = TablePatternBackgroundColorBrush?.ColorBrush?.Color is Color temp2 ? System.Drawing.Color.FromArgb(temp2.A, temp2.R, temp2.G, temp2.B) : defaultBackgroundColor;
            IEnumerable<Table> tables = textControl.Tables.OfType<Table>();
            // Keeps only tables whose cells all have the filter color on all four borders; a table
            // with no cells passes, since All is true on an empty sequence.
            if(UseTableLinePattern) {
                tables = tables.Where(table => table.Cells.OfType<TableCell>()
                    .All(cell => 
                        cell.CellFormat.LeftBorderColor == lineDrawingColor &&
                        cell.CellFormat.TopBorderColor == lineDrawingColor &&
                        cell.CellFormat.RightBorderColor == lineDrawingColor &&
                        cell.CellFormat.BottomBorderColor == lineDrawingColor
                    )
                );
            }
            // Applied after the border filter, so with both flags set a table must match both
            // colors to be kept.
            if(UseTableBackgroundPattern) {
                tables = tables.Where(table => table.Cells.OfType<TableCell>()
                    .All(cell => cell.CellFormat.BackColor == bacDrawingColor));
            }
            // The lazy query is turned into a list here, so the choice of tables is made against
            // the cell colors before any cell is rewritten below.
            var selectedTables = tables.ToList();

            // The filter colors are no longer needed, so both variables are reused for the values
            // to write, now taken from the Apply brushes with the plain default colors as
            // fallback.
            lineDrawingColor = TableLineColorBrush?.ColorBrush?.Color is Color temp3 ? System.Drawing.Color.FromArgb(temp3.A, temp3.R, temp3.G, temp3.B) : defaultLineColor;
            bacDrawingColor = TableBackgroundColorBrush?.ColorBrush?.Color is Color temp4 ? System.Drawing.Color.FromArgb(temp4.A, temp4.R, temp4.G, temp4.B) : defaultBackgroundColor;
            // Each part passes its value only when its Apply flag is set and null otherwise, so
            // CreateCellFormat leaves unapplied parts out of the format.
            var cellFormat = CreateCellFormat(ApplyTableBackgroundColor ? (System.Drawing.Color?)bacDrawingColor : null, ApplyTableLineColor ? (System.Drawing.Color?)lineDrawingColor : null, ApplyTableLineWidth ? (int?)TableLineWidth : null);
            var foreDrawingColor = TableForegroundColorBrush?.ColorBrush?.Color is Color temp5 ? System.Drawing.Color.FromArgb(temp5.A, temp5.R, temp5.G, temp5.B) : defaultLineColor;
            // ChangeTableFont moves the selection to each table, so the caret position is saved
            // first.
            var selectionStart = textControl.Selection.Start;
            foreach(var currentTable in selectedTables) {
                ChangeTableProperties(currentTable, cellFormat);
                ChangeTableFont(currentTable, ApplyTableForegroundColor ? (System.Drawing.Color?)foreDrawingColor : null, ApplyTableFontName ? TableFontName : null, ApplyTableFontSize ? (int?)TableFontSize : null);
            }
            // Puts the caret back at the saved start with an empty selection; any earlier
            // selection length is not restored.
            textControl.Select(selectionStart, 0);
            // Setting DialogResult to true closes a dialog shown with ShowDialog and returns true
            // to its caller.
            DialogResult = true;
        }

        /// <summary>
        /// Closes the dialog with a false result without touching the document.
        /// </summary>
        private void CancelCommand_Executed(object sender, DoWorkEventArgs e) {
            DialogResult = false;
        }
    }
}
