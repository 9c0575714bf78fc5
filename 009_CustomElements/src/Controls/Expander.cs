/*
 * Extends the standard expander with content and templates for separate expand and collapse icons,
 * a Gap length, and a ManagementCommand through which outside code can open, close or toggle it.
 * When ManagementCommand is assigned, the property-changed callback moves this control's Executed
 * handler from the old command to the new one. Each execution then sets IsExpanded from the event
 * argument. Overriding the default style key makes WPF look up a theme style keyed by this type
 * rather than by the base expander.
 */
using System.ComponentModel;
using System.Windows;
using CustomElements.Commands;

namespace CustomElements.Controls;

public class Expander : System.Windows.Controls.Expander
{
    public static readonly DependencyProperty ExpandIconProperty;
    public static readonly DependencyProperty CollapseIconProperty;
    public static readonly DependencyProperty ExpandIconTemplateProperty;
    public static readonly DependencyProperty CollapseIconTemplateProperty;
    
    public static readonly DependencyProperty GapProperty;
    
    public static readonly DependencyProperty ManagementCommandProperty;
    
    static Expander()
    {
        ExpandIconProperty = DependencyProperty.Register("ExpandIcon", typeof(object),
            typeof(Expander), default);
        CollapseIconProperty = DependencyProperty.Register("CollapseIcon", typeof(object),
            typeof(Expander), default);
        ExpandIconTemplateProperty = DependencyProperty.Register("ExpandIconTemplate", typeof(DataTemplate),
            typeof(Expander), default);
        CollapseIconTemplateProperty = DependencyProperty.Register("CollapseIconTemplate", typeof(DataTemplate),
            typeof(Expander), default);
        
        GapProperty = DependencyProperty.Register("Gap", typeof(GridLength)
            , typeof(Expander), default);
        
        // Registered with a change callback so that the control listens only to the command
        // currently assigned to it.
        ManagementCommandProperty = DependencyProperty.Register("ManagementCommand", typeof(ModelCommand)
            , typeof(Expander), new PropertyMetadata(default, 
                (d, e) =>
                {
                    if (d is not Expander expander) return;

                    // Detaching from the old command first means a replaced command no longer
                    // drives this expander. Setting the property to null leaves it listening to no
                    // command.
                    if (e.OldValue is ModelCommand oldCommand)
                        oldCommand.Executed -= expander.ManagementCommand_Executed;
                    if (e.NewValue is ModelCommand newCommand)
                        newCommand.Executed += expander.ManagementCommand_Executed;
                }));
        
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Expander),
            new FrameworkPropertyMetadata(typeof(Expander)));
    }

    public object ExpandIcon
    {
        get => GetValue(ExpandIconProperty);
        set => SetValue(ExpandIconProperty, value);
    }

    public object CollapseIcon
    {
        get => GetValue(CollapseIconProperty);
        set => SetValue(CollapseIconProperty, value);
    }

    public DataTemplate ExpandIconTemplate
    {
        get => (DataTemplate)GetValue(ExpandIconTemplateProperty);
        set => SetValue(ExpandIconTemplateProperty, value);
    }

    public DataTemplate CollapseIconTemplate
    {
        get => (DataTemplate)GetValue(CollapseIconTemplateProperty);
        set => SetValue(CollapseIconTemplateProperty, value);
    }
    
    public GridLength Gap
    {
        get => (GridLength)GetValue(GapProperty);
        set => SetValue(GapProperty, value);
    }
    
    public ModelCommand ManagementCommand
    {
        get => (ModelCommand)GetValue(ManagementCommandProperty);
        set => SetValue(ManagementCommandProperty, value);
    }

    /// <summary>
    /// A bool argument sets the state outright: true expands and false collapses. Any other
    /// argument, including null, flips the current state, so an expanded control collapses and a
    /// collapsed one expands.
    /// </summary>
    private void ManagementCommand_Executed(object? sender, DoWorkEventArgs e)
    {
        if (e.Argument is bool)
        {
            IsExpanded = (bool)e.Argument;
            return;
        }

        IsExpanded = !IsExpanded;
    }
}
