/*
 * Holds one translation row: a tag and its English and Spanish text, serialized so the cache asset
 * can store it. The validating constructor requires a tag starting with Translate.TagStartChar and
 * stores it lowercased. ToString returns the text for Translate.ActiveLanguage. Value equality
 * over all three strings lets Translate.AddTaggedWord tell when a spreadsheet row differs from
 * what is already loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class TagTranslation : IEquatable<TagTranslation> {
    public enum SupportedLanguage {
        English,
        Spanish
    }
    /// <summary>
    /// Counts the enum's names, two here; the cache asset stores this count so a cache built for a
    /// different language set can be detected.
    /// </summary>
    public static readonly int SupportedLanguageCount = Enum.GetNames(typeof(SupportedLanguage)).Length;
    [SerializeField]
    private string _tag;
    [SerializeField]
    private string _english;
    [SerializeField]
    private string _spanish;

    //These should correlate to Translate.ActiveLanguage, or the layout and printing of these should change.
    public static SupportedLanguage GetSystemLanguage {
        get {
            // Any system language without a case here falls back to English.
            switch (Application.systemLanguage) {
                case SystemLanguage.English: return SupportedLanguage.English;
                case SystemLanguage.Spanish: return SupportedLanguage.Spanish;
                default:                     return SupportedLanguage.English;
            }
        }
    }
    public const SupportedLanguage DefaultLanguage = SupportedLanguage.English;
    public TagTranslation(string tag, string english, string spanish) {
        // A blank tag, or one not starting with the tag character, is only logged, and all three
        // fields stay null.
        if (tag.Length > 0) {
            if (tag[0] == Translate.TagStartChar) {
                // Lowercasing matches Translate.Tag, which lowercases before lookup, so "#Menu"
                // and "#MENU" both resolve to "#menu".
                Tag = tag.ToLowerInvariant();
                English = english;
                Spanish = spanish;
                if (SingletonPersistant<Translate>.Instance.debugTranslate.LoadingTags) {
                    Debug.Log("Added tag: " + Tag);
                }
            } else {
                Debug.LogError(string.Format("Tag <{0}> didn't start with <{1}> as all tags must!", tag, Translate.TagStartChar));
            }
        } else {
            Debug.LogError("Tag must not be blank!");
        }
    }
    /// <summary>
    /// Copies the fields as they are, without validation or lowercasing; Translate uses it to load
    /// cached entries.
    /// </summary>
    public TagTranslation(TagTranslation tagTranslationSrc) {
        Tag = tagTranslationSrc.Tag;
        English = tagTranslationSrc.English;
        Spanish = tagTranslationSrc.Spanish;
    }
    public string Tag {
        get { return _tag; }
        private set { _tag = value; }
    }
    public string English {
        get { return _english; }
        private set { _english = value; }
    }
    public string Spanish {
        get { return _spanish; }
        private set { _spanish = value; }
    }
    public override string ToString() {
        // Adding a language to the enum without a case here makes every lookup throw.
        switch (Translate.ActiveLanguage) {
            case SupportedLanguage.English: return English;
            case SupportedLanguage.Spanish: return Spanish;
            default:
                Debug.LogError("Translate.ActiveLanguage is an unimplemented language in LanguageTranslations.");
                throw new System.ArgumentException("Translate.ActiveLanguage is an unimplemented language in LanguageTranslations.");
        }
    }
    public override bool Equals(object obj) {
        return Equals(obj as TagTranslation);
    }

    public bool Equals(TagTranslation other) {
        return other != null &&
               Tag == other.Tag &&
               English == other.English &&
               Spanish == other.Spanish;
    }

    /// <summary>
    /// Goes through the default comparer, so two nulls are equal and a null against a non-null is
    /// unequal.
    /// </summary>
    public static bool operator ==(TagTranslation left, TagTranslation right) {
        return EqualityComparer<TagTranslation>.Default.Equals(left, right);
    }

    public static bool operator !=(TagTranslation left, TagTranslation right) {
        return !(left == right);
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }
}
