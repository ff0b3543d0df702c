/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf, a package this build does without; only what GARTARIA uses:
 * behaviours attached to an element through Interaction.Behaviors, and Interaction.Triggers holding
 * EventTriggers whose InvokeCommandActions run a command when the element raises the named event.
 * The triggers and actions are freezables, so their bindings reach the element's DataContext.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors;

public abstract class Behavior
{
    internal abstract void Attach(DependencyObject associatedObject);

    internal abstract void Detach();
}

/// <summary>
/// Behavior here is a plain class, not a Freezable as in the library, so properties declared on a
/// behavior cannot take bindings.
/// </summary>
public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected T AssociatedObject { get; private set; } = null!;

    internal override void Attach(DependencyObject associatedObject)
    {
        AssociatedObject = (T)associatedObject;
        OnAttached();
    }

    /// <summary>
    /// Detach only calls OnDetaching and leaves AssociatedObject set. The library's Behavior clears
    /// AssociatedObject after OnDetaching.
    /// </summary>
    internal override void Detach() => OnDetaching();

    protected virtual void OnAttached() { }

    protected virtual void OnDetaching() { }
}

public class BehaviorCollection : Collection<Behavior>
{
    private readonly DependencyObject owner;

    internal BehaviorCollection(DependencyObject owner) => this.owner = owner;

    protected override void InsertItem(int index, Behavior item)
    {
        base.InsertItem(index, item);
        item.Attach(owner);
    }

    protected override void RemoveItem(int index)
    {
        this[index].Detach();
        base.RemoveItem(index);
    }
}

public class TriggerCollection : FreezableCollection<EventTrigger>
{
    public TriggerCollection() { }

    /// <summary>
    /// Only triggers that are added get attached. A trigger removed from the collection stays
    /// subscribed to its event, whereas the library detaches it.
    /// </summary>
    internal TriggerCollection(DependencyObject owner) =>
        ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
        {
            foreach (EventTrigger trigger in e.NewItems ?? Array.Empty<EventTrigger>())
            {
                trigger.Attach(owner);
            }
        };

    protected override Freezable CreateInstanceCore() => new TriggerCollection();
}

public static class Interaction
{
    private static readonly DependencyProperty ShadowBehaviorsProperty =
        DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

    private static readonly DependencyProperty ShadowTriggersProperty =
        DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        if (obj.GetValue(ShadowBehaviorsProperty) is not BehaviorCollection behaviors)
        {
            behaviors = new BehaviorCollection(obj);
            obj.SetValue(ShadowBehaviorsProperty, behaviors);
        }
        return behaviors;
    }

    public static TriggerCollection GetTriggers(DependencyObject obj)
    {
        if (obj.GetValue(ShadowTriggersProperty) is not TriggerCollection triggers)
        {
            triggers = new TriggerCollection(obj);
            obj.SetValue(ShadowTriggersProperty, triggers);
        }
        return triggers;
    }
}

[ContentProperty(nameof(Actions))]
public class EventTrigger : Freezable
{
    private static readonly DependencyPropertyKey ActionsPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(Actions), typeof(FreezableCollection<InvokeCommandAction>), typeof(EventTrigger), new PropertyMetadata(null));

    public EventTrigger() => SetValue(ActionsPropertyKey, new FreezableCollection<InvokeCommandAction>());

    public string EventName { get; set; } = "Loaded";

    public FreezableCollection<InvokeCommandAction> Actions => (FreezableCollection<InvokeCommandAction>)GetValue(ActionsPropertyKey.DependencyProperty);

    internal void Attach(DependencyObject owner)
    {
        var eventInfo = owner.GetType().GetEvent(EventName) ?? throw new ArgumentException($"{owner.GetType().Name} 没有事件 {EventName}");
        var handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic)!;
        eventInfo.AddEventHandler(owner, Delegate.CreateDelegate(eventInfo.EventHandlerType!, this, handler));
    }

    private void OnEvent(object sender, EventArgs e)
    {
        foreach (var action in Actions)
        {
            action.Invoke();
        }
    }

    protected override Freezable CreateInstanceCore() => new EventTrigger();
}

public class InvokeCommandAction : Freezable
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    internal void Invoke()
    {
        if (Command?.CanExecute(CommandParameter) == true)
        {
            Command.Execute(CommandParameter);
        }
    }

    protected override Freezable CreateInstanceCore() => new InvokeCommandAction();
}
