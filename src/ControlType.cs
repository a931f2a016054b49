/// <summary>
/// Values of GameManager.controlType: 0 is swipe, 1 is the on-screen joystick.
/// </summary>
public static class ControlType
{
	public const int Joystick = 1;
}
