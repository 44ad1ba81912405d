/*
 * Copies its stage controller's id into a public field on Awake.
 */
using UnityEngine;

public class WallController : MonoBehaviour {

    [SerializeField] StageController stageController;
    public int stageId;

    void Awake() {
        stageId = stageController.stageId;
    }
}
