/*
 * Exercises the static ValidationManager with plain IValidationBehavior classes registered against
 * DependencyObject instances. The manager's registrations are static, so every behaviour
 * registered through Register is recorded and unregistered in Dispose, which xUnit calls after
 * each test. Each test uses its own group name, so group queries see only that test's behaviours.
 * Element queries are kept apart by fresh DependencyObject instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CustomElements.Validation.Management;
using Xunit;

namespace CustomElements.Tests
{
    /// <summary>
    /// The manager's bookkeeping, with plain behaviours in place of the WPF ones, which need
    /// PresentationFramework and don't load under Mono.
    /// </summary>
    public class ValidationManagerTests : IDisposable
    {
        private readonly List<IValidationBehavior> _registered = new List<IValidationBehavior>();

        /// <summary>
        /// Counts its Validate calls and sets IsValid from the check. IsValid starts as true, so a
        /// rule that has never run counts as valid.
        /// </summary>
        private class Rule : IValidationBehavior
        {
            private readonly Func<bool> _check;
            public Rule(string group, string message, Func<bool> check) { Group = group; ErrorMessage = message; _check = check; }
            public int Runs { get; private set; }
            public bool IsValid { get; set; } = true;
            public string ErrorMessage { get; set; }
            public string Group { get; set; }
            public void Validate() { Runs++; IsValid = _check(); }
        }

        /// <summary>
        /// A separate subtype, so that the type filter has something to tell apart from Rule.
        /// </summary>
        private class OtherRule : Rule
        {
            public OtherRule(string group) : base(group, null, () => true) { }
        }

        /// <summary>
        /// Returns the behaviour as its own type so that tests can read Runs.
        /// </summary>
        private T Register<T>(T behavior, DependencyObject element) where T : IValidationBehavior
        {
            ValidationManager.RegisterValidationBehavior(behavior, element);
            _registered.Add(behavior);
            return behavior;
        }

        public void Dispose()
        {
            foreach (var behavior in _registered) ValidationManager.UnregisterValidationBehavior(behavior);
        }

        [Fact]
        public void ValidateAll_ChecksOnlyTheGroupAndListsItsErrors()
        {
            var name = Register(new Rule("dialog A", "Name is required", () => false), new DependencyObject());
            var mail = Register(new Rule("dialog A", "Wrong address", () => true), new DependencyObject());
            var other = Register(new Rule("dialog B", "Other", () => false), new DependencyObject());

            ValidationManager.ValidateAll("dialog A");

            Assert.Equal(1, name.Runs);
            Assert.Equal(1, mail.Runs);
            // The group B rule is never run, so its IsValid stays true and it adds no error.
            Assert.Equal(0, other.Runs);
            // Only the failing rule's message is listed, because the passing rule in the same
            // group gives no error.
            Assert.Equal(new[] { "Name is required" }, ValidationManager.GetAllErrors("dialog A"));
        }

        [Fact]
        public void Element_IsValidOnlyWhenAllItsBehavioursAre_AndSiblingsGiveTheirErrors()
        {
            var box = new DependencyObject();
            var required = Register(new Rule("element", "Required", () => true), box);
            var length = Register(new Rule("element", "Too long", () => false), box);
            Register(new Rule("element", "Elsewhere", () => false), new DependencyObject());

            ValidationManager.ValidateElement(box);

            // The element is invalid because one of its two behaviours fails.
            Assert.False(ValidationManager.CheckElement(box));
            // A behaviour's sibling errors come from the other behaviours on the same element. The
            // required rule sees "Too long"; the length rule sees nothing, because the required
            // rule passed and the failing rule on another element is not its sibling.
            Assert.Equal(new[] { "Too long" }, ValidationManager.GetSiblingErrors(required));
            Assert.Empty(ValidationManager.GetSiblingErrors(length));
            // An element with no behaviours counts as valid.
            Assert.True(ValidationManager.CheckElement(new DependencyObject()));
        }

        [Fact]
        public void UnregisteredBehaviour_NoLongerCounts()
        {
            var hidden = Register(new Rule("hidden", "Required", () => false), new DependencyObject());
            ValidationManager.ValidateAll("hidden");

            ValidationManager.UnregisterValidationBehavior(hidden);
            ValidationManager.ValidateAll("hidden");

            // After unregistering, the second ValidateAll does not run the rule, and its earlier
            // failure is no longer listed.
            Assert.Equal(1, hidden.Runs);
            Assert.Empty(ValidationManager.GetAllErrors("hidden"));
        }

        [Fact]
        public void GetBehaviorsByInterface_FiltersByTypeAndGroup()
        {
            var wanted = Register(new OtherRule("peers"), new DependencyObject());
            Register(new Rule("peers", null, () => true), new DependencyObject());
            Register(new OtherRule("elsewhere"), new DependencyObject());

            // Only the OtherRule in "peers" matches: the plain Rule there has the wrong type, and
            // the other OtherRule is in the wrong group.
            Assert.Equal(new IValidationBehavior[] { wanted }, ValidationManager.GetBehaviorsByInterface(typeof(OtherRule), "peers").ToArray());
        }

        [Fact]
        public void RaiseValidationChanged_SendsTheBehaviour()
        {
            // The rule is never registered, and the event is still raised with it as sender.
            var rule = new Rule("event", null, () => true);
            object sender = null;
            EventHandler handler = (s, e) => sender = s;
            ValidationManager.ValidationChanged += handler;
            try
            {
                ValidationManager.RaiseValidationChanged(rule);
            }
            finally
            {
                // The event is static, so the handler is removed in finally to keep it from
                // outliving the test.
                ValidationManager.ValidationChanged -= handler;
            }

            Assert.Same(rule, sender);
        }
    }
}
