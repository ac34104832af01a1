/*
 * Keeps a spawned UI "Point" marker over this world object: after Init, each LateUpdate projects
 * the object's position to screen coordinates.
 */
using JEngine.Core;
using UnityEngine;

public class ChangePos : MonoBehaviour
{
    public Canvas canvas;
    public GameObject Object;
    Camera m_camera;

    private bool waitingInit = true;
    public void Init() {
        m_camera = Camera.main;
        Object = Instantiate(JResource.LoadRes<GameObject>("Point.prefab"), canvas.transform);
        // LateUpdate does nothing until Init has created the marker and cached the camera.
        waitingInit = false;
    }


    void LateUpdate()
    {
        if (!waitingInit) {
            Object.transform.position = m_camera.WorldToScreenPoint(this.transform.position);
        }
    }
}
