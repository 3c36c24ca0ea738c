/*
 * Sets the UILabel on this object to the system text for m_textID once at Start; Set only changes
 * the ID.
 */
using UnityEngine;
using Wizard;

public class StaticTextForUILabel : MonoBehaviour
{
    /*静的テキストはここから*/
    [SerializeField]
    private string m_textID="";
    /*静的テキストはここまで*/

    void Start()
    {
        UILabel uiLabel = GetComponent<UILabel>();
        if (uiLabel)
        {
            // 静的テキストの取得
            uiLabel.text = Data.SystemText.Get(m_textID);
        }
    }

    public void Set(string id, string memo)
    {
        m_textID = id;
    }
}
