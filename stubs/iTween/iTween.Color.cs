// Stand-in for the iTween tweening plug-in: the colour tweens (FadeTo, ColorTo) over the renderers' material colours.
using System.Collections;
using UnityEngine;

public partial class iTween
{
    private Material[] _materials;
    private Color[] _colorsFrom;
    private Color[] _colorsTo;

    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", "to"); }

    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "color", "to"); }

    /// <summary>Fades the object's renderers to the alpha over the time.</summary>
    public static void FadeTo(GameObject target, float alpha, float time)
    {
        FadeTo(target, Hash("alpha", alpha, "time", time));
    }

    partial void PrepareColor()
    {
        bool includeChildren = !_args.Contains("includechildren") || (bool)_args["includechildren"];
        // Only the renderers' main material colours are tweened, where iTween's ColorTo also
        // tweens lights and can aim at a named shader colour through "namedcolorvalue".
        Renderer[] renderers = includeChildren ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>();
        _materials = new Material[renderers.Length];
        _colorsFrom = new Color[renderers.Length];
        _colorsTo = new Color[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            Material material = renderers[i].material;
            _materials[i] = material;
            Color from = material != null ? material.color : Color.white;
            Color to = _args["color"] is Color ? (Color)_args["color"] : from;
            if (_args.Contains("r")) to.r = (float)_args["r"];
            if (_args.Contains("g")) to.g = (float)_args["g"];
            if (_args.Contains("b")) to.b = (float)_args["b"];
            if (_args.Contains("a")) to.a = (float)_args["a"];
            if (_args.Contains("alpha")) to.a = (float)_args["alpha"];
            _colorsFrom[i] = from;
            _colorsTo[i] = to;
        }
    }

    partial void ApplyColor(float t)
    {
        if (_materials == null)
        {
            return;
        }
        for (int i = 0; i < _materials.Length; i++)
        {
            if (_materials[i] != null)
            {
                Color a = _colorsFrom[i], b = _colorsTo[i];
                _materials[i].color = new Color(Mathf.LerpUnclamped(a.r, b.r, t), Mathf.LerpUnclamped(a.g, b.g, t), Mathf.LerpUnclamped(a.b, b.b, t), Mathf.LerpUnclamped(a.a, b.a, t));
            }
        }
    }
}
