/*
 * Gathers the gacha scene's camera, light, box, clan labels and the two rarity textures as
 * inspector-assigned fields. Each is exposed through a get-only property, so other code can reach
 * these objects without being able to reassign the references.
 */
using UnityEngine;
using UnityEngine.Serialization;

//---------------------------------
//ガチャ使うオブジェクトまとめて管理
//---------------------------------
public class GachaObj : MonoBehaviour
{

	//ガチャ用カメラ
	[SerializeField]
	private Camera m_GachaCamera;
	public Camera GachaCamera{ get { return m_GachaCamera; } }

	//ガチャ用ライト
	[SerializeField]
	private GameObject m_GachaLight;
	public GameObject GachaLight{ get { return m_GachaLight; } }

	//ガチャボックス
	[SerializeField]
	private GameObject m_GachaBox;
	public GameObject GachaBox{ get { return m_GachaBox; } }

	//ガチャクランラベル
	[SerializeField]
	private GameObject m_ClanLabels;
	public GameObject ClanLabels{ get { return m_ClanLabels; } }

	//ガチャ レアリティ三日月
	[SerializeField]
	private UITexture m_DarkSideTex;
	public UITexture DarkSideTex{ get { return m_DarkSideTex; } }

	//ガチャ レアリティ黒いBg
	[SerializeField]
	private UITexture m_BgBlackTex;
	public UITexture BgBlackTex{ get { return m_BgBlackTex; } }
}
