/*
 * Holds the settings-panel controls: language and screen-scaling dropdowns, an instructions
 * button, an OpenDyslexic button, an accessibility title object and a screen-scale slider object.
 * Each property logs and returns null when its field is unassigned. AllRefrencesWorkingTest checks
 * five of the six references and leaves out the accessibility title, so the title can be missing
 * without failing validation, though reading its property still logs. The class is not sealed,
 * unlike the other setups.
 */
using UnityEngine;
using UnityEngine.UI;

namespace prilaTec
{
    [System.Serializable]
    public class SettingMenuItems : ValidatedUISetup
    {
        #region GUI Fields
        /// <summary>
        /// Both dropdowns are stored as DropDownMenuItemController, not as a Unity Dropdown, so
        /// callers work through that controller.
        /// </summary>
        [SerializeField] private DropDownMenuItemController languageDropdown = default;
        [SerializeField] private Button showInstructionsButton = default;

        [SerializeField] private GameObject accessabilityTitle = default;
        [SerializeField] private Button openDyslexicButton = default;

        [SerializeField] private DropDownMenuItemController screenScalingOption = default;
        /// <summary>
        /// The slider is kept as a GameObject rather than a Slider, so callers have to fetch any
        /// component they need from it.
        /// </summary>
        [SerializeField] private GameObject screenScaleSlider = default;
        #endregion

        #region Properties
        /// <summary>
        /// The five checks are evaluated into locals before combining, so every getter runs and
        /// logs its own missing reference.
        /// </summary>
        protected override bool AllRefrencesWorkingTest { get {
                bool languageDropdownTest = LanguageDropdown != null;
                bool showInstructionsButtonTest = ShowInstructionsButton != null;
                bool openDyslexicButtonTest = OpenDyslexicButton != null;
                bool screenScalingOptionTest = ScreenScalingOption != null;
                bool screenScaleSliderTest = ScreenScaleSlider != null;
                return languageDropdownTest && showInstructionsButtonTest && openDyslexicButtonTest && screenScalingOptionTest 
                    && screenScaleSliderTest;
            }
        }

        public DropDownMenuItemController LanguageDropdown { get {
                if(languageDropdown != null) {
                    return languageDropdown;
                }
                Debug.LogError("LanguageDropdown" + MissRefEnv);
                return null;
            }
        }

        public Button ShowInstructionsButton { get {
                if(showInstructionsButton != null) {
                    return showInstructionsButton;
                }
                Debug.LogError("ShowInstructionsButton" + MissRefEnv);
                return null;
            }
        }

        /// <summary>
        /// This getter logs when the title is unassigned, but the validation above never reads it.
        /// </summary>
        public GameObject AccessabilityTitle { get {
                if(accessabilityTitle != null) {
                    return accessabilityTitle;
                }
                Debug.LogError("AccessabilityTitle" + MissRefEnv);
                return null;
            }
        }

        public Button OpenDyslexicButton { get {
                if(openDyslexicButton != null) {
                    return openDyslexicButton;
                }
                Debug.LogError("OpenDyslexicButton" + MissRefEnv);
                return null;
            }
        }

        public DropDownMenuItemController ScreenScalingOption { get {
                if(screenScalingOption != null) {
                    return screenScalingOption;
                }
                Debug.LogError("ScreenScalingOption" + MissRefEnv);
                return null;
            }
        }

        public GameObject ScreenScaleSlider { get {
                if(screenScaleSlider != null) {
                    return screenScaleSlider;
                }
                Debug.LogError("ScreenScaleSlider" + MissRefEnv);
                return null;
            }
        }
        #endregion
    }
}
