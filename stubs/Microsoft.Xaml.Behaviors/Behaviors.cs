// Stand-in for the Microsoft.Xaml.Behaviors package, which is not served here: Behavior<T> and
// the Interaction.Behaviors attached collection, only as far as the project's files use them.
// Behaviors are Freezables in a FreezableCollection held by the element, so they take its
// DataContext and bindings on their dependency properties work.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors;

public abstract class Behavior : Freezable
{
    internal DependencyObject Target;

    internal void Attach(DependencyObject target)
    {
        if (Target == target) return;
        Detach();
        Target = target;
        OnAttached();
    }

    internal void Detach()
    {
        if (Target == null) return;
        OnDetaching();
        Target = null;
    }

    protected virtual void OnAttached() { }
    protected virtual void OnDetaching() { }
    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected T AssociatedObject => (T)Target;
}

public sealed class BehaviorCollection : FreezableCollection<Behavior>
{
    private readonly List<Behavior> _attached = new();
    internal DependencyObject Owner;

    public BehaviorCollection() => ((INotifyCollectionChanged)this).CollectionChanged += OnChanged;

    // Any change (add, remove, replace, clear): detach what left, attach what came.
    private void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var b in _attached.Where(b => !Contains(b)).ToList()) { b.Detach(); _attached.Remove(b); }
        foreach (var b in this.Where(b => !_attached.Contains(b)).ToList()) { _attached.Add(b); if (Owner != null) b.Attach(Owner); }
    }

    protected override Freezable CreateInstanceCore() => new BehaviorCollection();
}

public static class Interaction
{
    // Registered under another name, with no setter, so XAML gets the collection and adds to it.
    private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
        "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        if (obj.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
        {
            behaviors = new BehaviorCollection { Owner = obj };
            obj.SetValue(BehaviorsProperty, behaviors);
        }
        return behaviors;
    }
}
