/*
 * Stretches this object horizontally so the stage renderer's width matches the main orthographic
 * camera's visible width, and recomputes this whenever the screen resolution changes.
 */
using UnityEngine;

public class StageSizeController : MonoBehaviour
{
    [SerializeField]
    Renderer renStage;

    Vector2 resolution;

    void Awake()
    {
        resolution = new Vector2(Screen.width, Screen.height);
        updateStageSize();
    }

    void Update()
    {
        if(resolution.x != Screen.width || resolution.y != Screen.height)
        {
            resolution.x = Screen.width;
            resolution.y = Screen.height;

            // The scale returns to one first, so the renderer's world-space bounds give the
            // unscaled width and the new ratio does not compound on the old one.
            transform.localScale = Vector3.one;
            updateStageSize();
        }
    }

    void updateStageSize()
    {
        float cameraWidth = Camera.main.orthographicSize * 2f * Camera.main.aspect;
        float stageWidth = renStage.bounds.size.x;

        transform.localScale = new Vector3(cameraWidth / stageWidth, 1f, 1f);
    }
}
