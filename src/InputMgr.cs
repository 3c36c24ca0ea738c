using UnityEngine;

/// <summary>
/// The touch or mouse each frame: down, held, up, click, double click, long press and drag, and
/// the keys the battle answers to.
/// </summary>
public class InputMgr
{
    private enum State
    {
        None,
        Down,
        Press,
        Up,
    }

    /// <summary>A release this soon after the press, without moving far, is a click.</summary>
    public const float CLICK_TIME = 0.3f;
    /// <summary>Two clicks this close together are a double click.</summary>
    public const float DOUBLE_CLICK_TIME = 0.35f;
    /// <summary>Held this long without moving far, a touch is a long press.</summary>
    public const float LONG_PRESS_TIME = 0.6f;
    /// <summary>Moved this far (in pixels), a touch is a drag.</summary>
    public const float DRAG_DISTANCE = 10f;
    /// <summary>Moved this far on the field, a touch drags a card.</summary>
    public const float DRAG_DISTANCE_IN_PLAY = 30f;
    /// <summary>Pixels a card from hand must be dragged before letting go plays it.</summary>
    public const float DRAG_DISTANCE_HAND_PLAY = 60f;

    private State _state = State.None;
    private float _pressTime;
    private float _lastClickTime = -1f;
    private Vector3 _downPos;
    private Vector3 _pos;
    private bool _isClick;
    private bool _isDoubleClick;
    private float _keyboardEmotionWaitTime;

    /// <summary>While false the back key does nothing.</summary>
    public bool isBackKeyEnable = true;

    /// <summary>The layers touches are tested against.</summary>
    public int LayerMask { get; private set; } = -1;

    public void SetLayerMask(int layerMask)
    {
        LayerMask = layerMask;
    }

    public void Update()
    {
        _isClick = false;
        _isDoubleClick = false;
        if (_keyboardEmotionWaitTime > 0f)
        {
            _keyboardEmotionWaitTime -= Time.deltaTime;
        }
        _pos = Input.mousePosition;
        bool isHeld = Input.GetMouseButton(0);
        switch (_state)
        {
            case State.None:
            case State.Up:
                if (isHeld)
                {
                    _state = State.Down;
                    _pressTime = 0f;
                    _downPos = _pos;
                    WentOverDrag = false;
                }
                else
                {
                    _state = State.None;
                }
                break;
            case State.Down:
            case State.Press:
                if (isHeld)
                {
                    _state = State.Press;
                    _pressTime += Time.deltaTime;
                    if (Vector3.Distance(_pos, _downPos) >= DRAG_DISTANCE)
                    {
                        WentOverDrag = true;
                    }
                }
                else
                {
                    _state = State.Up;
                    if (_pressTime <= CLICK_TIME && Vector3.Distance(_pos, _downPos) < DRAG_DISTANCE)
                    {
                        _isClick = true;
                        float now = Time.realtimeSinceStartup;
                        _isDoubleClick = _lastClickTime >= 0f && now - _lastClickTime <= DOUBLE_CLICK_TIME;
                        _lastClickTime = _isDoubleClick ? -1f : now;
                    }
                }
                break;
        }
    }

    public bool IsNone() { return _state == State.None; }
    public bool IsDown() { return _state == State.Down; }
    public bool IsPress() { return _state == State.Down || _state == State.Press; }
    public bool IsUp() { return _state == State.Up; }
    public bool IsClick() { return _isClick; }
    public bool IsDoubleClick() { return _isDoubleClick; }

    public bool IsLongPress()
    {
        return _state == State.Press && _pressTime >= LONG_PRESS_TIME && Vector3.Distance(_pos, _downPos) < DRAG_DISTANCE;
    }

    public bool IsOverDragDistanceInPlay()
    {
        return IsPress() && Vector3.Distance(_pos, _downPos) >= DRAG_DISTANCE_IN_PLAY;
    }

    public bool IsAnyMouse()
    {
        return Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
    }

    /// <summary>Whether the pointer went past the drag distance since it was last pressed.</summary>
    public bool WentOverDrag { get; private set; }

    /// <summary>Whether the pointer is held and has moved from where it was pressed.</summary>
    public bool IsDownMoved()
    {
        return IsPress() && _pos != _downPos;
    }

    /// <summary>Whether a card held from hand is far enough from where it was pressed to be played.</summary>
    public bool IsOverDragDistanceHandPlay()
    {
        return IsOverDragDistanceHandPlay(_downPos);
    }

    /// <summary>Whether the pointer is far enough from the given start to play a card from hand.</summary>
    public bool IsOverDragDistanceHandPlay(Vector3 start)
    {
        return Vector3.Distance(_pos, start) >= DRAG_DISTANCE_HAND_PLAY;
    }

    public Vector2 GetPos()
    {
        return _pos;
    }

    public void SetKeyboardEmotionWaitTime(float time)
    {
        _keyboardEmotionWaitTime = time;
    }

    public bool IsKeyboardEnter() { return Input.GetKeyDown(KeyCode.Return); }
    public bool IsKeyboardCancel() { return Input.GetKeyDown(KeyCode.Escape); }
    public bool IsKeyboardLeftArrow() { return Input.GetKeyDown(KeyCode.LeftArrow); }
    public bool IsKeyboardRightArrow() { return Input.GetKeyDown(KeyCode.RightArrow); }
    public bool IsKeyboardBattleMenu() { return Input.GetKeyDown(KeyCode.Tab); }

    /// <summary>The emote key works only once the last emote's wait has passed.</summary>
    public bool IsKeyboardEmotion()
    {
        return _keyboardEmotionWaitTime <= 0f && Input.GetKeyDown(KeyCode.E);
    }
}
