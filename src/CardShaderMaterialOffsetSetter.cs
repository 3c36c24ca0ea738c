/*
 * Links a handle transform to a texture offset on a preview material, in both directions.
 * SetMaterial stores the material and scale factors, and UpdatePosition places the transform from
 * the material's offset and tiling. After that, Update also runs in edit mode. It writes a new
 * offset back whenever the transform moves and redraws the child line renderers as a small cross
 * at the handle. Nothing happens until SetMaterial has been called.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CardShaderMaterialOffsetSetter : MonoBehaviour
{
    private Material _previewMaterial;

    public string _fieldName;
    public Vector2 _offset;

    private float _centerPointX;
    private float _centerPointY;

    public LineRenderer[] _childObjects;

    private float _frameScale = 1f;
    private float _scaleY = 1.2f;

    private Vector2 _tiling = Vector2.one;

    private void Update()
    {
        if (_previewMaterial == null) {
            return;
        }
        Vector3 nowPoint = transform.localPosition;
        // Only a change in x or y triggers a write. UpdatePosition stores the same center it moves
        // to, so its own placement does not write back.
        if (nowPoint.x != _centerPointX || nowPoint.y != _centerPointY) {
            _centerPointX = nowPoint.x;
            _centerPointY = nowPoint.y;

            // This is the inverse of UpdatePosition. For example, x = 0.5 with frame scale 1 and
            // tiling 2 gives offset -1, and UpdatePosition turns -1 back into 0.5.
            float offsetX = -nowPoint.x / _frameScale * _tiling.x;
            float offsetY = -nowPoint.y / _frameScale / _scaleY * _tiling.y;

            _offset = new Vector2(offsetX, offsetY);
            // The property name is an underscore, the field name, then Tex, so _fieldName must
            // match a texture property on the material.
            _previewMaterial.SetTextureOffset("_" + _fieldName + "Tex", _offset);
            UpdateDrawLine(nowPoint);
        }
    }

    public void SetMaterial(Material mat, string fieldName, Vector2 offset, bool isFrame) {
        _previewMaterial = mat;
        _fieldName = fieldName;
        // Both directions of the conversion use these factors, so they must be set before
        // UpdatePosition runs.
        _frameScale = isFrame ? 0.812903f : 1f;
        _scaleY = isFrame ? 1f : 1.2f;
        UpdatePosition();
    }

    /// <summary>
    /// マテリアルのパラメータからトランスフォームの位置を決定する.
    /// </summary>
    public void UpdatePosition()
    {
        Vector2 offset = _previewMaterial.GetTextureOffset("_" + _fieldName + "Tex");
        Vector2 scale = _previewMaterial.GetTextureScale("_" + _fieldName + "Tex");
        _tiling = scale;

        _centerPointX = -offset.x / scale.x *_frameScale;
        _centerPointY = -offset.y / scale.y * _scaleY * _frameScale;
        transform.localPosition = new Vector3(_centerPointX, _centerPointY, -0.1f);
    }

    private void UpdateDrawLine(Vector3 nowPoint) {
        // Line renderers are fetched from children when none are assigned. The first one draws a
        // vertical segment and any others a horizontal one, each reaching 0.02 on either side of
        // the point.
        if (_childObjects == null || _childObjects.Length == 0) {
            _childObjects = transform.GetComponentsInChildren<LineRenderer>();
        }
        int count = 0;
        foreach (LineRenderer line in _childObjects)
        {
            float textureMargin = 0.02f;
            if (count == 0)
            {
                line.SetPosition(0, nowPoint + Vector3.down * textureMargin);
                line.SetPosition(1, nowPoint + Vector3.up * textureMargin);
            }
            else
            {
                line.SetPosition(0, nowPoint + Vector3.right * textureMargin);
                line.SetPosition(1, nowPoint + Vector3.left * textureMargin);
            }
            count++;
        }
    }
}
