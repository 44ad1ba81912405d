/*
 * Adds evolution, attack, score and per-stat levels to the base size and speed, plus a default
 * value and a per-level increment for each of the four stats.
 */
using UnityEngine;

[System.Serializable]
public class PlayerGermData : GermData {
    public int evolution;
    public float attack;
    public float score;
    public int sizeLevel;
    public int speedLevel;
    public int attackLevel;
    public int scoreLevel;

    public float defaultSize;
    public float defaultSpeed;
    public float defaultAttack;
    public float defaultScore;
    public float sizePerLevel;
    public float speedPerLevel;
    public float attackPerLevel;
    public float scorePerLevel;

}
