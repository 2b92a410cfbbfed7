using UnityEngine;

[CreateAssetMenu(fileName = "Translation Cache", menuName = "ScriptableObjects/Spawn Cached Translation", order = 1)]
public class CachedTranslations : ScriptableObject {
    [SerializeField]
    public TagTranslation[] Cached;
    /// <summary> Whenever this number is different to what we need then we need to re-publish all translations. </summary>
    [SerializeField]
    private int numberOfLanguages;
    [SerializeField]
    public int NumberOfLanguages {
        get { return numberOfLanguages; }
        // Whatever value is assigned, the stored value is always the current
        // SupportedLanguageCount.
        private set {//Only allow this property to be set by us.
            numberOfLanguages = TagTranslation.SupportedLanguageCount;
        }
    }

    /// <summary> This should only be used when saving this cache to disk anyways, for comparing language caches so we know if we need to re-publish their all result. </summary>
    public CachedTranslations() {
        // This stamps the asset with the language count at creation. Translate compares it on load
        // to decide whether the cache is usable.
        NumberOfLanguages = TagTranslation.SupportedLanguageCount;
    }
}
