// Stand-in for System.Windows.Interactivity (Blend SDK) Interaction and BehaviorCollection: the attached Behaviors list.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// Only behaviors are kept in this stub, unlike the Blend SDK's Interaction, which also offers
    /// triggers through GetTriggers.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as BehaviorCollection)?.Detach();
            (e.NewValue as BehaviorCollection)?.Attach(obj);
        }
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject _associatedObject;
        private readonly System.Collections.Generic.List<Behavior> _attached = new System.Collections.Generic.List<Behavior>();

        public BehaviorCollection()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) => Sync();
        }

        /// <summary>
        /// Attaching to a second element here rebinds the collection without detaching behaviors
        /// already on the first, unlike the Blend SDK collection, which throws in that case.
        /// </summary>
        internal void Attach(DependencyObject obj)
        {
            _associatedObject = obj;
            Sync();
        }

        internal void Detach()
        {
            foreach (var b in _attached) b.Detach();
            _attached.Clear();
            _associatedObject = null;
        }

        private void Sync()
        {
            foreach (var b in _attached.ToArray())
                if (!Contains(b)) { b.Detach(); _attached.Remove(b); }
            if (_associatedObject == null) return;
            foreach (var b in this)
                if (!_attached.Contains(b)) { _attached.Add(b); b.Attach(_associatedObject); }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }
}
