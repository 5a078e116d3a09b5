/// <summary>
/// Flow event ids Main routes.
/// </summary>
public class SolterexFlowEvent
{
	public const string FLOW_CLOSE_IAP = "flow_close_iap";
}
