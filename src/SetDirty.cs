using UnityEngine;
using UnityEngine.UI;

//Place this script on estra graphic components
//you want to change colors while the game is running.
//There seemed to be some odd behaviours otherwise, where the text will flicker and change color
//with the wrong colors.

public class SetDirty : MonoBehaviour
{
    public Graphic m_graphic;
    /// <summary>
    /// Reset runs only in the editor; if m_graphic is left unassigned, Update throws.
    /// </summary>
    void Reset() { m_graphic = GetComponent<Graphic>(); }

    /// <summary>
    /// Marking the vertices dirty every frame forces a mesh rebuild, so mesh effects run again each
    /// frame.
    /// </summary>
    void Update() { m_graphic.SetVerticesDirty(); }
}
