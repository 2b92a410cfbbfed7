/*
 * Holds the colors used for answer feedback and a ColorBlock shared by input fields. Unlike the
 * other setup classes it has no validation, because every member is a value type and cannot be
 * null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace prilaTec
{
    [System.Serializable]
    public sealed class QuestionColors
    {
        #region Colors Fields And Props
        [Header("Input Field Shared Color Info")]
        [SerializeField] private ColorBlock inputColorBlock = default;
        /// <summary>
        /// The private setter means only this class can replace the block, and since ColorBlock is
        /// a struct, each read gives the caller a copy.
        /// </summary>
        public ColorBlock InputColorBlock { get { return inputColorBlock; } private set { inputColorBlock = value; } } // Assume correct.
        #endregion

        [Header("Answer Colors")]
        public Color correctAnswerColor = Color.green;
        public Color midAnswerColor = Color.yellow;
        public Color wrongAnswerColor = Color.red;
        public Color blankAnswerColor = Color.black;
    }
}
