/*
 * Declares the kinds of change and a generic handler signature for change notifications.
 */
namespace Client
{
    public enum ChangeTypes { added , removed, updated }

    public delegate void ChangeEventHandler<T>(object sender, ChangedEventArgs<T> e);
}
