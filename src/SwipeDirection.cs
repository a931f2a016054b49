/// <summary>
/// Direction of the last swipe, or of the turn the player asked for.
/// </summary>
public enum SwipeDirection
{
	Up,
	Down,
	Left,
	Right
}
