// Stand-in for System.Windows.Interactivity (Blend SDK), which no package registry here serves.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// What an attachable collection holds: behaviours, triggers and trigger actions. Animatable,
    /// so that it receives inheritance context from its collection.
    /// </summary>
    public abstract class AttachedObject : Animatable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal void Attach(DependencyObject obj)
        {
            this.AssociatedObject = obj;
            this.OnAttached();
        }

        internal void Detach()
        {
            this.OnDetaching();
            this.AssociatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }
    }

    public abstract class Behavior<T> : AttachedObject where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerAction : AttachedObject
    {
        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter)
        {
            this.Invoke(parameter);
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
