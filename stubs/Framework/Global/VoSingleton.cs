// Stand-in for the studio framework's VoSingleton<T> (framework not available here): a MonoBehaviour whose Awake
// publishes the instance as the static I. Global namespace: the game uses it without importing a framework namespace.
using UnityEngine;

public class VoSingleton<T> : MonoBehaviour where T : VoSingleton<T>
{
    public static T I { get; private set; }

    public virtual void Awake()
    {
        I = (T)this;
    }

    public virtual void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }
}
