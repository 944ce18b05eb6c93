// Stand-in for the EasyTouch controls plug-in, which is not here: a small working replacement
// written from its callers. While the player holds a stick or a button (which the host sets),
// it raises its event every frame.
using UnityEngine;

public class MovingJoystick
{
    public Vector2 joystickAxis;
}

public class EasyJoystick : MonoBehaviour
{
    public delegate void JoystickMoveHandler(MovingJoystick move);

    public static event JoystickMoveHandler On_JoystickMove;

    /// <summary>Where the player holds the stick, each axis from -1 to 1; zero is released.</summary>
    public Vector2 JoystickTouch;

    private void Update()
    {
        if ((JoystickTouch.x != 0 || JoystickTouch.y != 0) && On_JoystickMove != null)
        {
            On_JoystickMove(new MovingJoystick { joystickAxis = JoystickTouch });
        }
    }
}

public class EasyButton : MonoBehaviour
{
    public delegate void ButtonPressHandler(string buttonName);

    public static event ButtonPressHandler On_ButtonPress;

    /// <summary>Whether the player holds the button down.</summary>
    public bool Pressed;

    private void Update()
    {
        if (Pressed && On_ButtonPress != null) On_ButtonPress(name);
    }
}
