/// <summary>
/// Colour phase of the gameplay timer bar; Off before it starts.
/// </summary>
public enum TimerState
{
	Off,
	Blue,
	Orange,
	Red
}
