// Stand-in for System.Windows.Interactivity.Behavior<T> (the WPF behaviors library): a behavior
// attached to one object of type T, with the OnAttached/OnDetaching hooks and AssociatedObject
// that ScrollIntoViewForListBox uses.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
