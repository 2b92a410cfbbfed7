using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// This is a management script for each item in the Level History menu.
/// </summary>
public class LevelHistoryItemController : MonoBehaviour
{
    
    public TMP_Text text;
    public Image textBG;

    /// <summary>
    /// Called at initialiation by Prefab generation script.
    /// Assigns the parent and the text.
    /// </summary>
    /// <param name="llmci">The LoadLevelMenuItemController (this.parent)</param>
    /// <param name="activeState">Whether history is currently being displayed.</param>
    /// <param name="dspTxt">The text to output for this menu item.</param>
    public void SetLLMCIAndText(LoadLevelMenuItemControl llmci, bool activeState, string dspTxt)
    {
        // Added to model-view.
        if (llmci != null && llmciParent == null)
        {
            llmciParent = llmci;
            llmciParent.OnSetShowHistory += SetShowHide;
            llmciParent.OnDestroyDisplayedHistory += DoDestroy;
            Translate.OnFontChangedNotify += SetFont;
        }

        // Assign the text display.
        if(text != null)
        {
            text.text = dspTxt;
            SetFont();
        }
        // Assign the BG color.
        if(textBG != null)
        {
            textBG.color = SingletonPersistant<GameManager>.Instance
                .iSet.panels.prefabsAndLook.defaultButtonColor;
        }
        // Match the current state of history being displayed.
        if(gameObject.activeSelf != activeState)
        {
            gameObject.SetActive(activeState);
        }
    }

    private LoadLevelMenuItemControl llmciParent;

    public void SetFont()
    {
        if (text != null)
            text.font = SingletonPersistant<GameManager>.Instance.iSet.fonts.ActiveFont;
    }

    /// <summary>
    /// This is suscribed to the loadlevelmenu's event in mvc connection.
    /// </summary>
    /// <param name="show"></param>
    private void SetShowHide(bool show)
    {
        gameObject.SetActive(show);
    }

    /// <summary>
    /// This is called from the Llmci when Instantly Called to destroy this object.
    /// </summary>
    private void DoDestroy()
    {
        if (llmciParent != null)
        {
            llmciParent.OnSetShowHistory -= SetShowHide;
            llmciParent.OnDestroyDisplayedHistory -= DoDestroy;
        }
        Translate.OnFontChangedNotify -= SetFont;
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        Translate.OnFontChangedNotify -= SetFont;
    }
}
