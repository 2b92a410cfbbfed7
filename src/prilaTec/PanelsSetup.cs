/*
 * Collects the panel-level UI references: the question, level, settings and main-menu grids with
 * their scroll objects, the graph paper object and the MobileConsole panel. It also nests three
 * further setups for settings items, main-menu buttons and prefab/look settings. Its
 * AllRefrencesWorkingTest combines null checks on all ten of its own references with the Validate
 * result of each nested setup, so a single validation covers the whole tree. The nested setups are
 * created with new in their field initializers, so the Validate calls always have an instance to
 * run on.
 */
using MobileConsole;
using UnityEngine;
using UnityEngine.UI;

namespace prilaTec
{    
    [System.Serializable]
    public sealed class PanelsSetup : ValidatedUISetup
    {
        #region GUI Fields
        [Header("Panel Related References")]
        [SerializeField] private GridLayoutGroup questionPanel = default;
        [SerializeField] private GameObject questionPanelScroll = default;
        [SerializeField] private GridLayoutGroup levelPanel = default;
        [SerializeField] private GameObject levelPanelScroll = default;
        [SerializeField] private GameObject graphPaper = default;
        [SerializeField] private MobileConsolePanel consolePanel = default;

        [SerializeField] private GridLayoutGroup settingsPanel = default;
        [SerializeField] private GameObject settingsPanelScroll = default;

        [Space(10)]
        [SerializeField] private GridLayoutGroup menuPanel = default;
        [SerializeField] private GameObject menuPanelScroll = default;

        [Space(10)]
        public SettingMenuItems settingMenuItems = new SettingMenuItems();

        [Space(10)]
        public MainMenuButtonsSetup mainMenuButtons = new MainMenuButtonsSetup();

        [Header("Look Settings")]
        [Space(10)]
        public MenuPrefabAndLookSettingsSetup prefabsAndLook = new MenuPrefabAndLookSettingsSetup();
        #endregion

        #region Properties
        /// <summary>
        /// All thirteen results are held in locals before combining, so every own-reference getter
        /// and every nested Validate runs even after one check fails.
        /// </summary>
        protected override bool AllRefrencesWorkingTest { get {
                bool questionGrid = Question != null;
                bool mainMenuGrid = MainMenu != null;
                bool levelGrid = Level != null;
                bool paperGrid = GraphPaper != null;
                bool consoleGrid = Console != null;
                bool settingsGrid = Settings != null;
                bool questionPanelScrollTest = QuestionPanelScroll != null;
                bool menuPanelScrollTest = MenuPanelScroll != null;
                bool LevelPanelScrollTest = LevelPanelScroll != null;
                bool SettingsPanelScrollTest = SettingsPanelScroll != null;

                bool settingsMenuTest = settingMenuItems.Validate;
                bool mainMenuTest = mainMenuButtons.Validate;
                bool menuStyleTest = prefabsAndLook.Validate;
                return questionGrid && mainMenuGrid && levelGrid && paperGrid && consoleGrid && settingsGrid && 
                    questionPanelScrollTest && menuPanelScrollTest && LevelPanelScrollTest && SettingsPanelScrollTest &&
                    settingsMenuTest && mainMenuTest && menuStyleTest;
            }
        }

        /// <summary>
        /// Property and field names differ here: Question returns questionPanel, MainMenu returns
        /// menuPanel and Console returns consolePanel, so the error labels follow the field names.
        /// </summary>
        public GridLayoutGroup Question { get {
                if(questionPanel != null) {
                    return questionPanel;
                }
                Debug.LogError("QuestionPanel" + MissRefEnv);
                return null;
            } 
        }
        
        public GridLayoutGroup MainMenu { get {
                if(menuPanel != null) {
                    return menuPanel;
                }
                Debug.LogError("MenuPanel" + MissRefEnv);
                return null;
            } 
        }

        public GridLayoutGroup Level { get {
                if(levelPanel != null) {
                    return levelPanel;
                }
                Debug.LogError("LevelPanel" + MissRefEnv);
                return null;
            } 
        }

        public GridLayoutGroup Settings { get {
                if(settingsPanel != null) {
                    return settingsPanel;
                }
                Debug.LogError("Settings" + MissRefEnv);
                return null;
            } 
        }

        public GameObject GraphPaper { get {
                if(graphPaper != null) {
                    return graphPaper;
                }
                Debug.LogError("GraphPaper" + MissRefEnv);
                return null;
            } 
        }

        /// <summary>
        /// MobileConsolePanel comes from the MobileConsole namespace imported above.
        /// </summary>
        public MobileConsolePanel Console { get {
                if(consolePanel != null) {
                    return consolePanel;
                }
                Debug.LogError("ConsolePanel" + MissRefEnv);
                return null;
            } 
        }

        public GameObject QuestionPanelScroll { get {
                if(questionPanelScroll != null) {
                    return questionPanelScroll;
                }
                Debug.LogError("QuestionPanelScroll" + MissRefEnv);
                return null;
            } 
        }

        public GameObject MenuPanelScroll { get {
                if(menuPanelScroll != null) {
                    return menuPanelScroll;
                }
                Debug.LogError("MenuPanelScroll" + MissRefEnv);
                return null;
            } 
        }

        public GameObject LevelPanelScroll { get {
                if(levelPanelScroll != null) {
                    return levelPanelScroll;
                }
                Debug.LogError("LevelPanelScroll" + MissRefEnv);
                return null;
            } 
        }

        public GameObject SettingsPanelScroll { get {
                if(settingsPanelScroll != null) {
                    return settingsPanelScroll;
                }
                Debug.LogError("SettingsPanelScroll" + MissRefEnv);
                return null;
            } 
        }
        #endregion
    }
}
