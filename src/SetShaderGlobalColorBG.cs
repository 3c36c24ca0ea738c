using UnityEngine;

/// <summary>
/// Darkens the battle field while the player chooses a card, by fading the shaders' global
/// background colour, and brings it back after.
/// </summary>
public class SetShaderGlobalColorBG : MonoBehaviour
{
    /// <summary>The shaders' global colour of the field.</summary>
    public const string GLOBAL_COLOR_NAME = "_GlobalColorBG";

    public Color colNormal = Color.white;
    public Color colDark = new Color(0.4f, 0.4f, 0.4f, 1f);
    /// <summary>Seconds a fade takes.</summary>
    public float fFadeTime = 0.3f;

    /// <summary>True while the field is dark or going dark.</summary>
    public bool IsFadeIn { get; private set; }

    private Color _from;
    private Color _to;
    private Color _current;
    private float _time;
    private bool _isFading;

    public void Start()
    {
        _current = colNormal;
        _isFading = false;
        Shader.SetGlobalColor(GLOBAL_COLOR_NAME, _current);
    }

    /// <summary>Fades the field dark.</summary>
    public void ChangeGlobalShaderColorFadeIn()
    {
        IsFadeIn = true;
        FadeTo(colDark);
    }

    /// <summary>Fades the field back to its own colour.</summary>
    public void ChangeGlobalShaderColorFadeOut()
    {
        IsFadeIn = false;
        FadeTo(colNormal);
    }

    private void FadeTo(Color target)
    {
        _from = _current;
        _to = target;
        _time = 0f;
        _isFading = true;
    }

    private void Update()
    {
        if (!_isFading)
        {
            return;
        }
        _time += Time.deltaTime;
        float t = fFadeTime <= 0f ? 1f : Mathf.Clamp01(_time / fFadeTime);
        _current = Color.Lerp(_from, _to, t);
        Shader.SetGlobalColor(GLOBAL_COLOR_NAME, _current);
        if (t >= 1f)
        {
            _isFading = false;
        }
    }
}
