/*
 * Sets the main camera's orthographic size so the screen height always spans 227 pixels at 10
 * pixels per unit, which is 227 / 2 / 10 = 11.35 whatever the resolution. It also draws every
 * frame of the camera it sits on through mat.
 */
using UnityEngine;

public class BgCameraScript : MonoBehaviour
{

    float unitsPerPixel;
    float mainCameraScale;
    public Material mat;
    private float textureSize = 10f;

    void Awake()
    {
        mainCameraScale = Screen.height / 227f;
        unitsPerPixel = 1 / textureSize;
        Camera.main.orthographicSize = Screen.height / 2f * unitsPerPixel / mainCameraScale;
    }


    void Start()
    {

    }

    void Update()
    {

    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, mat);
    }
}
