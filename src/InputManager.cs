using UnityEngine;

/// <summary>
/// Turns a pointer drag into the steering direction: while the pointer is held, the drag since it
/// was pressed divided by the screen height (x right, y up); zero once it is released.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager Instance;

    private Vector3 pressPosition;
    private Vector3 direction;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            pressPosition = Input.mousePosition;
        }

        direction = Input.GetMouseButton(0) ? (Input.mousePosition - pressPosition) / Screen.height : Vector3.zero;
    }

    public Vector3 GetDirection()
    {
        return direction;
    }

    public void SetDirection(Vector3 _direction)
    {
        direction = _direction;
    }
}
