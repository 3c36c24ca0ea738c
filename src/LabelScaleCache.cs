/*
 * Remembers a label's local scale the first time ScaleDefault is read.
 */
using UnityEngine;

public class LabelScaleCache : MonoBehaviour
{
    public Vector3 ScaleDefault
    {
        get
        {
            CacheDefaultScaleIfNeeded();
            return _scaleDefault;
        }
    }

    private Vector3 _scaleDefault = Vector3.one;
    private bool _isScaleCached = false;


    private void CacheDefaultScaleIfNeeded()
    {
        if(_isScaleCached)
        {
            return;
        }

        // Captured once; later reads return this value even if localScale has changed since.
        _scaleDefault = this.transform.localScale;
        _isScaleCached = true;
    }
}
