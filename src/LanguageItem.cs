/*
 * One serializable text entry pairing a lookup key with its string value.
 */
using UnityEngine;

[System.Serializable]
public class LanguageItem {
    public string key;
    public string value;
}
