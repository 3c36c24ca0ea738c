/*
 * Drives one entry of the honour filtering list. SetItemData stores the item data and updates the
 * not-set label, background and text labels. Later calls toggle the select and new marks, load the
 * texture, or show and hide the entry's widgets. SetTexture reads the stored key, so SetItemData
 * must run before it. Most setters return early when their target reference is unassigned, so a
 * prefab may leave those parts out.
 */
using UnityEngine;
using UnityEngine.Assertions;


namespace Wizard
{
    public class FilteringNtHonourSelectionItem : MonoBehaviour
    {
        // The managers of the master tables, by the names the code uses
        private static NtHonourMgr NtHonourMgr { get { return Wizard.Data.Master.NtHonourMgr; } }

        [SerializeField]
        protected UITexture _texture = null;

        [SerializeField]
        private UISprite _selectSprite = null;

        [SerializeField]
        private UILabel _newLabel = null;

        [SerializeField]
        private UISprite _bgSprite = null;

        [SerializeField]
        private UILabel[] _textLabels = null;

        [SerializeField]
        private TweenAlpha _selectTweenAlpha = null;

        [SerializeField]
        private TweenPosition _newTweenPos = null;

        [SerializeField]
        private TweenAlpha _newTweenAlpha = null;

        [SerializeField]
        private UILabel _notSetLabel = null;

        public FilteringNtHonourSelection.ItemData Data { get; private set; }

        public void SetItemData(FilteringNtHonourSelection.ItemData data)
        {
            Data = data;
            if (_notSetLabel != null)
            {
                // Only the entry whose key is exactly "100000" shows the not-set label, filled
                // with the item's name; any other key hides it.
                if (Data._key == "100000")
                {
                    MonoUtils.SetActive(_notSetLabel, true);
                    _notSetLabel.text = Data._name;
                }
                else
                {
                    MonoUtils.SetActive(_notSetLabel, false);
                }
            }

            SetBgSprite(data._isDisplaySprite);
            SetTextLabels(data._texts);
        }

        private void SetBgSprite(bool isDisplaySprite)
        {
            if (_bgSprite == null)
            {
                return;
            }

            _bgSprite.gameObject.SetActive(isDisplaySprite);
        }

        private void SetTextLabels(string[] texts)
        {
            if (_textLabels == null || _textLabels.Length == 0)
            {
                return;
            }

            // A null array hides every label, so no text from an earlier item stays visible.
            if (texts == null)
            {
                for (int i = 0; i < _textLabels.Length; ++i)
                {
                    _textLabels[i].gameObject.SetActive(false);
                }

                return;
            }

            // Example: with three labels and texts {"A", null}, label 0 shows "A", label 1 is
            // hidden because its text is null, and label 2 is hidden because no text exists at
            // that index.
            for (int i = 0; i < _textLabels.Length; ++i)
            {
                UILabel label = _textLabels[i];
                if (i >= texts.Length || texts[i] == null)
                {
                    label.gameObject.SetActive(false);
                    continue;
                }

                label.gameObject.SetActive(true);
                label.text = texts[i];
            }
        }

        public virtual void SetTexture(Texture texture)
        {
            if (_texture == null)
            {
                return;
            }

            // Looks up the texture by Data._key, so SetItemData must run first; int.Parse throws
            // if the key is not a number.
            NtHonourMgr.SetTextureOrMaterial(GetComponent<UITexture>(), int.Parse(Data._key));
        }

        public void SetActiveSelectMark(bool isActive)
        {
            if (_selectSprite == null)
            {
                return;
            }

            // The object is toggled only when its state differs, but the ping-pong fade restarts
            // on every activating call.
            if (_selectSprite.gameObject.activeSelf != isActive)
            {
                _selectSprite.gameObject.SetActive(isActive);
            }

            if (isActive == true)
            {
                _selectTweenAlpha.PlayPingPong();
            }
        }

        public void SetActiveNewMark(bool isActive)
        {
            if (_newLabel == null)
            {
                return;
            }

            if (_newLabel.gameObject.activeSelf != isActive)
            {
                _newLabel.gameObject.SetActive(isActive);
            }

            // Both tweens are rewound before playing forward, so the mark's entrance animation
            // starts over each time it is shown.
            if (isActive == true)
            {
                _newTweenPos.ResetToBeginning();
                _newTweenPos.PlayForward();
                _newTweenAlpha.ResetToBeginning();
                _newTweenAlpha.PlayForward();
            }
        }

        public void SetVisible(bool isVisible)
        {
            // Hides by disabling the widgets rather than deactivating their objects, so the active
            // states set by the mark methods are kept.
            _texture.enabled = isVisible;
            _selectSprite.enabled = isVisible;
            _newLabel.enabled = isVisible;

            if (_bgSprite != null)
            {
                _bgSprite.enabled = isVisible;
            }
        }
    }
}
