/*
 * Full-screen mask sprite sized to the screen in pixels at Awake; SetSize can resize it later.
 */
using UnityEngine;

namespace Tutorial
{
    public class NtTutorialMask : NtToturialRootItem
    {
        [SerializeField] UISprite mMask;

        void Awake()
        {
            this.SetSize(Screen.width,Screen.height);
        }

        public void SetSize(int w,int h)
        {
            this.mMask.width = w;
            this.mMask.height = h;
        }
    }
}
