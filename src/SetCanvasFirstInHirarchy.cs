/*
 * Start moves this SingletonPersistant-derived object's transform to sibling index m_IndexNumber,
 * which defaults to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetCanvasFirstInHirarchy : SingletonPersistant<SetCanvasFirstInHirarchy>
{
    private int m_IndexNumber;
    private void SetFirstInHirarchy()
    {
        transform.SetSiblingIndex(m_IndexNumber);
    }

    void Start()
    {
        SetFirstInHirarchy();
    }
}
