using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CustomElements.Controls;

/// <summary>
/// Phone number entry split over three template text boxes; Text holds the joined digits and the
/// groups are derived from it, or it from them.
/// </summary>
public class PhoneNumberEditBox : EditBox
{
    /// <summary>
    /// Guards the two-way sync: splitting Text sets the groups, whose change callbacks would join
    /// them back into Text and recurse.
    /// </summary>
    private bool _isParsing;

    private TextBox? _numberGroup1TextBox;
    private TextBox? _numberGroup2TextBox;
    private TextBox? _numberGroup3TextBox;

    public static readonly DependencyProperty PrefixProperty;
    public static readonly DependencyProperty DisallowedPatternProperty;
    public static readonly DependencyProperty SeparationStringProperty;
    public static readonly DependencyProperty PrefixStyleProperty;
    public static readonly DependencyProperty SeparatorStyleProperty;
    public static readonly DependencyProperty TextStyleProperty;
    public static readonly DependencyProperty NumberGroup1Property;
    public static readonly DependencyProperty NumberGroup2Property;
    public static readonly DependencyProperty NumberGroup3Property;

    static PhoneNumberEditBox()
    {
        PrefixProperty = DependencyProperty.Register("Prefix", typeof(string),
            typeof(PhoneNumberEditBox), default);
        DisallowedPatternProperty = DependencyProperty.Register("DisallowedPattern", typeof(string),
            typeof(PhoneNumberEditBox), default);
        SeparationStringProperty = DependencyProperty.Register("SeparationString", typeof(string),
            typeof(PhoneNumberEditBox), default);
        PrefixStyleProperty = DependencyProperty.Register("PrefixStyle", typeof(Style),
            typeof(PhoneNumberEditBox), default);
        SeparatorStyleProperty = DependencyProperty.Register("SeparatorStyle", typeof(Style),
            typeof(PhoneNumberEditBox), default);
        TextStyleProperty = DependencyProperty.Register("TextStyle", typeof(Style),
            typeof(PhoneNumberEditBox), default);
        
        NumberGroup1Property = DependencyProperty.Register("NumberGroup1", typeof(string), typeof(PhoneNumberEditBox),
            new PropertyMetadata((d, _) => (d as PhoneNumberEditBox)?.JoinText()));
        NumberGroup2Property = DependencyProperty.Register("NumberGroup2", typeof(string), typeof(PhoneNumberEditBox),
            new PropertyMetadata((d, _) => (d as PhoneNumberEditBox)?.JoinText()));
        NumberGroup3Property = DependencyProperty.Register("NumberGroup3", typeof(string), typeof(PhoneNumberEditBox),
            new PropertyMetadata((d, _) => (d as PhoneNumberEditBox)?.JoinText()));
        
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PhoneNumberEditBox),
            new FrameworkPropertyMetadata(typeof(PhoneNumberEditBox)));
    }
    
    public PhoneNumberEditBox()
    {
        ClearCommand.Executed += (_, _) => Text = string.Empty;
    }
    
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _numberGroup1TextBox = GetTemplateChild("PART_NumberGroup1TextBox") as TextBox;
        _numberGroup2TextBox = GetTemplateChild("PART_NumberGroup2TextBox") as TextBox;
        _numberGroup3TextBox = GetTemplateChild("PART_NumberGroup3TextBox") as TextBox;

        // All three parts are required; if any is missing no keyboard or clipboard handling is
        // attached.
        if (_numberGroup1TextBox is null || _numberGroup2TextBox is null || _numberGroup3TextBox is null) return;

        // Handlers are removed before adding because the template can be applied more than once,
        // which would otherwise attach them twice.
        _numberGroup1TextBox.PreviewKeyDown -= NumberGroupTextBox_KeyDown;
        _numberGroup2TextBox.PreviewKeyDown -= NumberGroupTextBox_KeyDown;
        _numberGroup3TextBox.PreviewKeyDown -= NumberGroupTextBox_KeyDown;
        
        DataObject.RemoveCopyingHandler(_numberGroup1TextBox, NumberGroupTextBox_Copy);
        DataObject.RemoveCopyingHandler(_numberGroup2TextBox, NumberGroupTextBox_Copy);
        DataObject.RemoveCopyingHandler(_numberGroup3TextBox, NumberGroupTextBox_Copy);
        
        DataObject.RemovePastingHandler(_numberGroup1TextBox, NumberGroupTextBox_Paste);
        DataObject.RemovePastingHandler(_numberGroup2TextBox, NumberGroupTextBox_Paste);
        DataObject.RemovePastingHandler(_numberGroup3TextBox, NumberGroupTextBox_Paste);
        
        _numberGroup1TextBox.PreviewKeyDown += NumberGroupTextBox_KeyDown;
        _numberGroup2TextBox.PreviewKeyDown += NumberGroupTextBox_KeyDown;
        _numberGroup3TextBox.PreviewKeyDown += NumberGroupTextBox_KeyDown;
        
        DataObject.AddCopyingHandler(_numberGroup1TextBox, NumberGroupTextBox_Copy);
        DataObject.AddCopyingHandler(_numberGroup2TextBox, NumberGroupTextBox_Copy);
        DataObject.AddCopyingHandler(_numberGroup3TextBox, NumberGroupTextBox_Copy);
                
        DataObject.AddPastingHandler(_numberGroup1TextBox, NumberGroupTextBox_Paste);
        DataObject.AddPastingHandler(_numberGroup2TextBox, NumberGroupTextBox_Paste);
        DataObject.AddPastingHandler(_numberGroup3TextBox, NumberGroupTextBox_Paste);
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        // The base handler is not called, so TextChanged is not raised from this override.
        if (_isParsing) return;
        
        _isParsing = true;
        SplitText();
        _isParsing = false;
    }

    private void JoinText()
    {
        if (_isParsing) return; ;
        
        _isParsing = true;
        // Joining ignores the prefix and separator, so Text holds only the group contents.
        Text = NumberGroup1 + NumberGroup2 + NumberGroup3;
        _isParsing = false;
    }

    private void SplitText()
    {
        // Groups are 3, 3 and the rest: "12345678" gives "123", "456", "78"; "12" gives "12", "",
        // "".
        if (Text.Length < 3)
        {
            NumberGroup1 = Text;
            NumberGroup2 = string.Empty;
            NumberGroup3 = string.Empty;
            
            return;
        }
        
        NumberGroup1 = Text.Substring(0, 3);
        
        if (Text.Length < 6)
        {
            NumberGroup2 = Text.Substring(3);
            NumberGroup3 = string.Empty;
            
            return;
        }
        
        NumberGroup2 = Text.Substring(3, 3);
        NumberGroup3 = Text.Substring(6);
    }

    private void NumberGroupTextBox_Copy(object sender, DataObjectCopyingEventArgs e)
    {
        // Copy from any group puts the whole joined number on the clipboard, not just the selected
        // part.
        e.DataObject.SetData(DataFormats.UnicodeText, Text);
    }

    private void NumberGroupTextBox_Paste(object sender, DataObjectPastingEventArgs e)
    {
        if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
        {
            return;
        }
        
        // Pasted text replaces the full number and is re-split by OnTextChanged; the default paste
        // into the single group is cancelled.
        var pastedDigits = Regex.Replace(e.SourceDataObject.GetData(DataFormats.UnicodeText) as string ?? string.Empty, "[^0-9]", string.Empty);
        var maxLength = _numberGroup1TextBox!.MaxLength + _numberGroup2TextBox!.MaxLength + _numberGroup3TextBox!.MaxLength;
        Text = maxLength > 0 && pastedDigits.Length > maxLength ? pastedDigits.Substring(0, maxLength) : pastedDigits;

        e.CancelCommand();
    }

    private void NumberGroupTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        var textBox = sender as TextBox;
        
        // Matches key names such as D5 from the main keyboard row; numpad keys are named
        // differently and fall to the default case, which blocks them.
        var numberKeyDown = new Regex("D[0-9]");

        // Если клавиша - число
        if (numberKeyDown.Match(e.Key.ToString()).Success)
        {
            // Если клавиша - число 
            // И TextBox - это PART_NumberGroup1
            if (textBox == _numberGroup1TextBox)
            {
                // Если есть разрешение на запрет ввода числа в определённое место
                if (!string.IsNullOrEmpty(DisallowedPattern))
                {
                    // DisallowedPattern is matched against the key name, e.g. "D0", not against
                    // the digit character.
                    var disallowedPattern = new Regex(DisallowedPattern);

                    // Определённое место - первый символ
                    // Паттерн запрета соблюдается
                    if (textBox.SelectionStart == 0 && disallowedPattern.Match(e.Key.ToString()).Success)
                    {
                        e.Handled = true;
                        
                        return;
                    }
                }
                
                string? shiftRightForGroup2 = default;
                
                // Caret at the end of a full first group moves input to the start of the second
                // group.
                if (textBox.SelectionStart == textBox.MaxLength)
                {
                    // В PART_NumberGroup1 допустимо написать максимум MaxLength чисел
                    // Если в первой группе чисел записано MaxLength символов
                    // Значит - можно начать ввод чисел во вторую группу
                    
                    _numberGroup2TextBox.Focus();
                    _numberGroup2TextBox.SelectionStart = 0;
                }
                else
                {
                    // В PART_NumberGroup1 чисел записано менее MaxLength символов
                    
                    // В PART_NumberGroup3 допустимо написать максимум MaxLength чисел. 
                    // Если в последней группе чисел записано MaxLength символов
                    // Значит - больше нет места для записи числа.
                    
                    shiftRightForGroup2 = _numberGroup3TextBox.Text.Length == _numberGroup3TextBox.MaxLength
                        ? default
                        : ShiftRight(_numberGroup1TextBox);
                }
                
                // Если в PART_NumberGroup3 есть сдвигаемый символ, который туда попал при сдвиге символа из
                // PART_NumberGroup1
                var shiftRightForGroup3 = string.IsNullOrEmpty(shiftRightForGroup2) || _numberGroup3TextBox.Text.Length == _numberGroup3TextBox.MaxLength
                    ? default
                    : ShiftRight(_numberGroup2TextBox);
                
                // The digit pushed out of group 1 enters group 2 first; only then is group 2's
                // overflow digit placed into group 3.
                if (!string.IsNullOrEmpty(shiftRightForGroup2))
                {
                    _numberGroup2TextBox.Text = _numberGroup2TextBox.Text.Insert(0, shiftRightForGroup2);
                    
                    if (!string.IsNullOrEmpty(shiftRightForGroup3))
                    {
                        ShiftRight(_numberGroup3TextBox);
                        _numberGroup3TextBox.Text = _numberGroup3TextBox.Text.Insert(0, shiftRightForGroup3);
                    }
                }
                
                return;
            }
            // Если клавиша - число 
            // И TextBox - это PART_NumberGroup2
             if (textBox == _numberGroup2TextBox)
            {
                // Same overflow scheme as group 1, one level down: a full group 2 pushes its last
                // digit into group 3 unless group 3 is full.
                var shiftRightForGroup3 = default(string);
                
                // Определение перехода в PART_NumberGroup3
                
                if (textBox?.SelectionStart == textBox?.MaxLength)
                {
                    // В PART_NumberGroup2 допустимо написать максимум MaxLength чисел

                    // Если в средней группе чисел записано MaxLength символов
                    // Значит - можно начать ввод чисел в третью группу
                    
                    _numberGroup3TextBox.Focus();
                    _numberGroup3TextBox.SelectionStart = 0;
                }
                else
                {
                    // В PART_NumberGroup2 чисел записано менее MaxLength символов

                    // В PART_NumberGroup3 допустимо написать максимум MaxLength чисел. 
                    // Если в последней группе чисел записано MaxLength символов
                    // Значит - больше нет места для записи числа.

                    shiftRightForGroup3 = _numberGroup3TextBox.Text.Length == _numberGroup3TextBox.MaxLength
                        ? default
                        : ShiftRight(_numberGroup2TextBox);
                }
                
                if (!string.IsNullOrEmpty(shiftRightForGroup3))
                {
                    ShiftRight(_numberGroup3TextBox);
                    _numberGroup3TextBox.Text = _numberGroup3TextBox.Text.Insert(0, shiftRightForGroup3);
                }
                
                return;
            }
            
            // Если клавиша - число 
            // И TextBox - это PART_NumberGroup3
            if (textBox == _numberGroup3TextBox)
            {
                // При достижении MaxLength просто нужно остановиться. Если продолжать - Text обнуляется

                return;
            }
        }
        
        switch (e.Key)
        {
            // Если клавиша - BackSpace; КарСтрлка = 0
            // И TextBox - это PART_NumberGroup2
            case Key.Back:
            {
                // Backspace inside a group edits normally; only at position 0 does focus move to
                // the previous group.
                if (textBox?.SelectionStart != 0) return;
                
                // Переходим влево в блок PART_NumberGroup1
                if (textBox == _numberGroup2TextBox)
                {
                    _numberGroup1TextBox.SelectionStart = _numberGroup1TextBox.MaxLength;
                    _numberGroup1TextBox.Focus();
                }
                
                // Если клавиша - BackSpace; КарСтрлка = 0
                // И TextBox - это PART_NumberGroup3
                // Переходим влево в блок PART_NumberGroup2
                if (textBox == _numberGroup3TextBox)
                {
                    _numberGroup2TextBox.SelectionStart = _numberGroup2TextBox.MaxLength;
                    _numberGroup2TextBox.Focus();
                }
                return;
            }
            // Если клавиша - ArrowRight; КарСтрлка = MaxLength
            // И TextBox - это PART_NumberGroup1 или PART_NumberGroup2
            case Key.Right:
                // Right arrow jumps only from the end of a group; elsewhere it moves the caret as
                // usual.
                if (textBox?.SelectionStart != textBox?.MaxLength) return;
                
                // Переходим вправо в блок PART_NumberGroup2
                if (textBox == _numberGroup1TextBox)
                {
                    _numberGroup2TextBox.SelectionStart = 0;
                    _numberGroup2TextBox.Focus();
                }
                
                // Если клавиша - ArrowRight; КарСтрлка = MaxLength
                // И TextBox - это PART_NumberGroup2
                // Переходим вправо в блок PART_NumberGroup3
                
                if (textBox == _numberGroup2TextBox)
                {
                    _numberGroup3TextBox.SelectionStart = 0;
                    _numberGroup3TextBox.Focus();
                }
                e.Handled = true;

                return;

            
            case Key.Left:
                // Left arrow at the start of a group moves to the end of the previous group's
                // actual text, not to MaxLength.
                if (textBox?.SelectionStart != 0) return;
                
                // Если клавиша - ArrowLeft; КарСтрлка = 0
                // И TextBox - это PART_NumberGroup2
                // ПЕреходим влево в блок PART_NumberGroup1
                
                if (textBox == _numberGroup2TextBox)
                {
                    _numberGroup1TextBox.SelectionStart = _numberGroup1TextBox.Text.Length;
                    _numberGroup1TextBox.Focus();
                }
                
                // Если клавиша - ArrowLeft; КарСтрлка = 0
                // И TextBox - это PART_NumberGroup3
                // ПЕреходим влево в блок PART_NumberGroup2
                if (textBox == _numberGroup3TextBox)
                {
                    _numberGroup2TextBox.SelectionStart = _numberGroup2TextBox.Text.Length;
                    _numberGroup2TextBox.Focus();
                }
                e.Handled = true;

                return;
            case Key.Home:
                // записать PhoneNumerEditBox начиная с первого символа
                // без разницы, в какой части находится при кнопке Home

                _numberGroup1TextBox.Focus();
                _numberGroup1TextBox.SelectionStart = 0;

                e.Handled = true;
                
                return;
            case Key.End:
                // записать PhoneNumerEditBox начиная с последнего символа
                // без разницы, в какой части находится при кнопке End

                _numberGroup3TextBox.Focus();
                _numberGroup3TextBox.SelectionStart = _numberGroup3TextBox.MaxLength;

                e.Handled = true;
                
                return;
            // Ctrl+A, Ctrl+C and Ctrl+V pass through so select-all and the clipboard handlers
            // still work.
            case Key.A or Key.C or Key.V when Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl):
                return;
            
            case Key.Tab: case Key.Delete: return;
            
            // Any other key, letters and punctuation included, is swallowed, so only digits and
            // the navigation keys above reach the text boxes.
            default:
                e.Handled = true;
                
                return;
        }
    }
    
    // Сдвиг одного символа вправо
    private static string? ShiftRight(TextBox textBox)
    {
        // Если длина текста в textBox не равна свойству textBox.MaxLength
        // То метод завершается
        if (textBox.Text.Length != textBox.MaxLength) return default;
        
        // Получаем позицию курсора в TextBox.- SelectionStart(курсор)
        var selectionStart = textBox.SelectionStart;

        // Сохраняем последний символ
        //  Text c "(123" до сокращения
        //  lastChar равен "3"
        var lastChar = textBox.Text[textBox.Text.Length - 1];
    
        // Сокращаем текст на один последний символ
        // Text c "(123" до сокращения
        // Text с "(12" после сокращения
        CutOff(textBox);
        // Shortening the text resets the caret, so the saved position is restored to keep typing
        // where it was.
        textBox.SelectionStart = selectionStart;
        
        // Возвращаем lastChar самый правый символ
        return lastChar.ToString();
    }

    // Сокращение текста на 1 последний символ
    private static void CutOff(TextBox textBox)
    {
        // Если текст не пустой (длина не меньше 1)
        // То происходит сокращение на один последний символ
        if (textBox.Text.Length < 1) return;

        // Удаление последнего символа
        // Length - 1: Длина минус одна
        textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
    }
    
    public string Prefix
    {
        get => (string)GetValue(PrefixProperty);
        set => SetValue(PrefixProperty, value);
    }

    public string DisallowedPattern
    {
        get => (string)GetValue(DisallowedPatternProperty);
        set => SetValue(DisallowedPatternProperty, value);
    }

    public string SeparationString
    {
        get => (string)GetValue(SeparationStringProperty);
        set => SetValue(SeparationStringProperty, value);
    }
    public Style PrefixStyle
    {
        get => (Style)GetValue(PrefixStyleProperty);
        set => SetValue(PrefixStyleProperty, value);
    }

    public Style SeparatorStyle
    {
        get => (Style)GetValue(SeparatorStyleProperty);
        set => SetValue(SeparatorStyleProperty, value);
    }

    public Style TextStyle
    {
        get => (Style)GetValue(TextStyleProperty);
        set => SetValue(TextStyleProperty, value);
    }

    private string NumberGroup1
    {
        get => (string)GetValue(NumberGroup1Property);
        set => SetValue(NumberGroup1Property, value);
    }

    private string NumberGroup2
    {
        get => (string)GetValue(NumberGroup2Property);
        set => SetValue(NumberGroup2Property, value);
    }

    private string NumberGroup3
    {
        get => (string)GetValue(NumberGroup3Property);
        set => SetValue(NumberGroup3Property, value);
    }
}
