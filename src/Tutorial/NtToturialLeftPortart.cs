/*
 * Shows a step's text in a portrait box. For steps without a cover mask, the box hides itself and
 * marks itself finished after delay_time, but not before its background texture has loaded. Awake
 * starts the load, and the load callback assigns the texture and clears mTexLoading.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

namespace Tutorial
{
    public class NtToturialLeftPortart : NtToturialRootItem
    {
        [SerializeField] UILabel mLabel;
        [SerializeField] GameObject mRoot;
        [SerializeField] UITexture mTexture;
        ZenvalorTutorialData mData;
        bool mIsDirty;
        float mAccumulateTime = 0f;
		/// <summary>
		/// Cleared only by the load callback, so the auto-hide also waits for the texture. For
		/// example, with delay_time 2 s and the load done at 3 s, the box hides on the first frame
		/// after 3 s.
		/// </summary>
		bool mTexLoading = true;
		string TextureName = "first_tips_bg_01";

        public void SetText(string text)
        {
            mLabel.text = text;
        }

        /// <summary>
        /// Restarts the timer on every call. Only unmasked steps arm it; masked steps leave the box
        /// shown until something else hides it.
        /// </summary>
        public void SetData(ZenvalorTutorialData data)
        {
           this.mData = data;
           SetText(mData.desc);
		   SetFinished (false);
           if(data.IsCoverMask == 0)
           {
               this.mIsDirty = true;
           }
           mAccumulateTime = 0f;
        }
        
        private void Update()
        {
            if(mIsDirty && mData != null)
            {
                mAccumulateTime += Time.deltaTime;
                if(mAccumulateTime >= mData.delay_time && mTexLoading == false)
                {
                    mIsDirty = false;
                    SetFinished(true);
                    Show(false,true);
                }
            }
        }

		private void Awake()
		{
			this.LoadCardPanelTexture();
		}

		/// <summary>
		/// Requests the bundle that holds the background, then loads the texture from it in the
		/// completion callback.
		/// </summary>
		private void LoadCardPanelTexture()
		{
			UIManager.GetInstance();
			ResourcesManager resourceManager = Toolbox.ResourcesManager;
			List<string> bundelLSt = new List<string>();
			string texturePath = resourceManager.GetAssetTypePath(TextureName, ResourcesManager.AssetLoadPathType.NtFreshMan);
			bundelLSt.Add(texturePath);
			resourceManager.StartCoroutine_LoadAssetGroupSync(bundelLSt, () =>
				{
					mTexture.mainTexture = resourceManager.LoadObject(resourceManager.GetAssetTypePath(TextureName, ResourcesManager.AssetLoadPathType.NtFreshMan, true), true) as Texture;
					mTexLoading = false;
				}, true);
		}
    }
}
