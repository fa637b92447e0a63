/*
 * Pins the camera's render area to a fixed width × height pixel rectangle at the bottom-left of
 * the screen, reapplied every frame and before rendering.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConstantViewportSetter : MonoBehaviour
{
    public int width;
    public int height;

    // Keeps the camera size constant over different angle ratios

    void Start() {

        gameObject.GetComponent<Camera>().pixelRect = new Rect(0,0,width,height);

        // Sets the half-height in world units: a height of 640 gives 10, so the view spans 20
        // units at 32 pixels each.
        gameObject.GetComponent<Camera> ().orthographicSize = height/64.0f;

    }

    void Update() {

        gameObject.GetComponent<Camera>().pixelRect = new Rect(0,0,width,height);


    }


    void OnPreRender() {

        gameObject.GetComponent<Camera>().pixelRect = new Rect(0,0,width,height);


    }

}
