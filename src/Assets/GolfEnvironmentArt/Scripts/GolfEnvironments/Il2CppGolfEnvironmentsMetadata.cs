/*
 * Two serializable enums: ten graphics quality levels, with PC values 0 to 4 followed by mobile
 * values 5 to 9, each group running from maximum to low, and a PC or mobile type.
 */
namespace Assets.GolfEnvironmentArt.Scripts.GolfEnvironments
{
	// Namespace: Assets.GolfEnvironmentArt.Scripts.GolfEnvironments
	[System.Serializable]
	public enum GolfEnvironmentsGraphicsQualityLevel
	{
		PcMaximum,
		PcHigh,
		PcMedium,
		PcMediumLow,
		PcLow,
		MobileMaximum,
		MobileHigh,
		MobileMedium,
		MobileMediumLow,
		MobileLow
	} // Assets.GolfEnvironmentArt.Scripts.GolfEnvironments.GolfEnvironmentsGraphicsQualityLevel

	// Namespace: Assets.GolfEnvironmentArt.Scripts.GolfEnvironments
	[System.Serializable]
	public enum GolfEnvironmentsType
	{
		PcType,
		MobileType
	} // Assets.GolfEnvironmentArt.Scripts.GolfEnvironments.GolfEnvironmentsType
}
