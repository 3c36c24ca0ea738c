/*
 * On Start, subscribes this object's UI click and/or press events so that each one asks the
 * assigned scene to change to the state picked from the table by the open index.
 */
using UnityEngine;

public class MecanimChangeState : MonoBehaviour
{
	[SerializeField]
	private MecanimSceneBase	m_scene;									// 含まれているメカニムシーンベース
	[SerializeField]
	private bool				m_onClick		= true;						// クリックフラグ
	[SerializeField]
	private bool				m_onPress;									// 押すフラグ
	[SerializeField]
	private MecanimStateBase[]	m_stateTable;								// ステートテーブル
	[SerializeField]
	private float				m_openIdx;									// 開始インデックス

	// 開始処理
	private void Start()
	{
		// シーンなし
		if( !m_scene )
		{
			print( "MecanimSceneBaseをセットしてください" );
			// Returning here leaves no handlers registered, so clicks and presses do nothing.
			return;
		}

		// クリック動作
		if( m_onClick )
		{
			UIEventListener.Get( gameObject ).onClick += OnClickFunc;
		}

		// 押す動作
		if( m_onPress )
		{
			UIEventListener.Get( gameObject ).onPress += OnPressFunc;
		}
	}

	// クリック処理
	private void OnClickFunc( GameObject g )
	{
		// The float index is truncated by the cast, so 1.7 selects entry 1.
		m_scene.ChangeState( m_stateTable[( int )m_openIdx], false, false );
	}

	// 押された時の処理
	private void OnPressFunc( GameObject g, bool state )
	{
		// The press flag is ignored, so every press callback triggers the change.
		m_scene.ChangeState( m_stateTable[( int )m_openIdx], false, false );
	}
}
