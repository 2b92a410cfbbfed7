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
        // Position is set in world space and rotation to identity. Local scale is set to zero on
        // all axes.
        t.position = Vector3.zero;
        t.rotation = Quaternion.identity;
        t.localScale = Vector3.zero;
    }
}
