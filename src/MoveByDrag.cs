using UnityEngine;

/// <summary>
/// This is a camera controller that pans by dragging and zooms using the mouse scroll wheel.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MoveByDrag : MonoBehaviour
{
    /*---------------------------------------------*/
    #region User Variables (private)
    /*---------------------------------------------*/

    [Header("Camera Movement Settings")]
    [Tooltip("This is the multiplier for how fast we will allow the mouse to pan.")]
    [SerializeField] [Range(0.001f, 0.015f)] private float panningSpeedMultiplier = 0.006f;
    [Tooltip("This is the speed the camera will leap towards the reference point.")]
    [Range(1f, 10f)] public float CameraLerpSpeed = 5f;
    [Tooltip("TThis is the multiplier for how much the mouse will zoom in or out with every mouse scroll click.")]
    [Range(1.02f, 1.95f)] public float MouseScrollZoomFactor = 1.1f;
    [Header("Runtime Exposed Variables")]
    [Tooltip("This is how far in the camera is currently zoomed out.")]
    [SerializeField] private float zoom = 10f; // zoom is not exactly how far away the camera is from the board.
    [Tooltip("This is the vector with the mouse position the last time the camera's position was set.")]
    public Vector3 referencePosition;
    private float minZoom = 0.1f; // zoom can't get any lower (privately calculated)
    private float maxZoom = 100000f; // zoom can't get any higher (privately calculated)
    private Vector3 mousePos;
    private Vector3 initialMousePos;
    private Vector3 dragDirection;
    private Vector3 mouseDifference;
    private Vector3 currPos;

    public float Zoom {
        get { return zoom; }
        set { zoom = Mathf.Clamp(value, minZoom, maxZoom); }
    }

    public float PanningSpeedMultiplier {
        get { return panningSpeedMultiplier; }
        set { panningSpeedMultiplier = Mathf.Clamp( value, 0.001f, 0.015f); }
    }

    #endregion
    /*---------------------------------------------*/
    #region Monobehavior Methods (private)
    /*---------------------------------------------*/

    private void Start () {
        Camera cam = GetComponent<Camera>();
        minZoom = cam.nearClipPlane + 0.02f;
        maxZoom = cam.farClipPlane - 10f;
        currPos = transform.position;
        Zoom = Zoom;
        PanningSpeedMultiplier = PanningSpeedMultiplier;
    }

    void Update() {
            // get zoom input
            if (Input.GetAxis("Mouse ScrollWheel") < 0f && Zoom > minZoom) { // back
                Zoom /= MouseScrollZoomFactor;
                referencePosition = new Vector3(referencePosition[0], referencePosition[1], (-zoom) - 0.5f);
            } else if(Input.GetAxis("Mouse ScrollWheel") > 0f && Zoom < maxZoom){ // forward
                Zoom *= MouseScrollZoomFactor;
                referencePosition = new Vector3(referencePosition[0], referencePosition[1], (-zoom) - 0.5f);
            }
            // desireablyl move camera to reference position for zoom based on inputs above
            if (currPos != referencePosition) {
                currPos = Vector3.Lerp(transform.position,
                    referencePosition, CameraLerpSpeed * Time.deltaTime);
                transform.position = currPos;
            }
    }

    #endregion
    /*---------------------------------------------*/
    #region MouseEvents Methods (Public)
    /*---------------------------------------------*/

    /// <summary>
    /// This is a callback for dragging begin in the UI class.
    /// </summary>
    public void onBeginDrag() { initialMousePos = Input.mousePosition; }

    /// <summary>
    /// This is the callback function for when a drag has occured via EventTrigger or UI Drag Methods
    /// </summary>
    public void onDrag() {
        mousePos = Input.mousePosition;
        mouseDifference = mousePos - initialMousePos;
        dragDirection = new Vector3(mouseDifference[0], mouseDifference[1], 0f);
        referencePosition -= PanningSpeedMultiplier * Time.deltaTime
            * (Zoom + 0.0001f) * dragDirection;
        
    }

    #endregion
    /*---------------------------------------------*/
}
