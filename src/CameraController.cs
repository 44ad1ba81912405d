using UnityEngine;

/// <summary>
/// Moves the main camera up and down the stack of stages by a vertical drag, kept between the
/// first and the last stage, and tells each stage every frame whether it is in view.
/// </summary>
public class CameraController : MonoBehaviour {
    [SerializeField]
    private Camera cam;

    private bool isDragging;
    private float lastPointerY;

    void Update() {
        if (Input.GetMouseButton(0)) {
            if (isDragging) {
                // The stages follow the finger, so the camera moves the other way.
                float worldPerPixel = cam.orthographicSize * 2f / Screen.height;
                moveTo(transform.position.y - (Input.mousePosition.y - lastPointerY) * worldPerPixel);
            }
            isDragging = true;
            lastPointerY = Input.mousePosition.y;
        } else {
            isDragging = false;
        }

        float top = transform.position.y + cam.orthographicSize;
        float bottom = transform.position.y - cam.orthographicSize;
        for (int i = 1; i <= StageManager.instance.maxStage; i++) {
            StageController stage = StageManager.instance.getController(i);
            if (stage != null) {
                stage.onVisibilityChanged(stage.getBottom() < top && stage.getTop() > bottom);
            }
        }
    }

    private void moveTo(float y) {
        float first = StageManager.instance.getController(1).transform.position.y;
        float last = StageManager.instance.getController(StageManager.instance.maxStage).transform.position.y;
        Vector3 pos = transform.position;
        pos.y = Mathf.Clamp(y, first, last);
        transform.position = pos;
    }
}
