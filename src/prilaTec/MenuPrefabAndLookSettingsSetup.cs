/*
 * Holds the blank prefabs that are cloned for main-menu buttons, level buttons and play-history
 * entries, plus layout and color values shared by all menu panels. The three prefab properties
 * follow the log-and-return-null pattern and are the only members AllRefrencesWorkingTest checks.
 * Sizes, colors and column limits are plain public fields. ScrollSensitivity is the one value with
 * a side effect: setting it stores the number and then calls the GuiAPI singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace prilaTec
{
    [System.Serializable]
    public sealed class MenuPrefabAndLookSettingsSetup : ValidatedUISetup
    {
        #region GUI Fields
        [Header("Menu Prefabs and Settings")]
        [SerializeField] private GameObject blankMainMenuButtonPrefab = default;

        [Header("Levels Menu")]
        [SerializeField] private GameObject blankLevelsMenuButtonPrefab = default;
        [SerializeField] private GameObject blankLevelsPlayHistoryPrefab = default;
        #endregion

        #region Properties
        /// <summary>
        /// Only the three prefabs are validated, because the Vector2, Color and int fields are
        /// value types and always hold some value.
        /// </summary>
        protected override bool AllRefrencesWorkingTest { get {
                bool menuButtonWork = BlankMenuButtonPrefab != null;
                bool levelsButtonWork = BlankLevelsMenuButtonPrefab != null;
                bool playHistoryWork = BlankLevelsPlayHistoryPrefab != null;
                return menuButtonWork && levelsButtonWork && playHistoryWork;
            }
        }

        public GameObject BlankMenuButtonPrefab { get {
                if(blankMainMenuButtonPrefab != null) {
                    return blankMainMenuButtonPrefab;
                }
                Debug.LogError("BlankMenuButtonPrefab" + MissRefEnv);
                return null;
            }
        }

        public GameObject BlankLevelsMenuButtonPrefab { get {
                if(blankLevelsMenuButtonPrefab != null) {
                    return blankLevelsMenuButtonPrefab;
                }
                Debug.LogError("BlankLevelsMenuButtonPrefab" + MissRefEnv);
                return null;
            }
        }

        public GameObject BlankLevelsPlayHistoryPrefab { get {
                if(blankLevelsPlayHistoryPrefab != null) {
                    return blankLevelsPlayHistoryPrefab;
                }
                Debug.LogError("BlankLevelsPlayHistoryPrefab" + MissRefEnv);
                return null;
            }
        }

        /// <summary>
        /// The setter assigns the backing field first and then calls SetScrollSensitivity with no
        /// arguments, so that method has to obtain the value on its own. There is no check for an
        /// unchanged value, so every assignment triggers the call.
        /// </summary>
        public float ScrollSensitivity { 
            get { 
                return scrollSensitivity;
            }
            set { 
                scrollSensitivity = value;
                SingletonSimple<GuiAPI>.Instance.SetScrollSensitivity();
            }
        }
        #endregion

        #region All Panels Settings
        [Header("All Panels Settings")]
        public Vector2 MenuButtonSize = new Vector2(900, 80);
        public Vector2 MenuButtonSpacing = new Vector2(30, 15);
        /// <summary>
        /// Each component is a 0–255 value divided by 255f, giving about (0.204, 0.4, 0.667).
        /// Buttons and dropdown backgrounds start with the same color.
        /// </summary>
        public Color defaultButtonColor = new Color(52 / 255f, 102 / 255f, 170 / 255f);
        public Color dropDownBackgroundColor = new Color(52 / 255f, 102 / 255f, 170 / 255f);
        /// <summary>
        /// Both column values are plain public ints with no range checks, and nothing in this class
        /// reads them.
        /// </summary>
        public int MinChildrenMoreThanOneColumn = 5;
        public int MaxColumnsPerGrid = 3;
        #endregion

        #region Menu Settings
        /// <summary>
        /// The field is private and serialized so that the Inspector can edit it while code changes
        /// it through the ScrollSensitivity setter. Its default is 35.
        /// </summary>
        [SerializeField]
        private float scrollSensitivity = 35;
        #endregion
    }
}
