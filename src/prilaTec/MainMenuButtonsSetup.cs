/*
 * Groups the five main-menu Button references that are set in the Inspector. Each property returns
 * its button, or logs an error built from MissRefEnv and returns null. AllRefrencesWorkingTest
 * combines null checks on all five buttons so that the inherited validation can report whether the
 * menu is fully wired.
 */
using UnityEngine;
using UnityEngine.UI;

namespace prilaTec
{
    [System.Serializable]
    public sealed class MainMenuButtonsSetup : ValidatedUISetup
    {
        #region GUI Fields
        [Header("Main Menu Buttons")]
        [SerializeField] private Button loadLevelButton = default;
        [SerializeField] private Button consoleDebugButton = default;
        [SerializeField] private Button settingsButton = default;
        [SerializeField] private Button fullScreenButton = default;
        [SerializeField] private Button quitButton = default;
        #endregion

        #region Properties
        /// <summary>
        /// All five checks run into locals before they are combined, so a missing button early in
        /// the list does not stop the remaining checks from being evaluated.
        /// </summary>
        protected override bool AllRefrencesWorkingTest { get {
                bool fsbutton = FullScreenButton != null;
                bool consoleButton = ConsoleDebugButton != null;
                bool settingsbutton = settingsButton != null;
                bool loadlevelsButton = LoadLevelButton != null;
                bool quitButton = QuitButton != null;
                return fsbutton && consoleButton && settingsbutton && loadlevelsButton && quitButton;
            }
        }

        /// <summary>
        /// A null result means the button was never assigned, so a caller attaching listeners has
        /// to check for null first.
        /// </summary>
        public Button LoadLevelButton { get {
                if(loadLevelButton != null) {
                    return loadLevelButton;
                }
                Debug.LogError("LoadLevelButton" + MissRefEnv);
                return null;
            }
        }
        public Button ConsoleDebugButton { get {
                if(consoleDebugButton != null) {
                    return consoleDebugButton;
                }
                Debug.LogError("ConsoleDebugButton" + MissRefEnv);
                return null;
            }
        }

        public Button SettingsButton { get {
                if(settingsButton != null) {
                    return settingsButton;
                }
                Debug.LogError("SettingsButton" + MissRefEnv);
                return null;
            }
        }

        public Button FullScreenButton { get {
                if(fullScreenButton != null) {
                    return fullScreenButton;
                }
                Debug.LogError("FullScreenButton" + MissRefEnv);
                return null;
            }
        }
        public Button QuitButton { get {
                if(quitButton != null) {
                    return quitButton;
                }
                Debug.LogError("QuitButton" + MissRefEnv);
                return null;
            }
        }
        #endregion
    }
}
