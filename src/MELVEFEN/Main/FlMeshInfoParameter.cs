/*
 * Describes one image inside a texture atlas and builds a flat quad mesh for it, with the pivot at
 * the origin and the image's UV rectangle mapped onto the quad's corners.
 */
using System;
using UnityEngine;

namespace MELVEFEN.Main
{
    // メッシュ情報パラメータ(テクスチャ内の一枚の画像)
    [Serializable]
    public class FlMeshInfoParameter
    {
        public string  _textureName;   // 画像名
        public Vector2 _size;          // 表示サイズ
        public Vector2 _pivot;         // 中心(0~1)
        public Rect    _uvRect;        // テクスチャ内の範囲(0~1)

        public string TextureName
        {
            get { return _textureName; }
        }

        public Vector2 Size
        {
            get { return _size; }
        }

        public Vector2 Pivot
        {
            get { return _pivot; }
        }

        public Rect UVRect
        {
            get { return _uvRect; }
        }

        // 四角形のメッシュを生成
        public Mesh CreateMesh()
        {
            // The quad is size wide and high with the pivot at the origin, so a pivot of (0.5,
            // 0.5) centres it.
            var left = -_size.x * _pivot.x;
            // Size (2, 1) with pivot (0.5, 0) gives left -1, right 1, bottom 0 and top 1.
            var bottom = -_size.y * _pivot.y;
            var right = left + _size.x;
            var top = bottom + _size.y;

            // Each call makes a new Mesh, which the caller owns.
            var mesh = new Mesh();
            mesh.name = _textureName;
            // Corners go bottom-left, top-left, top-right, bottom-right, and the UVs below follow
            // the same order, so each corner samples the matching corner of the rectangle.
            mesh.vertices = new[]
            {
                new Vector3(left, bottom, 0f),
                new Vector3(left, top, 0f),
                new Vector3(right, top, 0f),
                new Vector3(right, bottom, 0f),
            };
            mesh.uv = new[]
            {
                new Vector2(_uvRect.xMin, _uvRect.yMin),
                new Vector2(_uvRect.xMin, _uvRect.yMax),
                new Vector2(_uvRect.xMax, _uvRect.yMax),
                new Vector2(_uvRect.xMax, _uvRect.yMin),
            };
            // Two triangles, 0-1-2 and 0-2-3, cover the quad; both wind clockwise as seen from
            // negative z.
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            return mesh;
        }
    }
}
