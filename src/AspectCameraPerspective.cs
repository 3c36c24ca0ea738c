/*
 * Sets the camera's vertical field of view from the screen aspect once, and again after each
 * UpdateFov call.
 */
using UnityEngine;

public class AspectCameraPerspective : MonoBehaviour
{
    // Fovを更新
    private Camera			m_camera;
	private bool            m_isSetFOV = false;
    public void UpdateFov()
    {
        m_isSetFOV = false;
    }

    
    private void Start()
    {
        m_camera = GetComponent<Camera>();
    }

    private void Update()
    {
        	// 実行しているプラットフォーム別に処理を呼び分ける
		if ( m_isSetFOV == false &&
            GameMgr.GetIns() != null &&
            m_camera != null )
		{
			float screenWidth = 0f;
			float screenHeight = 0f;
			if ( Screen.width > Screen.height )
			{
				screenWidth = Screen.width;
				screenHeight = Screen.height;
			}
			else
			{
				screenWidth = Screen.height;
				screenHeight = Screen.width;
			}

			// Long side over short side, so orientation does not matter: 16:9 gives atan2(1,
			// 1.778) ≈ 29.4°, doubled to ≈ 58.7°. On iPhone X the value is then overridden with
			// 60.
			m_camera.fieldOfView = Mathf.Atan2 ( 1, ( screenWidth / screenHeight ) ) * 57.29578f * 2f;

            if( UIManager.IsIphoneX )
            {
                m_camera.fieldOfView = 60.0f;
            }
            
			m_isSetFOV = true;
		}
    }
}
