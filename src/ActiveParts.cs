/*
 * Serializable wrapper so an array of GameObjects can be set in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ActiveParts {
    public GameObject[] partsList;
}
