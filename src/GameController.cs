using UnityEngine;

/// <summary>
/// One control button of the claw: pressing sends its command for the current machine; releasing
/// a direction stops the move.
/// </summary>
[RequireComponent(typeof(ExtButton))]
public class GameController : MonoBehaviour
{
    public enum ControlType
    {
        ButtonNumtri,
        ButtonDev,
        Up,
        Left,
        Right,
        Down,
        Stop,
        Catch
    }

    [SerializeField]
    private ControlType type = ControlType.Catch;

    void Start()
    {
        ExtButton button = GetComponent<ExtButton>();
        button.onPress.AddListener(onPress);
        button.onRelease.AddListener(onRelease);
    }

    void onPress()
    {
        SingletonBehaviour<GameManager>.getInstance().SendCommand(type);
    }

    void onRelease()
    {
        if (type == ControlType.Up || type == ControlType.Left || type == ControlType.Right || type == ControlType.Down)
            SingletonBehaviour<GameManager>.getInstance().SendCommand(ControlType.Stop);
    }
}
