using UnityEngine;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The camera that looks at the battle field, with its resting place and the shake of heavy blows.
/// </summary>
public class BattleCamera
{
    private readonly GameObject _gameObject;

    public Camera Camera { get; private set; }

    /// <summary>The camera that shows cut-ins over the field.</summary>
    public Camera m_CutInCamera;

    /// <summary>Where the camera rests, in its parent's space.</summary>
    public Vector3 BattleCameraPos { get; private set; }
    public Vector3 BattleCameraRot { get; private set; }

    public BattleCamera(Camera camera)
    {
        Camera = camera;
        _gameObject = camera.gameObject;
        BattleCameraPos = _gameObject.transform.localPosition;
        BattleCameraRot = _gameObject.transform.localEulerAngles;
    }

    /// <summary>Shakes the camera by amount for time seconds, after delay.</summary>
    public VfxBase ShakeCamera(Vector3 amount, float time, float delay = 0f)
    {
        return InstantVfx.Create(() =>
            iTween.ShakePosition(_gameObject, iTween.Hash("amount", amount, "time", time, "delay", delay, "islocal", true)));
    }

    /// <summary>Stops any shake and puts the camera back where it rests.</summary>
    public VfxBase ShakeComplete()
    {
        return InstantVfx.Create(() =>
        {
            iTween.Stop(_gameObject);
            _gameObject.transform.localPosition = BattleCameraPos;
            _gameObject.transform.localEulerAngles = BattleCameraRot;
        });
    }
}
