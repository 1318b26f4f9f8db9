/*
 * Fixed AppMetrica configuration values that AppMetricaService writes into the AppMetrica
 * component before starting it.
 */
namespace Analytics
{
	public  static class AppMetricaSettings
	{
		public static string ApiKey => "YOUR_APPMETRICA_API_KEY";
		
		public static bool ExceptionsReporting => true;
		
		public static uint SessionTimeoutSec => 10;
		
		public static bool LocationTracking => true;
		
		public static bool Logs => true;
		
		public static bool HandleFirstActivationAsUpdate => false;
		
		public static bool StatisticsSending => true;
	}
}
