using UnityEngine;

namespace Wizard.DeckCardEdit
{
	/// <summary>
	/// Lays a card list's page out in rows: each card glides towards its place in the grid, moved
	/// by Offset, closing a Speed share of the way every frame.
	/// </summary>
	public class CardSelectListUI_Positioning : MonoBehaviour
	{
		[SerializeField]
		private int _columnNum = 8;
		[SerializeField]
		private float _cellWidth = 150f;
		[SerializeField]
		private float _cellHeight = 205f;
		[SerializeField]
		private float _speed = 0.25f;

		private GameObject[] _objects = new GameObject[0];

		/// <summary>The share of the way left that each frame moves, 1 to arrive at once.</summary>
		public float Speed
		{
			get { return _speed; }
			set { _speed = Mathf.Clamp01(value); }
		}

		/// <summary>Where the grid stands, off its place (to slide a page in or out).</summary>
		public Vector3 Offset { get; set; }

		/// <summary>The objects to lay out, in reading order.</summary>
		public void Change(GameObject[] objects)
		{
			_objects = objects ?? new GameObject[0];
		}

		/// <summary>Puts every object in its place at once.</summary>
		public void Immediate()
		{
			for (int i = 0; i < _objects.Length; i++)
			{
				if (_objects[i] != null)
				{
					_objects[i].transform.localPosition = GetPosition(i);
				}
			}
		}

		/// <summary>The place of the index-th object: the rows centred on the grid.</summary>
		public Vector3 GetPosition(int index)
		{
			int columns = Mathf.Max(1, Mathf.Min(_columnNum, _objects.Length));
			int rows = (_objects.Length + _columnNum - 1) / Mathf.Max(1, _columnNum);
			int column = index % Mathf.Max(1, _columnNum);
			int row = index / Mathf.Max(1, _columnNum);
			float x = (column - (columns - 1) * 0.5f) * _cellWidth;
			float y = ((rows - 1) * 0.5f - row) * _cellHeight;
			return new Vector3(x, y, 0f) + Offset;
		}

		private void Update()
		{
			for (int i = 0; i < _objects.Length; i++)
			{
				if (_objects[i] != null)
				{
					Transform t = _objects[i].transform;
					t.localPosition = Vector3.Lerp(t.localPosition, GetPosition(i), _speed);
				}
			}
		}
	}
}
