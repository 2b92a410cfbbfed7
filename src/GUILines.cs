/*
 * Drives one graph grid element (a major line, division, subdivision or text label) that resizes
 * and recolors itself when a GraphManager raises events. Setup or SetupAsMajor binds the manager
 * and hooks the 3D scale event plus one 2D scale event picked by the element's kind, while only
 * label setup hooks a color event. In ThreeD draw mode the scale follows the distance to the
 * manager's plane; otherwise the manager supplies a ready local scale.
 */
using UnityEngine;
using TMPro;

public class GUILines : MonoBehaviour
{
    public bool isY;
    public bool isSubDiv;
    public bool isLabel;
    public bool isMajor;

    GraphManager graphManager;

    /// <summary>
    /// Captured in Start and used as the base of every 3D rescale, so Set3DScale before Start would
    /// scale from the zero vector.
    /// </summary>
    Vector3 initialScale;

    public float objectScale = 1;
    public Vector3 Pos { get; private set; } = Vector3.zero;
    public RectTransform TextRect { get; private set; }
    public TMP_Text Text { get; private set; }
    public Transform T { get; private set; }
    float dist;
    /// <summary>
    /// These flags keep handlers from being added twice or removed when never added.
    /// </summary>
    bool subedToScaleChange;
    bool subedToColorChange;
    MeshRenderer mesh;

    private void Start()
    {
        initialScale = transform.localScale;
        T = transform;
        Pos = T.position;
    }

    public void SetupAsMajor(GraphManager graphManager)
    {
        T = transform;
        mesh = GetComponent<MeshRenderer>();
        this.graphManager = graphManager;
        isMajor = true;
        isSubDiv = false;
        isLabel = false;
        SubscribeToScaleChange();
        subedToColorChange = true;
    }

    public void Setup(GraphManager graphManager, bool isY, bool isSubDiv, bool isLabel)
    {
        T = transform;
        this.graphManager = graphManager;
        isMajor = false;
        this.isY = isY;
        this.isSubDiv = isSubDiv;
        this.isLabel = isLabel;

        if (isLabel)
        {
            Text = GetComponentInChildren<TMP_Text>();
            TextRect = transform.GetChild(0).GetComponent<RectTransform>();

            SubscribeToColorChange();

            // Y labels get horizontal margins and move up 101 units, X labels move up 20, both
            // offset from the child's current local position.
            Vector3 textedPosition = TextRect.localPosition;
            if (isY)
            {
                Text.margin = new Vector4(60, 0, 60, 0);
                TextRect.localPosition = textedPosition + new Vector3(0, 101, 0);
            }
            else
            {
                TextRect.localPosition = textedPosition + new Vector3(0, 20, 0);
            }
        }
        else
        {
            mesh = GetComponent<MeshRenderer>();
        }
        SubscribeToScaleChange();

    }

    /// <summary>
    /// Handlers are removed before destruction so the manager's events stop calling into a
    /// destroyed object.
    /// </summary>
    public void DoDestroy()
    {
        UnSubscribeToColor();
        UnSubscribeToScaleChange();
        Destroy(gameObject);
    }

    public void SetColor(Color c)
    {
        if (isLabel)
        {
            Text.color = c;
        }
        else
        {
            // Reading material on a Unity renderer gives this object its own material instance, so
            // the color change stays local.
            mesh.material.color = c;
        }
    }

    void SubscribeToColorChange()
    {
        // An isY label listens to OnColorChangeAxisX, and any other label listens to
        // OnColorChangeAxisY.
        if (!subedToColorChange && isLabel)
        {
            if (isY)
            {
                graphManager.OnColorChangeAxisX += SetColor;
            }
            else
            {
                graphManager.OnColorChangeAxisY += SetColor;
            }
            subedToColorChange = true;
        }
    }
    void UnSubscribeToColor()
    {
        if (subedToColorChange && isLabel)
        {
            if (isY)
            {
                graphManager.OnColorChangeAxisX -= SetColor;
            }
            else
            {
                graphManager.OnColorChangeAxisY -= SetColor;
            }
            subedToColorChange = false;
        }
    }

    void SubscribeToScaleChange()
    {
        if (subedToScaleChange || graphManager == null)
        {
            return;
        }

        // The 2D event is chosen in the order label, subdivision, major, plain division, so an
        // element flagged as both label and subdivision gets only the text event.
        graphManager.OnSet3DScale += Set3DScale;
        if (isLabel)
        {
            graphManager.OnSet2DScaleText += Set2DScale;
        }
        else if (isSubDiv)
        {
            graphManager.OnSet2DScaleSubDiv += Set2DScale;
        }
        else if (isMajor)
        {
            graphManager.OnSet2DScaleMajor += Set2DScale;
        }
        else
        {
            graphManager.OnSet2DScaleDiv += Set2DScale;
        }

        subedToScaleChange = true;

    }
    /// <summary>
    /// The flags are read again here, so changing isLabel, isSubDiv or isMajor after subscribing
    /// would remove the wrong 2D handler.
    /// </summary>
    void UnSubscribeToScaleChange()
    {
        if (!subedToScaleChange || graphManager == null)
        {
            return;
        }

        graphManager.OnSet3DScale -= Set3DScale;
        if (isLabel)
        {
            graphManager.OnSet2DScaleText -= Set2DScale;
        }
        else if (isSubDiv)
        {
            graphManager.OnSet2DScaleSubDiv -= Set2DScale;
        }
        else if (isMajor)
        {
            graphManager.OnSet2DScaleMajor -= Set2DScale;
        }
        else
        {
            graphManager.OnSet2DScaleDiv -= Set2DScale;
        }
        subedToScaleChange = false;

    }

    public void SetText(string txt)
    {
        if (isLabel)
            Text.text = txt;
    }

    public void Move(Vector3 newPosition)
    {
        // Pos is stored first because Set3DScale measures from it.
        Pos = newPosition;
        T.position = newPosition;

        if (graphManager.DrawMode == GraphManager.GridDrawMode.ThreeD)
        {
            Set3DScale();
        }
    }

    public void Set3DScale()
    {
        // Plane distance in Unity is signed, so points behind the plane give a negative scale.
        // Example: initialScale (1,1,1), distance 4, objectScale 0.5 gives a scale of (2,2,2).
        dist = graphManager.Plane.GetDistanceToPoint(Pos);
        T.localScale = initialScale * dist * objectScale;
    }
    public void Set2DScale(Vector3 localScale)
    {
        T.localScale = localScale;
    }
}
