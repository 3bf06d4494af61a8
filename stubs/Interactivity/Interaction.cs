// Stand-in for System.Windows.Interactivity (Blend SDK), which no package registry here serves.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The attached collections <c>i:Interaction.Behaviors</c> and <c>i:Interaction.Triggers</c>.
    /// XAML finds them through the Get methods (there is no setter), so the stored properties
    /// are registered under other names.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorListProperty = DependencyProperty.RegisterAttached(
            "BehaviorList", typeof(AttachableCollection<AttachedObject>), typeof(Interaction));
        private static readonly DependencyProperty TriggerListProperty = DependencyProperty.RegisterAttached(
            "TriggerList", typeof(AttachableCollection<EventTrigger>), typeof(Interaction));

        public static AttachableCollection<AttachedObject> GetBehaviors(DependencyObject obj)
        {
            return GetList<AttachedObject>(obj, BehaviorListProperty);
        }

        public static AttachableCollection<EventTrigger> GetTriggers(DependencyObject obj)
        {
            return GetList<EventTrigger>(obj, TriggerListProperty);
        }

        /// <summary>
        /// Creates the element's collection on first use and attaches it to the element. Being a
        /// Freezable property value, it gets the element as inheritance context, so bindings on
        /// its items resolve against the element's DataContext.
        /// </summary>
        private static AttachableCollection<T> GetList<T>(DependencyObject obj, DependencyProperty property) where T : AttachedObject
        {
            var list = (AttachableCollection<T>)obj.GetValue(property);
            if (list == null)
            {
                list = new AttachableCollection<T>();
                obj.SetValue(property, list);
                list.Attach(obj);
            }
            return list;
        }
    }
}
