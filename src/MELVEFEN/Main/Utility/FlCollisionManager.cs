/*
 * Maps each registered Collider to the FlObjectBase that owns it, and keeps a set of FlRoot
 * objects whose objects were registered together. Every registration runs Optimize, which drops
 * roots and objects whose Unity objects are gone. GetFirstHitObject casts a ray through a screen
 * point from each camera in the input manager's camera list and keeps hits whose colliders are
 * registered. It sorts them front-most first and returns the leading run of hits up to the first
 * one that can't be passed through. The returned list is a shared field that the next
 * GetFirstHitObject or OptimizeAll call clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
	public class FlCollisionManager
	{
		// ターゲットオブジェクト
		private List<FlObjectBase> _targetObjectList;
		/// <summary>
		/// _targetObjectList gathers every registered hit from all cameras, and _tempObjectList is
		/// the filtered result that is handed back to callers.
		/// </summary>
		private List<FlObjectBase> _tempObjectList;

		// テンポラリ
		private List<System.Object> _tempList;

		// ルート
		private Hashtable _rootTable;

		// オブジェクト
		private Hashtable _objectTable;

		// Constructor
		public FlCollisionManager()
		{
			_targetObjectList = new List<FlObjectBase>();
			_tempObjectList = new List<FlObjectBase>();

			_tempList = new List<System.Object>();

			// _rootTable maps each root to itself and serves as a set. _objectTable is keyed by
			// Collider, so one collider belongs to at most one object.
			_rootTable = new Hashtable();
			_objectTable = new Hashtable();
		}

		// ルートの登録
		public void AddRoot( FlRoot root )
		{
			// 引数の判定
			if ( root == null )
				return;

			// コライダーの登録が無い場合
			if ( root.ColliderTable.Count == 0 )
				return;

			// オブジェクトの登録が無い場合
			if ( root.ObjectList.Count == 0 )
				return;

			// 既に登録されているか
			if ( ExistRoot( root ) )
				return;

			// ルートの登録
			_rootTable.Add( root, root );

			// ルート内のコライダー登録
			foreach( FlObjectBase o in root.ObjectList )
			{
				// AddObject skips objects with no collider or with a collider that is already
				// registered, and runs Optimize after each add. The root itself stays registered
				// even if none of its objects are added.
				AddObject( o );
			}

			// 最適化
			Optimize();
		}

		// オブジェクトの登録
		public void AddObject( FlObjectBase targetObject )
		{
			// 引数の判定
			if ( targetObject.Collider == null )
				return;

			// 登録判定
			if ( ExistObject( targetObject ) )
				return;

			// コライダーが登録されているか
			if ( _objectTable.ContainsKey( targetObject.Collider ) )
				return;

			// オブジェクトを登録
			_objectTable.Add( targetObject.Collider, targetObject );

			// 最適化
			Optimize();
		}

		// コリジョンの登録
		public void AddCollision( Collider collider, string sortLayer, int sortOrder )
		{
			// 引数の判定
			if ( collider == null )
				return;

			// コライダーが登録されているか
			if ( _objectTable.ContainsKey( collider ) )
				return;

			// 仮オブジェクトの生成
			FlObjectBase tempObject =  FlObjectBase.CreateTempObject( collider.gameObject, collider, sortLayer, sortOrder );

			// オブジェクトを登録
			_objectTable.Add( collider, tempObject );

			// 最適化
			Optimize();
		}

		// ルートの登録の有無
		public bool ExistRoot( FlRoot targetRoot )
		{
			if ( _rootTable.ContainsKey( targetRoot ) )
				return true;

			return false;
		}

		// オブジェクトの登録の有無
		public bool ExistObject( FlObjectBase targetObject)
		{
			// The check is made by collider, so a different object that shares a registered
			// collider also counts as present.
			if ( _objectTable.ContainsKey( targetObject.Collider ) )
				return true;

			return false;
		}

		// 最適化
		public void OptimizeAll()
		{
			Optimize();

			// After pruning, both hit lists are emptied, which also empties any list that
			// GetFirstHitObject returned earlier.
			_tempObjectList.Clear();
			_targetObjectList.Clear();
		}

		// 最適化
		private void Optimize()
		{
			// Each table is copied to _tempList before it is cleared and refilled, because a
			// Hashtable can't be changed while its Values are being enumerated. Only entries whose
			// own reference and GameObject (and, for objects, Collider) are still non-null
			// survive.
			_tempList.Clear();

			// ルートのリスト判定
			foreach( FlRoot root in _rootTable.Values )
			{
				if ( root == null )
					continue;

				if ( root.gameObject == null )
					continue;

				_tempList.Add( root );
			}

			// ルートのリストを元に戻す
			_rootTable.Clear();
			foreach( FlRoot root in _tempList )
			{
				_rootTable.Add( root, root );
			}

			// テンポラリを開放
			_tempList.Clear();

			// コライダーリスト判定
			foreach( FlObjectBase o in _objectTable.Values )
			{
				if ( o == null )
					continue;

				if ( o.GameObject == null )
					continue;

				if ( o.Collider == null )
					continue;

				_tempList.Add( o );
			}

			// コライダーリストを元に戻す
			_objectTable.Clear();
			foreach( FlObjectBase o in _tempList )
			{
				// Entries are re-keyed by the object's current Collider, not by the key they had
				// before.
				_objectTable.Add( o.Collider, o );
			}

			// テンポラリを開放
			_tempList.Clear();
		}

		// ヒットオブジェクトを順番に詰める
		public List<FlObjectBase> GetFirstHitObject( Vector3 screenPosition )
		{
			// テンポラリを開放
			_tempObjectList.Clear();
			_targetObjectList.Clear();

			// 先に詰める
			for( int i = 0; i < FlMonoSingleton<FlInputManager>.Instance.CameraManager.CameraList.Count; i++ )
			{
				// Hits from all cameras go into one list, so an object hit through two cameras
				// appears twice.
				AddHitObjectList( FlMonoSingleton<FlInputManager>.Instance.CameraManager.CameraList[i], screenPosition );
			}

			// 順番を整列
			SortHitObjectList();

			// 貫通できないオブジェクトまでをリストに登録
			if ( _targetObjectList.Count == 0 )
				return _tempObjectList;
			// The top-sorted hit is always returned. Each later hit is added only while the hit
			// before it has ColliderThrough set. Example: the sorted list [A(through), B(not
			// through), C] gives [A, B].
			_tempObjectList.Add( _targetObjectList[0] );
			if ( _targetObjectList.Count > 1 )
			{
				for( int i = 1; i < _targetObjectList.Count; i++ )
				{
					if ( !_targetObjectList[i - 1].ColliderThrough )
						break;

					_tempObjectList.Add( _targetObjectList[i] );
				}
			}

			// 返す
			return _tempObjectList;
		}

		// ヒットしたオブジェクトの登録
		private void AddHitObjectList( Camera camera, Vector3 screenPosition )
		{
			// 引数判定
			if ( camera == null )
				return;

			Vector3 tempPosition = screenPosition;
			tempPosition.z = camera.nearClipPlane;
			// RaycastAll uses unlimited distance and all layers and returns hits in no guaranteed
			// order, which is why the list is sorted afterwards.
			RaycastHit[] hitList = Physics.RaycastAll( camera.ScreenPointToRay( tempPosition ) );

			if ( hitList.Length == 0 )
				return;

			// コライダーリスト判定
			for( int i = 0; i < hitList.Length; i++ )
			{
				RaycastHit hit = hitList[i];

				// コライダーが有効か
				if ( !hit.collider.enabled )
					continue;

				// Hits on colliders that were not registered through AddRoot, AddObject or
				// AddCollision are ignored.
				if ( !_objectTable.ContainsKey( hit.collider ) )
					continue;

				FlObjectBase targetObject = _objectTable[ hit.collider ] as FlObjectBase;
				if ( targetObject != null )
					_targetObjectList.Add( targetObject );
			}
		}

		// ヒットオブジェクトを順番に整列
		private void SortHitObjectList()
		{
			if ( _targetObjectList.Count <= 1 )
				return;

			// The sort is ascending by CompareFunc, which ranks the front-most object lowest so
			// that it comes first.
			_targetObjectList.Sort( new Comparison<FlObjectBase>( CompareFunc ) ); // sort 昇順！
		}

		// ソート時の比較関数
		private static int CompareFunc( FlObjectBase a, FlObjectBase b )
		{
			// null判定
			if ( a == null )
			{
				if ( b == null )
					return 0;

				// A null entry sorts after any non-null one.
				return 1;
			}

			if ( b == null )
				return -1;

			// レイヤー番号が高い順番で比較
			int layerResult = b.GameObject.layer - a.GameObject.layer;
			// A higher GameObject layer comes first. Example: a on layer 8 and b on layer 5 gives
			// 5 - 8 = -3, so a sorts before b.
			if ( layerResult != 0 )
				return layerResult;

			// ソートレイヤーの名前が文字の五十音順序の前にあるのが小さいと判定
			if ( a.SortLayerName == null )
			{
				if ( b.SortLayerName == null )
					return 0;

				return 1;
			}

			if ( b.SortLayerName == null )
				return -1;

			// 名前で判定
			int layerNameResult = b.SortLayerName.CompareTo( a.SortLayerName );
			// The comparison is reversed (b against a), so the name that orders later comes first;
			// a null name sorts after any named one.
			if ( layerNameResult != 0 )
				return layerNameResult;

			// ソートオーダーが高いほど小さい
			int sortOrderResult = b.SortOrder - a.SortOrder;
			// A higher SortOrder comes first. Example: a at 10 and b at 3 gives -7, so a sorts
			// before b.
			if ( sortOrderResult != 0 )
				return sortOrderResult;

			// オブジェクトのＺ位置が近いほど小さい(奥に表示される)
			Vector3 aZ = a.GameObject.transform.position;
			Vector3 bZ = b.GameObject.transform.position;
			// As the last key, the smaller z comes first. Equal z returns 1 for either order, so
			// ties have no defined order.
			if ( ( bZ.z - aZ.z ) > 0 )
				return -1;

			return 1;
		}
	}
}
