// Replacement for NGUI (the UI library): buttons, event delegates and the UI camera's touch state — only the members the game calls.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// Calls a method of a behaviour by name, non-public too. Serializable, so that a copied prefab's delegates point into the copy.
[System.Serializable]
public class EventDelegate
{
    private MonoBehaviour m_target;
    private string m_methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        m_target = target;
        m_methodName = methodName;
    }

    public bool Execute()
    {
        if (m_target == null || string.IsNullOrEmpty(m_methodName)) return false;
        MethodInfo m = Engine.FindMethod(m_target.GetType(), m_methodName);
        if (m == null) return false;
        try
        {
            m.Invoke(m_target, new object[m.GetParameters().Length]);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    // Runs each delegate once, as NGUI does, even when one of them changes the list.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
                if (i >= list.Count) break;
                if (list[i] != del) continue;
            }
            ++i;
        }
    }
}

// On the OnClick message (sent by the UI camera, or by a test) an enabled button sets current and runs its onClick delegates.
// Its sprite shows the sprite of its state: normal, hover, pressed or disabled.
public class UIButton : MonoBehaviour
{
    private enum State { Normal, Hover, Pressed, Disabled }

    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    private string m_normalSprite;
    private State m_state = State.Normal;

    public string normalSprite
    {
        get
        {
            UISprite sprite = GetComponent<UISprite>();
            if (m_normalSprite == null && sprite != null) m_normalSprite = sprite.spriteName;
            return m_normalSprite;
        }
        set
        {
            m_normalSprite = value;
            if (m_state == State.Normal) SetSprite(value);
        }
    }

    // Off when the behaviour is off or its collider is; setting it turns the collider (or, without one, the behaviour).
    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return enabled && (col == null || col.enabled);
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = collider;
            if (col != null) col.enabled = value;
            else enabled = value;
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    private void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }

    private void OnPress(bool isPressed) { if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal); }
    private void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal); }

    private void SetState(State state)
    {
        string normal = normalSprite;
        m_state = state;
        switch (state)
        {
            case State.Normal: SetSprite(normal); break;
            case State.Hover: SetSprite(string.IsNullOrEmpty(hoverSprite) ? normal : hoverSprite); break;
            case State.Pressed: SetSprite(pressedSprite); break;
            case State.Disabled: SetSprite(disabledSprite); break;
        }
    }

    private void SetSprite(string spriteName)
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(spriteName)) sprite.spriteName = spriteName;
    }
}

// The UI camera: the touch being handled (set by whoever feeds the events, e.g. a test) and the first enabled UI camera's Camera.
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject pressed;
        public GameObject dragged;
        public bool dragStarted;
    }

    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;

    public bool allowMultiTouch = true;

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in FindObjectsOfType<UICamera>())
            {
                if (c.enabled) return c.GetComponent<Camera>();
            }
            return null;
        }
    }
}
