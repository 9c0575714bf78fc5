using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CustomElements.Validation.Management
{
    /// <summary>
    /// Keeps the validation behaviours that are attached to visible elements, by element and by
    /// group, and tells listeners when one of them changes.
    /// </summary>
    public static class ValidationManager
    {
        private static readonly List<KeyValuePair<IValidationBehavior, DependencyObject>> Registered = new List<KeyValuePair<IValidationBehavior, DependencyObject>>();

        public static event EventHandler ValidationChanged;

        public static void RegisterValidationBehavior(IValidationBehavior behavior, DependencyObject element)
        {
            UnregisterValidationBehavior(behavior);
            Registered.Add(new KeyValuePair<IValidationBehavior, DependencyObject>(behavior, element));
        }

        public static void UnregisterValidationBehavior(IValidationBehavior behavior)
        {
            Registered.RemoveAll(item => item.Key == behavior);
        }

        public static void RaiseValidationChanged(IValidationBehavior behavior)
        {
            ValidationChanged?.Invoke(behavior, EventArgs.Empty);
        }

        /// <summary>
        /// True when every behaviour registered for the element is valid.
        /// </summary>
        public static bool CheckElement(DependencyObject element)
        {
            return Registered.Where(item => item.Value == element).All(item => item.Key.IsValid);
        }

        public static void ValidateAll(string group)
        {
            foreach (var behavior in Registered.Where(item => item.Key.Group == group).Select(item => item.Key).ToList())
            {
                behavior.Validate();
            }
        }

        public static void ValidateElement(DependencyObject element)
        {
            foreach (var behavior in Registered.Where(item => item.Value == element).Select(item => item.Key).ToList())
            {
                behavior.Validate();
            }
        }

        public static IEnumerable<IValidationBehavior> GetBehaviorsByInterface(Type type, string group)
        {
            return Registered.Where(item => item.Key.Group == group && type.IsInstanceOfType(item.Key)).Select(item => item.Key).ToList();
        }

        /// <summary>
        /// The messages of the invalid behaviours in the group, one for each.
        /// </summary>
        public static IEnumerable<string> GetAllErrors(string group)
        {
            return Registered.Where(item => item.Key.Group == group && !item.Key.IsValid).Select(item => item.Key.ErrorMessage).ToList();
        }

        /// <summary>
        /// The messages of the other invalid behaviours on the same element.
        /// </summary>
        public static IEnumerable<string> GetSiblingErrors(IValidationBehavior behavior)
        {
            var element = Registered.Where(item => item.Key == behavior).Select(item => item.Value).FirstOrDefault();
            if (element == null) return Enumerable.Empty<string>();

            return Registered.Where(item => item.Value == element && item.Key != behavior && !item.Key.IsValid).Select(item => item.Key.ErrorMessage).ToList();
        }
    }
}
