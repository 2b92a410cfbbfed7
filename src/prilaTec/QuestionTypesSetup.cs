/*
 * Holds the question holder object, the single and double question panel prefabs and their layout
 * sizes, plus SpawnQuestionPanel, which clones a prefab into the question grid and binds a
 * question to it. Validation covers the three object references, and spawning refuses to run
 * unless that validation passes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace prilaTec
{
    [System.Serializable]
    public sealed class QuestionTypesSetup : ValidatedUISetup
    {
        [SerializeField] private GameObject questionHolder = default;

        [Header("Question Prefabs")]
        [SerializeField] private GameObject questionSinglePrefab = default;
        [SerializeField] private GameObject questionDoublePrefab = default;

        #region Properties
        protected override bool AllRefrencesWorkingTest { get {
                bool questionHolderWork = QuestionHolder != null;
                bool problemSingle = QuestionSinglePrefab != null;
                bool problemDouble = QuestionDoublePrefab != null;
                return questionHolderWork && problemSingle && problemDouble; 
            }
        }

        public GameObject QuestionHolder { get {
                if(questionHolder != null) {
                    return questionHolder;
                }
                Debug.LogError("QuestionHolder" + MissRefEnv);
                return null;
            }
        }
        
        public GameObject QuestionSinglePrefab { get {
                if(questionSinglePrefab != null) {
                    return questionSinglePrefab;
                }
                Debug.LogError("QuestionSinglePrefab" + MissRefEnv);
                return null;
            }
        }

        public GameObject QuestionDoublePrefab { get {
                if(questionDoublePrefab != null) {
                    return questionDoublePrefab;
                }
                Debug.LogError("QuestionDoublePrefab" + MissRefEnv);
                return null;
            }
        }
        #endregion

        #region Question Panel Layout Settings
        /// <summary>
        /// Double panels are 345 high against 115 for single ones, exactly three times taller, with
        /// identical spacing.
        /// </summary>
        public Vector2 QuestionSingleSize = new Vector2(615, 115);
        public Vector2 QuestionSingleSpacing = new Vector2(30, 40);
        public Vector2 QuestionDoubleSize = new Vector2(615, 345);
        public Vector2 QuestionDoubleSpacing = new Vector2(30, 40);
        #endregion

        /// <summary>
        /// Steps: clone the prefab, reparent it under the question grid, reset its scale, bind the
        /// question through SetQuestion, then flag the grid for a layout rebuild. Any failed
        /// precondition returns null after logging an error.
        /// </summary>
        public QuestionPanelBase SpawnQuestionPanel(GameObject qbPanelPrefab, QuestionBase qb) {
            // Validate is checked first; a failure there and a null argument both end at the
            // single log message below.
            if(Validate && qbPanelPrefab != null && qb != null) {
                GameObject newQb = Object.Instantiate(qbPanelPrefab);
                // SetParent keeps world position by default, which rescales the local transform to
                // offset the parent's scale; the next line resets it to one so the panel matches
                // the grid's scale.
                newQb.transform.SetParent(SingletonPersistant<GameManager>.Instance.iSet.panels.Question.transform);
                newQb.transform.localScale = Vector3.one;

                // The prefab must carry a QuestionPanelBase on its root object, since GetComponent
                // only searches that object.
                QuestionPanelBase qbPan = newQb.GetComponent<QuestionPanelBase>();
                if(qbPan != null) {
                    qbPan.SetQuestion(qb);
                } else {
                    Debug.LogError("QuestionPanelBase was not found on qbPanelPrefab: " + qbPanelPrefab.name);
                    return null;
                }

                // Marking the grid's RectTransform makes the GridLayoutGroup place the new child
                // on the next layout pass instead of leaving it at its spawn position.
                LayoutRebuilder.MarkLayoutForRebuild(SingletonPersistant<GameManager>.Instance.iSet.panels.Question.transform as RectTransform);
                return qbPan;
            }
            Debug.LogError("Either the InterfaceSetup is missing references or one of the passed two vars was null.");
            return null;
        }
    }
}
