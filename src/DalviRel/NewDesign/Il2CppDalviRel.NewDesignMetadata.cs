/*
 * Pairs a MelriTix network scan parameter record with a password string.
 */
namespace DalviRel.NewDesign
{
	// Namespace: DalviRel.NewDesign
	public struct ManualNetworkParams
	{
		// Fields
		public MelriTix.TELDETORNetworkScanListParamsType NetParams;
		public string Password;
	} // DalviRel.NewDesign.ManualNetworkParams
}
