using UnityEngine;

/// <summary>
/// Picks a random colour when it wakes and gives it to its sprite renderers.
/// </summary>
public class RandomColorController : MonoBehaviour {
    [SerializeField]
    private SpriteRenderer[] srList;

    [HideInInspector]
    public Color randomColor;

    void Awake() {
        randomColor = new Color(Random.value, Random.value, Random.value);
        foreach (SpriteRenderer sr in srList) {
            sr.color = randomColor;
        }
    }
}
