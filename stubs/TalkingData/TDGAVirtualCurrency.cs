// Stand-in for the TalkingData game analytics plug-in's currency tracking (TDGAVirtualCurrency): no analytics are
// sent, so a reported charge goes nowhere.
public class TDGAVirtualCurrency
{
	public static void OnChargeSuccess(string orderId)
	{
	}
}
