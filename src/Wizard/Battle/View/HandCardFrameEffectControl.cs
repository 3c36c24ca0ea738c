/*
 * Drives the particle frame effect on a hand card. Show activates the effect root and takes the
 * effect type from the caller, or from the function given at construction when the caller passes
 * NULL. The particles are recolored only when that type differs from the last one applied. Types
 * map by their numeric value onto a table of color and playback speed, and ToStrFrameEffect parses
 * a comma-separated list of type names.
 */
using System;
using UnityEngine;

namespace Wizard.Battle.View {
  using ParticleSystem = UnityEngine.ParticleSystem;

  public class HandCardFrameEffectControl {
    private const float FRAME_PLAYBACK_SPEED_NORMAL = 0.5f;
    private const float FRAME_PLAYBACK_SPEED_ADDED_EFFECT = 1.0f;
    /// <summary>
    /// Indexed by the numeric value of HandCardFrameEffectType, so entries 0 to 3 must stay in the
    /// enum's order.
    /// </summary>
    private readonly static FrameEffectData[] FRAME_EFFECT_DATA = new FrameEffectData[] {
      new FrameEffectData(Global.FRAME_COLOR_CAN_ACT, FRAME_PLAYBACK_SPEED_NORMAL),
      new FrameEffectData(Global.FRAME_COLOR_SKILL_YELLOW, FRAME_PLAYBACK_SPEED_ADDED_EFFECT),
      new FrameEffectData(Global.FRAME_COLOR_SKILL_LIGHT_BLUE, FRAME_PLAYBACK_SPEED_ADDED_EFFECT),
      new FrameEffectData(Global.FRAME_COLOR_SELECTABLE, FRAME_PLAYBACK_SPEED_NORMAL),
    };

    private struct FrameEffectData
    {
      public Color _col;
      public float _speed;
      public FrameEffectData(Color col, float speed)
      {
        _col = col;
        _speed = speed;
      }
    };

    System.Func<HandCardFrameEffectType> _funcGetFrameEffectType;
    /// <summary>
    /// Starts as NULL, so the first Show with any other type always applies the particle settings.
    /// </summary>
    HandCardFrameEffectType _currentFrameEffectType = HandCardFrameEffectType.NULL;

    public HandCardFrameEffectControl(System.Func<HandCardFrameEffectType> func) {
      _funcGetFrameEffectType = func;
    }

    public void Show(GameObject root, HandCardFrameEffectType type = HandCardFrameEffectType.NULL) {
      // While the player's hand isn't visible, nothing changes, not even the stored type.
      if (!BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HandControl.IsVisibleHand()) {
        return;
      }
      if (!root.activeInHierarchy) {
        root.SetActive(true);
      }
      if (HandCardFrameEffectType.NULL == type) {
        type = _funcGetFrameEffectType();
      }
      // Hide does not reset the stored type, so showing again with the same type keeps the earlier
      // particle settings without reapplying them.
      if (_currentFrameEffectType != type) {
        _currentFrameEffectType = type;
        InitializeParticle(root, type);
      }
    }

    public void Hide(GameObject root) {
      root.SetActive(false);
    }

    private void InitializeParticle(GameObject root, HandCardFrameEffectType type) {
      // A type whose value falls outside the four table entries is ignored here, yet it stays
      // recorded as the current type.
      if ((int)type < 0 || (int)type >= FRAME_EFFECT_DATA.Length) {
        return;
      }
      int index = (int)type;
      var color = FRAME_EFFECT_DATA[index]._col;
      var speed = FRAME_EFFECT_DATA[index]._speed;

      // The helper applies the color, and this callback sets each particle system's simulation
      // speed to the table value.
      MotionUtils.ChangeParticleSystemColor(root, color, (ParticleSystem particleSystem) => {
        var main = particleSystem.main;
        main.simulationSpeed = speed;
      });
    }

    public static HandCardFrameEffectType[] ToStrFrameEffect(string str) {
      if (string.IsNullOrEmpty(str)) {
        return new HandCardFrameEffectType[0];
      }

      string[] texts = str.Split(',');
      var frames = new HandCardFrameEffectType[texts.Length];
      for (int i = 0, l = texts.Length; i < l; i++) {
        // Each trimmed name is parsed, and a name that fails becomes NONE, so "A, B" always gives
        // two entries; a null or empty string gives an empty array.
        frames[i] = (HandCardFrameEffectType)SkillFilterCreator.ParseEnum<HandCardFrameEffectType>(texts[i].Trim(), HandCardFrameEffectType.NONE);
      }
      return frames;
    }
  }
}
