/*
 * Keeps an ordered list of cameras with no duplicates. Each add or remove rebuilds the list
 * without entries that compare equal to null, which under Unity's comparison includes destroyed
 * cameras.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
	public class FlCameraManager
	{
		// カメラ
		private List<Camera> _cameraList;
		/// <summary>
		/// Returns the live list, not a copy, so a caller that changes it bypasses the duplicate
		/// check in AddObject.
		/// </summary>
		public List<Camera> CameraList { get { return _cameraList; } }

		// テンポラリ
		private List<Camera> _tempList;

		// Constructor
		public FlCameraManager()
		{
			_cameraList = new List<Camera>();
			_tempList = new List<Camera>();
		}

		// オブジェクトの登録
		public void AddObject( Camera targetCamera )
		{
			if ( ExistObject( targetCamera ) )
				return;

			_cameraList.Add( targetCamera );

			Optimize();
		}

		// オブジェクトの存在の有無
		public bool ExistObject( Camera targetCamera )
		{
			foreach( Camera c in _cameraList )
			{
				if ( c == targetCamera )
					return true;
			}

			return false;
		}

		// オブジェクトの削除
		public void RemoveObject( Camera targetCamera )
		{
			if ( !ExistObject( targetCamera ) )
				return;

			_cameraList.Remove( targetCamera );

			Optimize();
		}

		// 最適化
		public void OptimizeAll()
		{
			Optimize();
		}

		// 最適化
		private void Optimize()
		{
			// Copies the non-null cameras into _tempList and then refills _cameraList from it,
			// keeping their order; _tempList is emptied afterwards so it holds nothing between
			// calls.
			_tempList.Clear();

			// カメラリスト判定
			foreach( Camera c in _cameraList )
			{
				if ( c == null )
					continue;

				_tempList.Add( c );
			}

			// 戻す
			_cameraList.Clear();
			foreach( Camera c in _tempList )
			{
				_cameraList.Add( c );
			}

			// テンポラリを開放
			_tempList.Clear();
		}
	}
}
