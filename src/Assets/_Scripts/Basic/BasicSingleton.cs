/// <summary>
/// Lazily creates one T on the first read of Instance; every later read returns that same object.
/// </summary>
public abstract class BasicSingleton<T> where T : new()
{
    static T instance;

    protected BasicSingleton() { }        // forbid direct instantiation and require subclassing

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
                if (instance is UnityEngine.MonoBehaviour)
                {
                }
            }
            return instance;
        }
    }
}
