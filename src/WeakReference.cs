/// <summary>
/// A reference that does not keep its target alive; it reads as the target, or null once collected.
/// </summary>
public class WeakReference<T> where T : class
{
    private readonly System.WeakReference<T> reference;

    public WeakReference(T _target)
    {
        reference = new System.WeakReference<T>(_target);
    }

    public T Target
    {
        get
        {
            T target;
            return reference.TryGetTarget(out target) ? target : null;
        }
    }

    public static implicit operator WeakReference<T>(T _target)
    {
        return _target == null ? null : new WeakReference<T>(_target);
    }

    public static implicit operator T(WeakReference<T> _reference)
    {
        return _reference == null ? null : _reference.Target;
    }
}
