// Stand-in for System.Windows.Interactivity (Blend SDK), which no package registry here serves.
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Runs its actions, with the event's arguments, whenever the associated element raises the
    /// event named by EventName (a CLR event, which includes the wrappers of routed events).
    /// </summary>
    [ContentProperty("Actions")]
    public sealed class EventTrigger : AttachedObject
    {
        // A property value rather than a field, so the collection gets this trigger as its
        // inheritance context and passes it on to the actions.
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(AttachableCollection<TriggerAction>), typeof(EventTrigger), new PropertyMetadata());

        private static readonly MethodInfo OnEventMethod =
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo eventInfo;
        private Delegate handler;

        public EventTrigger()
        {
            this.SetValue(ActionsPropertyKey, new AttachableCollection<TriggerAction>());
        }

        public string EventName { get; set; }

        public AttachableCollection<TriggerAction> Actions => (AttachableCollection<TriggerAction>)this.GetValue(ActionsPropertyKey.DependencyProperty);

        protected override void OnAttached()
        {
            this.eventInfo = this.AssociatedObject.GetType().GetEvent(this.EventName)
                ?? throw new ArgumentException($"{this.AssociatedObject.GetType().Name} has no event {this.EventName}.");
            // The handler takes (object, EventArgs), which binds to any handler type whose
            // argument is an EventArgs.
            this.handler = Delegate.CreateDelegate(this.eventInfo.EventHandlerType, this, OnEventMethod);
            this.eventInfo.AddEventHandler(this.AssociatedObject, this.handler);
            this.Actions.Attach(this.AssociatedObject);
        }

        protected override void OnDetaching()
        {
            this.eventInfo.RemoveEventHandler(this.AssociatedObject, this.handler);
            this.Actions.Detach();
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in this.Actions)
            {
                action.CallInvoke(e);
            }
        }
    }
}
