/// <summary>
/// Event names, equal to those in ConstantsApp.
/// </summary>
public class Constants
{
	public const string EVENT_APP_FOCUS_TRUE = "event_app_focus_true";
	public const string EVENT_CLOSE_TRANSITION_MENU = "event_close_transition_menu";
}
