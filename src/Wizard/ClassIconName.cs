/*
 * Fills a label and a sprite for a class id. The label text is the clan name for that id, the
 * label is styled from the clan of the class's character parameters, and the icon is looked up
 * with the id cast to ClanType.
 */
using UnityEngine;

namespace Wizard
{
    public class ClassIconName : MonoBehaviour
    {
        [SerializeField]
        private UILabel _labelClassName = null;

        [SerializeField]
        private UISprite _spriteClassIcon = null;

        public void SetClass(int classId)
        {
            var prm = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classId, true);
            _labelClassName.text = GameMgr.GetIns().GetDataMgr().GetClanNameByKey(classId);
            ClassCharaPrm.SetClassLabelSetting(_labelClassName, prm.clan);
            _spriteClassIcon.spriteName = ClassCharaPrm.GetIconSpriteName((CardBasePrm.ClanType)classId);
        }
    }
}
