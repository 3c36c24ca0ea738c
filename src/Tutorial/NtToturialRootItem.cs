/*
 * Base for the tutorial UI pieces. It handles placement, reparenting with unit scale and zero
 * rotation, layer, panel depth, and a finished flag. Showing with effect pops the object in by
 * scaling from 0.2 to 1 over 0.2 s, while hiding is always immediate.
 */
using UnityEngine;

namespace Tutorial
{
	public class NtToturialRootItem : MonoBehaviour
	{
        /// <summary>
        /// Set by subclasses when their step ends; read through isFinised.
        /// </summary>
        bool mIsFinished;
        TweenScale mTScale;
		public virtual void SetPos(Vector3 pos)
		{
			this.transform.localPosition = pos;
		}

		/// <summary>
		/// Assigning parent keeps the world transform, so the local scale and rotation are reset to
		/// make the piece match its new parent.
		/// </summary>
		public void SetParent(Transform transParent)
		{
			this.transform.parent = transParent;
			this.transform.localScale = Vector3.one;
			this.transform.localEulerAngles = Vector3.zero;
		}
        
        public void SetLayer(int layer)
        {
            NtTutorialMgr.Instance.SetLayer(this.transform,layer);
        }

		public void SetWorldPos(Vector3 pos)
		{
			this.transform.position = pos;
		}

        /// <summary>
        /// Pops the object from half size to full size over 0.2 s.
        /// </summary>
        void OnFinised()
        {
            this.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
            TweenScale.Begin(this.gameObject,0.2f,Vector3.one);
        }
        
        void OnClose()
        {
            this.gameObject.SetActive(false);
        }
        
        public bool isFinised()
        {
            return mIsFinished;
        }
        
        public void SetFinished(bool finish)
        {
            mIsFinished = finish;
        }

		/// <summary>
		/// Hiding just deactivates the object, with or without effect; only showing with effect
		/// adds the scale tween.
		/// </summary>
		public void Show(bool isShow,bool isEffect = true)
		{
            if(isEffect)
            {
                if(isShow)
                {
                    this.gameObject.SetActive(isShow);
                    this.transform.localScale = new Vector3(0.2f,0.2f,0.2f);
                    this.mTScale = TweenScale.Begin(this.gameObject,0.2f,Vector3.one);
                }
                else
                {
                    this.gameObject.SetActive(false);
                }
            }
            else
            {
                this.gameObject.SetActive(isShow);
            }
		}
        
        /// <summary>
        /// Does nothing unless this same object has a UIPanel.
        /// </summary>
        public void SetDetph(int depth)
        {
            UIPanel panel = this.transform.GetComponent<UIPanel>();
            if(panel != null)
            {
                panel.depth = depth;
            }
        }
	}
}
