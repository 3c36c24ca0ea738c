/*
 * Customises an image selection list: the selected item's texture and name go into optional
 * widgets, and clicking an unselectable item looks up its master record by key to open a mission
 * task dialog or a notice.
 */
using Zenvalor;
using UnityEngine;

namespace Wizard
{
    public class FilteringNtBgSelection : FilteringImageSelection
    {
        [SerializeField]
        private GameObject m_taskGuideObj1 = null;
        [SerializeField]
        private GameObject m_taskGuideObj2 = null;
        protected override void SetSelectedDisplay(ItemData data)
        {
            if (_selectedItemTexture != null)
            {
                _selectedItemTexture.mainTexture = data.Texture;
                _selectedItemTexture.enabled = true;
            }

            if (_selectedItemNameLabel != null)
            {
                _selectedItemNameLabel.text = data._name;
            }
        }
        protected override void OnClickNonSelectableItem(ItemData data)
        {
            // The key must parse as an integer; with no matching record nothing opens.
            var ntCG = Data.Master.ntCGDatas.Find(v=>v.id == int.Parse(data._key));
            // A mission_id of 0 falls through to the notice dialog.
            if (ntCG != null && ntCG.mission_id != 0)
            {
                DialogTaskMgr.GetInstance().OpenByMissionId(ntCG.mission_id, m_taskGuideObj1, m_taskGuideObj2);
            }
            else if (ntCG != null)
            {
                UIManager.GetInstance().CreateConfirmationDialog(ntCG.nt_notice, "", null, "");
            }
        }
    }
}
