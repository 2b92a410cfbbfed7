using Crystal;
using UnityEngine;
using UnityEngine.UI;

namespace Crystal
{
    public class SafeAreaTesting: MonoBehaviour
    {
        /// <summary>
        /// These are private without SerializeField, so the Inspector neither shows nor saves them.
        /// </summary>
        SafeArea.SimDevice[] Sims;
        int SimIdx = 0;
    }
}
