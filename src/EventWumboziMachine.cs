/// <summary>
/// The "type" of an "event_wumbozi_machine" event. The machine sends MachineLeverPull when its lever
/// is pulled, and the hub (ScreenBatchSelect) starts the game on START, so the two are one value.
/// </summary>
public enum EventWumboziMachine
{
	START,
	MachineLeverPull = START,
	MachineGameOver,
	MachineLeaderboard,
	MachineCollect
}
