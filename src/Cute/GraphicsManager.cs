/*
 * Hooks every camera's pre-render so the first camera drawn in each frame clears to transparent
 * colour. When a different camera becomes first, the previous one gets its own clear flags back.
 * Disabling the component unhooks the callback and restores the flags.
 */
using UnityEngine;

namespace Cute
{
public class GraphicsManager : MonoBehaviour
{
    float PrevDepth = float.MaxValue;
    FirstCamera m_FirstCamera = new FirstCamera(null, CameraClearFlags.Nothing);

    struct FirstCamera {
        public Camera camera;
        public CameraClearFlags originalClearFlags;

        public FirstCamera(Camera cam, CameraClearFlags flags) {
            camera = cam;
            originalClearFlags = flags;
        }
    }

    void OnEnable()
    {
        Camera.onPreRender += OnCameraPreRender;
    }

    void OnDisable()
    {
        Camera.onPreRender -= OnCameraPreRender;
        setFirstCamera(null);
    }

    public void OnCameraPreRender(Camera cam) {

        // Cameras render in ascending depth, so a depth lower than the last one marks a new frame.
        // For example, depths 0, 1 and then 0 again.
        if (cam.depth < PrevDepth) {
            if (null == m_FirstCamera.camera || !isFirstCamera(cam)) {

                setFirstCamera(cam);
            }
        }

        PrevDepth = cam.depth;
    }

    void setFirstCamera(Camera cam) {

        if (null != m_FirstCamera.camera) {
            m_FirstCamera.camera.clearFlags = m_FirstCamera.originalClearFlags;
        }

        if (null != cam) {
            m_FirstCamera.camera = cam;
            m_FirstCamera.originalClearFlags = cam.clearFlags;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = Color.clear;
        }
        else {
            m_FirstCamera.camera = null;
            m_FirstCamera.originalClearFlags = CameraClearFlags.Nothing;
        }   
    }

    bool isFirstCamera(Camera cam) { 
        // Compares names, so different cameras with the same name count as the same camera.
        return cam.name.Equals(m_FirstCamera.camera.name);
    }
}

} // namespace Cute
