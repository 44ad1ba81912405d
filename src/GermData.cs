/*
 * Serializable pair of size and speed values, the base of PlayerGermData.
 */
using UnityEngine;

[System.Serializable]
public class GermData {
    public float size;
    public float speed;
}
