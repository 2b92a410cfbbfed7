/*
 * Holds the sprites the interface shows for answer results, level-list expand states and the
 * header buttons used while a level runs, all assigned in the Unity Inspector through private
 * serialized fields. Each public property returns its field when it is set; when it is not, the
 * property logs an error made of a label plus the inherited MissRefEnv text and returns null, so
 * callers get null rather than an exception. AllRefrencesWorkingTest overrides the
 * ValidatedUISetup member and reads every property, giving true only when all twelve sprites are
 * assigned. The Serializable attribute lets the class be embedded as a field inside another
 * component and edited there.
 */
using UnityEngine;

namespace prilaTec
{
    [System.Serializable]
    public sealed class GUIImagesSetup : ValidatedUISetup
    {
        #region GUI Fields
        /// <summary>
        /// Header attributes only group the fields in the Inspector; they have no effect at
        /// runtime.
        /// </summary>
        [Header("Answer Images")]
        [SerializeField] private Sprite correctAnswerImage = default;
        [SerializeField] private Sprite wrongAnswerImage = default;

        [Header("Level Loading Images")]
        [SerializeField] private Sprite notAttemptedImage = default;
        [SerializeField] private Sprite expandShowAllImage = default;
        [SerializeField] private Sprite expandShowHistoryImage = default;
        [SerializeField] private Sprite expandShowLevelsImage = default;
        [SerializeField] private Sprite expandHideImage = default;
        [SerializeField] private Sprite expandCantShowImage = default;

        [Header("Header Images (Level Running)")]
        [SerializeField] private Sprite refreshLevelImage = default;
        [SerializeField] private Sprite nextLevelImage = default;
        [SerializeField] private Sprite questionMarkImage = default;
        [SerializeField] private Sprite questionMarkFlippedImage = default;
        #endregion

        #region Properties
        /// <summary>
        /// Each check is stored in its own local before the &amp;&amp; chain, so every getter runs
        /// and one error is logged per missing sprite instead of stopping at the first. Example: if
        /// only nextLevelImage and refreshLevelImage are empty, two errors are logged and false is
        /// returned.
        /// </summary>
        protected override bool AllRefrencesWorkingTest { get {
                bool correctAnswer = CorrectAnswerImage != null;
                bool wrongAnswer = WrongAnswerImage != null;
                bool notAttempted = NotAttemptedImage != null;
                bool showAll = ExpandShowAllImage != null;
                bool his = ExpandShowHistoryImage != null;
                bool lev = ExpandShowLevelsImage != null;
                bool exp = ExpandHideImage != null;
                bool cantShow = ExpandCantShowImage != null;
                bool next = NextLevelImage != null;
                bool refresh = RefreshLevelImage != null;
                bool quesFLip = QuestionMarkFlippedImage != null;
                bool ques = QuestionMarkImage != null;
                return correctAnswer && wrongAnswer && notAttempted && 
                    showAll && his && lev && exp && cantShow && next && refresh && quesFLip && ques; 
            }
        }

        public Sprite CorrectAnswerImage { get {
                // The comparison uses UnityEngine.Object's overloaded ==, so a sprite whose asset
                // was destroyed also counts as null and takes the logging branch.
                if(correctAnswerImage != null) {
                    return correctAnswerImage;
                }
                Debug.LogError("CorrectAnsImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite WrongAnswerImage { get {
                if(wrongAnswerImage != null) {
                    return wrongAnswerImage;
                }
                Debug.LogError("WrongAnswerImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite NotAttemptedImage { get {
                if(notAttemptedImage != null) {
                    return notAttemptedImage;
                }
                Debug.LogError("NotAttemptedImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite ExpandShowAllImage { get {
                if(expandShowAllImage != null) {
                    return expandShowAllImage;
                }
                Debug.LogError("ExpandShowImage" + MissRefEnv);
                return null;
            }
        }

        /// <summary>
        /// Same pattern as the other getters: the field on success, otherwise one logged error and
        /// a null return that the caller has to handle.
        /// </summary>
        public Sprite ExpandShowHistoryImage {
            get {
                if(expandShowHistoryImage != null) {
                    return expandShowHistoryImage;
                }
                Debug.LogError("ExpandShowImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite ExpandShowLevelsImage { get {
                if(expandShowLevelsImage != null) {
                    return expandShowLevelsImage;
                }
                Debug.LogError("ExpandShowLevelsImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite ExpandHideImage { get {
                if(expandHideImage != null) {
                    return expandHideImage;
                }
                Debug.LogError("ExpandHideImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite ExpandCantShowImage { get {
                if(expandCantShowImage != null) {
                    return expandCantShowImage;
                }
                Debug.LogError("ExpandCantShowImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite RefreshLevelImage { get {
                if(refreshLevelImage != null) {
                    return refreshLevelImage;
                }
                Debug.LogError("RefreshLevelImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite NextLevelImage { get {
                if(nextLevelImage != null) {
                    return nextLevelImage;
                }
                Debug.LogError("NextLevelImage" + MissRefEnv);
                return null;
            }
        }

        /// <summary>
        /// The flipped and unflipped question-mark sprites are separate assets, and the validation
        /// above requires both of them.
        /// </summary>
        public Sprite QuestionMarkFlippedImage { get {
                if(questionMarkFlippedImage != null) {
                    return questionMarkFlippedImage;
                }
                Debug.LogError("QuestionMarkFlippedImage" + MissRefEnv);
                return null;
            }
        }

        public Sprite QuestionMarkImage { get {
                if(questionMarkImage != null) {
                    return questionMarkImage;
                }
                Debug.LogError("InstructionsBar" + MissRefEnv);
                return null;
            }
        }
        #endregion
    }
}
