/*
 * Shows or hides the official-user icon on a battle start user panel by toggling the sprite's
 * GameObject.
 */
using UnityEngine;

namespace Wizard
{
    public class BattleStartUserPanel : MonoBehaviour
    {
        [SerializeField]
        private UISprite _officialUserIconSprite;

        public void SetActiveOfficialUserIconSprite(bool isActive)
        {
             _officialUserIconSprite.gameObject.SetActive(isActive);
        }
    }
}
