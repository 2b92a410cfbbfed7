/*
 * Handles the settings panel's controls, storing each choice through PlayerPrefManager and
 * applying it at once. Awake loads the stored preferences and finds the scale slider; Start then
 * pushes the stored values into the controls and applies canvas scaling. Screen scaling works
 * through the interface setup's CanvasScaler, and the slider is shown only for the custom scale
 * option.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelController : SingletonSimple<SettingsPanelController>
{
	Slider screenScalingSlider;

	//what the language dropdown calls directly
	public void SetLanguageDropDownAction()
    {
		// The dropdown index is cast straight to the language enum, so option order must match the
		// enum order.
		Translate.ActiveLanguage = (TagTranslation.SupportedLanguage) SingletonPersistant<GameManager>.Instance.iSet.panels.settingMenuItems.LanguageDropdown.DropdownValue;
    }

	//what the openDyslexia button directly calls
	public void ToggleOpenDyslexia()
    {
		PlayerPrefManager.UsingOpenDyslexic = !PlayerPrefManager.UsingOpenDyslexic;
		Translate.InvokeFontChanged();
		GuiAPI.Instance.TranslateUI();
    }

	//what the instructions button directly calls
	public void ToggleShowInstructions()
    {
		PlayerPrefManager.ShowInstructions = !PlayerPrefManager.ShowInstructions;
		GuiAPI.Instance.ShowInstructionsSessionPreference = PlayerPrefManager.ShowInstructions;
		GuiAPI.Instance.TranslateUI();
    }

	public void SetScreenScalingOption()
    {
		int dropdownSelect = SingletonPersistant<GameManager>.Instance.iSet.panels.settingMenuItems.ScreenScalingOption.DropdownValue;
		// Scaling is reapplied only when the selection differs from the stored option.
		if((int) PlayerPrefManager.ScreenScalingOption != dropdownSelect)
        {
			PlayerPrefManager.ScreenScalingOption = (PlayerPrefManager.ScreenScalingOptions) dropdownSelect;
			ApplyScreenScaling();
		}
    }

	public void SetScreenScaleFactor()
    {
		// The slider value is always stored but applied only in CustomScale mode, so a chosen
		// factor is kept for later.
		PlayerPrefManager.ScreenScale = screenScalingSlider.value;
		if(PlayerPrefManager.ScreenScalingOption == PlayerPrefManager.ScreenScalingOptions.CustomScale)
        {
			ApplyScreenScaling();
        }
    }

	/// <summary>
	/// Unscaled and AutoScaled reset the stored scale and the slider to 1. CustomScale applies the
	/// stored factor at constant pixel size, so 1.5 draws the UI at one and a half times its size.
	/// </summary>
	void ApplyScreenScaling()
    {
		CanvasScaler canvasScaler = SingletonPersistant<GameManager>.Instance.iSet.CanvasScaler;
		switch(PlayerPrefManager.ScreenScalingOption)
        {
			case (PlayerPrefManager.ScreenScalingOptions.Unscaled):
				canvasScaler.enabled = false;
				PlayerPrefManager.ScreenScale = 1;
				screenScalingSlider.value = PlayerPrefManager.ScreenScale;
				break;
			case (PlayerPrefManager.ScreenScalingOptions.AutoScaled):
				canvasScaler.enabled = true;
				canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
				PlayerPrefManager.ScreenScale = 1;
				screenScalingSlider.value = PlayerPrefManager.ScreenScale;
				break;
			case (PlayerPrefManager.ScreenScalingOptions.CustomScale):
				canvasScaler.enabled = true;
				canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
				canvasScaler.scaleFactor = PlayerPrefManager.ScreenScale;
				break;
        }
		SingletonPersistant<GameManager>.Instance.iSet.panels.settingMenuItems.ScreenScaleSlider.SetActive(PlayerPrefManager.ScreenScalingOption == PlayerPrefManager.ScreenScalingOptions.CustomScale);
    }

	void Awake()
    {
		PlayerPrefManager.LoadAllPlayerPrefs();
		// Takes the first Slider found on the scale slider object or its children; Awake runs
		// before Start, so the slider is set before LoadAllPrefsFromSettings reads it.
		screenScalingSlider = SingletonPersistant<GameManager>.Instance.iSet.panels.settingMenuItems.ScreenScaleSlider.GetComponentsInChildren<Slider>()[0];
    }


	/// <summary>
	/// Copies the stored language, scaling option and scale into the controls, then applies scaling
	/// to match.
	/// </summary>
	public void LoadAllPrefsFromSettings()
    {
		if(screenScalingSlider != null)
			screenScalingSlider.value = PlayerPrefManager.ScreenScale;

		SingletonPersistant<GameManager>.Instance.iSet.panels.settingMenuItems.LanguageDropdown.DropdownValue = (int) Translate.ActiveLanguage;
		SingletonPersistant<GameManager>.Instance.iSet.panels.settingMenuItems.ScreenScalingOption.DropdownValue = (int) PlayerPrefManager.ScreenScalingOption;
		ApplyScreenScaling();
	}
	void Start()
    {
		LoadAllPrefsFromSettings();
    }
}
