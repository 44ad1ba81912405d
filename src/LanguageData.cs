/*
 * Serializable list of key/value text entries, one LanguageItem per string.
 */
using UnityEngine;

[System.Serializable]
public class LanguageData {
    public LanguageItem[] items;
}
