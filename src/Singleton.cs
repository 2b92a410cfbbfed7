using UnityEngine;

/// <summary> Generic singleton class. Classes derived from this should iuntentionally be utilitiies for persistance across scenes </summary>
public abstract class Singleton : MonoBehaviour {
    /// <summary>
    /// Once set at quit, this stays true for the rest of the session.
    /// </summary>
    public static bool Quitting { get; private set; }
    private void OnApplicationQuit() {
        Quitting = true;
    }

    /// <summary> Zero out nonuniform scale because nonuniform scale is scary stuff. </summary>
    protected static void ZeroOutTransform(Transform t) {
        // Position is set in world space and rotation to identity. Local scale is set to one on
        // all axes.
        t.position = Vector3.zero;
        t.rotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }
}

/// <summary> Singleton of one scene. Instance is looked up in the scene when first asked, so derived classes keep their own Awake. </summary>
public abstract class SingletonSimple<T> : Singleton where T : Singleton {
    protected static T _instance;
    public static T Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }
}

/// <summary> Singleton that lives across scenes. It registers itself at Awake; derived classes set themselves up in OnAwake. </summary>
public abstract class SingletonPersistant<T> : SingletonSimple<T> where T : Singleton {
    private void Awake() {
        _instance = this as T;
        DontDestroyOnLoad(gameObject);
        OnAwake();
    }

    protected virtual void OnAwake() { }
}
