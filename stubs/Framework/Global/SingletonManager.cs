// Stand-in for the studio framework's SingletonManager<T> (framework not available here): a plain class whose static I
// is created on first access. Global namespace: the game uses it without importing a framework namespace.
public abstract class SingletonManager<T> where T : SingletonManager<T>, new()
{
    private static T instance;

    public static T I
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
