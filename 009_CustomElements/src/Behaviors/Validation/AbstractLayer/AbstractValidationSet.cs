/*
 * Keeps the members of a rule that spans several fields, each with the element it belongs to, so a
 * derived class's Validate can walk them through Members. Registering a member again replaces its
 * element, and unregistering a member that is not registered does nothing.
 */
using System.Collections.Generic;
using System.Windows;
using CustomElements.Validation.Management;

namespace CustomElements.Behaviors.Validation.AbstractLayer
{
    /// <summary>
    /// A rule over several fields: members register with their element, and Validate sets the
    /// IsValid of each member.
    /// </summary>
    public abstract class AbstractValidationSet : DependencyObject
    {
        /// <summary>
        /// Keyed by member, so each member has at most one element at a time.
        /// </summary>
        private readonly Dictionary<IValidationMember, FrameworkElement> _members = new Dictionary<IValidationMember, FrameworkElement>();

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(AbstractValidationSet));

        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        /// <summary>
        /// Read-only view for derived classes; members are added and removed only through the two
        /// methods below.
        /// </summary>
        protected IEnumerable<KeyValuePair<IValidationMember, FrameworkElement>> Members => _members;

        public void RegisterValidationMember(IValidationMember member, FrameworkElement element)
        {
            _members[member] = element;
        }

        public void UnregisterValidationMember(IValidationMember member)
        {
            _members.Remove(member);
        }

        public abstract void Validate();
    }
}
