/*
 * A text box whose template supplies an inner PART_TextBox, from which it reports the caret's
 * 1-based line and column through the read-only Line and Column properties. It also carries
 * watermark text, clear-button settings and a ClearCommand that empties Text. Positions are only
 * tracked after the template is applied, because the selection handler reads the inner box that
 * OnApplyTemplate looks up.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Commands;

namespace CustomElements.Controls;

public class EditBoxDraft : TextBox
{
    public static readonly DependencyProperty LineProperty;
    public static readonly DependencyProperty ColumnProperty;
    public static readonly DependencyProperty WatermarkTextProperty;
    public static readonly DependencyProperty ShowClearButtonProperty;
    public static readonly DependencyProperty ClearButtonStyleProperty;

    /// <summary>
    /// Set in OnApplyTemplate. While it is null, the selection handler does nothing and Line and
    /// Column keep their default of 1.
    /// </summary>
    private TextBox? _innerTextBox;
    
    static EditBoxDraft()
    {
        LineProperty = DependencyProperty.Register("Line", typeof(int), typeof(EditBoxDraft),
            new PropertyMetadata(1));
        ColumnProperty = DependencyProperty.Register("Column", typeof(int), typeof(EditBoxDraft),
            new PropertyMetadata(1));
        
        WatermarkTextProperty = DependencyProperty.Register("WatermarkText", typeof(string),
            typeof(EditBoxDraft), default);
        ShowClearButtonProperty = DependencyProperty.Register("ShowClearButton", typeof(bool?),
            typeof(EditBoxDraft)
            , new PropertyMetadata(false));
        ClearButtonStyleProperty = DependencyProperty.Register("ClearButtonStyle", typeof(Style),
            typeof(EditBoxDraft)
            , default);
        
        DefaultStyleKeyProperty.OverrideMetadata(typeof(EditBoxDraft),
            new FrameworkPropertyMetadata(typeof(EditBoxDraft)));
    }

    public ModelCommand ClearCommand { get; private set; } = new();
    
    public EditBoxDraft()
    {
        // Turns the inner box's caret index into a 1-based position. For the text 'ab', a newline,
        // 'cd' with the caret at index 4, the line index is 1 and that line starts at index 3.
        // Column becomes 4 - 3 + 1 = 2 and Line becomes 2.
        SelectionChanged += (_, _) =>
        {
            if (_innerTextBox is null) return;
            var charPos = _innerTextBox.SelectionStart;
            // A negative caret or line index is skipped, so the last reported position stays in
            // place.
            if (charPos < 0) return;
            var lineIndex = _innerTextBox.GetLineIndexFromCharacterIndex(charPos);
            if (lineIndex < 0) return;
            var lineStartPos = _innerTextBox.GetCharacterIndexFromLineIndex(lineIndex);

            SetValue(ColumnProperty, charPos - lineStartPos + 1);
            SetValue(LineProperty, lineIndex + 1);
        };
        // Running ClearCommand sets Text to empty, which raises the text box's normal text-change
        // handling.
        ClearCommand.Executed += (_, _) => Text = string.Empty;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        
        _innerTextBox = GetTemplateChild("PART_TextBox") as TextBox;
    }
    
    /// <summary>
    /// These have getters only, because the values are written solely by the selection handler
    /// through SetValue.
    /// </summary>
    public int Line => (int)GetValue(LineProperty);
    public int Column => (int)GetValue(ColumnProperty);
    
    public string WatermarkText
    {
        get => (string)GetValue(WatermarkTextProperty);
        set => SetValue(WatermarkTextProperty, value);
    }

    public bool? ShowClearButton
    {
        get => (bool?)GetValue(ShowClearButtonProperty);
        set => SetValue(ShowClearButtonProperty, value);
    }

    public Style ClearButtonStyle
    {
        get => (Style)GetValue(ClearButtonStyleProperty);
        set => SetValue(ClearButtonStyleProperty, value);
    }
}
