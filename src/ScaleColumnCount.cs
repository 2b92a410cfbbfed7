using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is a script that will scale/weight the amount of columns in this grid layout group.
/// This only works if the children RectTransforms keep the same size.
/// </summary>
[RequireComponent(typeof(GridLayoutGroup))]
public class ScaleColumnCount : MonoBehaviour
{
    /*-------------------------------------------------*/
    #region User Variables
    /*-------------------------------------------------*/

    public bool ignoreGlobalSettings;
    // Max columns allowed.
    [Tooltip("This is the max number of columns which we will allow to be on this grid layout.")]
    public int maxColumns = 3;
    // Min children needed for more than one column.
    [Tooltip("This is the min amount of items that need to be on display to allow more than one column.")]
    public int minChildrenMoreThanOneColumn = 5;

    #endregion
    /*-------------------------------------------------*/
    #region Private Variables
    /*-------------------------------------------------*/

    private GridLayoutGroup glg;
    private RectTransform rt;
    private Transform t;
    Vector2 totalCellSize = Vector2.one;
    private bool awake;

    #endregion
    /*-------------------------------------------------*/
    #region Set-up
    /*-------------------------------------------------*/

    private void Awake()
    {
        glg = GetComponent<GridLayoutGroup>();
        rt = GetComponent<RectTransform>();
        t = transform;
        awake = true;
    }

    private void SetGLGColumnCount()
    {
        int childrenCount = t.childCount;
        if (childrenCount > 0)
        {
            Vector2 cellSize = t.GetChild(0).GetComponent<RectTransform>().sizeDelta;
            totalCellSize = new Vector2(cellSize.x + glg.spacing.x, cellSize.y + glg.spacing.y);
            int numOfCols = Mathf.FloorToInt(rt.rect.width / totalCellSize.x);
            if (childrenCount <= minChildrenMoreThanOneColumn)
            {
                glg.constraintCount = 1;
                return;
            }
            glg.constraintCount = Mathf.Min(numOfCols, maxColumns);
        }
    }

    #endregion
    /*-------------------------------------------------*/
    #region Unity Event Functions 
    /*-------------------------------------------------*/

    // On rect transform has changed this is called.
    private void OnRectTransformDimensionsChange()
    {
        if(awake)
            SetGLGColumnCount();
    }

    #endregion
    /*-------------------------------------------------*/
}
