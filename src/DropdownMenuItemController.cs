/*
 * Gives a TextMeshPro dropdown its colors, fonts and translated labels, taken from the GameManager
 * settings and the Translate singleton, and keeps them current. Awake reads Validate, which checks
 * every serialized reference and that at least one tag name exists, and logs the message when that
 * fails. Start colors the backgrounds, applies font and tags, then subscribes SetAllFont and
 * SetAllTags to the Translate events. OnDestroy removes both handlers. SetAllTags grows the
 * dropdown's option list to the tag count before relabeling each option.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This is a simple dropdownmenu controller that sets the item data list.
/// List set via Prefab insector panel.
/// </summary>
public class DropDownMenuItemController : MonoBehaviour, IValidate
{
    /*-------------------------------------------*/
    #region Public Members - Accessors 
    /*-------------------------------------------*/

    [SerializeField] private TMP_Text dropDownTitle;
    [SerializeField] private TMP_Text dropDownSelectedText;
    [SerializeField] private TMP_Text dropDownOptionTemplateText;

    [SerializeField] private Image titleBGImage, selectedDropDownBGImage;
    [SerializeField] private Image dropDownBGImageViewport, dropDownBGImageTemplate;

    [SerializeField] private TMP_Dropdown dropdown;

    [Tooltip("This is the tag title of this drop-down.")]
    [SerializeField] private string titleTag = "";

    [Tooltip("This is where you enter the tag names for all of the options in the drop-down.")]
    [SerializeField] private string[] dropDownItemTagNames = new string[0];

    // Accessors.
    public TMP_Text DropDownTitle { get { return dropDownTitle; } }
    public TMP_Text DropDownSelectedText { get { return dropDownSelectedText; } }
    public TMP_Text DropDownOptionTemplateText { get { return dropDownOptionTemplateText; } }
    public Image TitleBGImage { get { return titleBGImage; } set { titleBGImage = value; } }
    public Image SelectedDropDownBGImage { get { return selectedDropDownBGImage; } }
    public Image DropDownBGImageViewport { get { return dropDownBGImageViewport; } }
    public Image DropDownBGImageTemplate { get { return dropDownBGImageTemplate; } }
    public string[] DropDownItemTagNames { get { return dropDownItemTagNames; } }
    public string TitleTag { get { return titleTag; } }
    public bool Validate
    {
        get
        {
            bool assignedVars = DropDownTitle != null &&
                DropDownSelectedText != null &&
                DropDownOptionTemplateText != null &&
                TitleBGImage != null &&
                SelectedDropDownBGImage != null &&
                DropDownBGImageViewport != null &&
                DropDownBGImageTemplate != null &&
                dropdown != null;

            // An empty tag array fails, because SetAllTags indexes DropDownItemTagNames with the
            // current dropdown value.
            bool notValidTags = dropDownItemTagNames.Length == 0;

            // The missing-reference text replaces this prefix, while the tag failure is appended,
            // so a double failure reads "Validation Failed: One or more references… Validation
            // Failed: DropDownItemTagNames…".
            _validateMessage = "On a DropDownMenuItemController - ";
            if(!assignedVars)
                _validateMessage = "Validation Failed: One or more references needs to be set in DropDownMenuItemController. ";
            if(notValidTags)
                _validateMessage += "Validation Failed: DropDownItemTagNames needs to have at least one translatable tag.";

            bool valid = assignedVars && !notValidTags;

            // Success overwrites any text built above.
            if (valid)
                _validateMessage = "Valid Set-up";
            return valid;
        }
    }
    public string ValidationStatusMessage
    {
        get { return _validateMessage; }
    }

    private void Awake()
    {
        // Failure is only logged, so Start still runs and dereferences the same fields.
        if (!Validate)
            Debug.LogError(ValidationStatusMessage);
    }


    /// <summary>
    /// Holds the text from the most recent Validate read, and "Unvalidated" before any read.
    /// </summary>
    private string _validateMessage = "Unvalidated"; // Errors and warnings are stored here and logged at Awake.
    // controller set/get for dropdown pick.
    public int DropdownValue {
        get { return dropdown.value; }
        set { dropdown.value = value; }
    }


    #endregion
    /*-------------------------------------------*/
    #region Unity Methods 
    /*-------------------------------------------*/

    public void Start()
    {
        SetUpGUI();
        // Handlers are added after SetUpGUI, so the first font and tag pass runs directly rather
        // than through the events.
        Translate.OnLanguageChanged += SetAllTags;
        Translate.OnFontChangedNotify += SetAllFont;
    }

    public void OnDestroy()
    {
        // The events are reached through the type, so the handlers must be removed to stop calls
        // into a destroyed component.
        Translate.OnLanguageChanged -= SetAllTags;
        Translate.OnFontChangedNotify -= SetAllFont;
    }

    private void SetUpGUI()
    {
        // Only colors are applied here, and only once. No event re-applies them later.
        TitleBGImage.color = SingletonPersistant<GameManager>.Instance
            .iSet.panels.prefabsAndLook.defaultButtonColor;
        SelectedDropDownBGImage.color = SingletonPersistant<GameManager>.Instance
            .iSet.panels.prefabsAndLook.dropDownBackgroundColor;
        DropDownBGImageViewport.color = SingletonPersistant<GameManager>.Instance
            .iSet.panels.prefabsAndLook.dropDownBackgroundColor;
        DropDownBGImageTemplate.color = SingletonPersistant<GameManager>.Instance
            .iSet.panels.prefabsAndLook.dropDownBackgroundColor;
        // Sets all text
        SetAllFont();
        SetAllTags();
    }
    #endregion
    /*-------------------------------------------*/
    #region Public Methods 
    /*-------------------------------------------*/

    /// <summary>Sets all font in this menu item.</summary>
    public void SetAllFont()
    {
        DropDownTitle.font = SingletonPersistant<GameManager>.Instance.iSet.fonts.ActiveFont;
        DropDownSelectedText.font = SingletonPersistant<GameManager>.Instance.iSet.fonts.ActiveFont;
        dropDownOptionTemplateText.font = SingletonPersistant<GameManager>.Instance.iSet.fonts.ActiveFont;
    }

    /// <summary>
    /// Sets all tag in this menu item.
    /// </summary>
    public void SetAllTags()
    {
        DropDownTitle.text = SingletonPersistant<Translate>.Instance.IfTag(titleTag);
        // Options are only added and never removed. If the dropdown already holds more options
        // than tags, the extras keep their old text.
        if (dropdown.options.Count < DropDownItemTagNames.Length)
        { // This is to add any missing options ie when re-used with new prefab.
            for (int i = dropdown.options.Count; i < DropDownItemTagNames.Length; i++)
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData());
            }
        }
        for (int i = 0; i < DropDownItemTagNames.Length; i++)
        {
            // Each tag at index i labels option i. A tag that IfTag does not match is passed to it
            // unchanged.
            dropdown.options[i].text = SingletonPersistant<Translate>.Instance.IfTag(DropDownItemTagNames[i]);
        }
        // The caption is set directly because changing option text does not refresh it.
        // DropdownValue must be less than the tag count: with 3 tags, values 0 to 2.
        DropDownSelectedText.text = SingletonPersistant<Translate>.Instance.IfTag(DropDownItemTagNames[DropdownValue]);
    }
    /*-------------------------------------------*/
    #endregion
}
