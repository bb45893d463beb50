/*
 * Immutable set of optimal shot limits: a maximum ball speed plus minimum and maximum backspin,
 * launch and landing values, all assigned once in the constructor and readable through public
 * readonly fields.
 */
namespace Origin
{
	public class OptimalShotRanges
	{
		public readonly float MaxBallSpeed;
		public readonly float MinBackspin;
		public readonly float MaxBackspin;
		public readonly float MinLaunch;
		public readonly float MaxLaunch;
		public readonly float MinLanding;
		public readonly float MaxLanding;

		public OptimalShotRanges(float maxBallSpeed, float minBackspin, float maxBackspin, float minLaunch,
			float maxLaunch, float minLanding, float maxLanding)
		{
			MaxBallSpeed = maxBallSpeed;
			MinBackspin = minBackspin;
			MaxBackspin = maxBackspin;
			MinLaunch = minLaunch;
			MaxLaunch = maxLaunch;
			MinLanding = minLanding;
			MaxLanding = maxLanding;
		}

		/// <summary>
		/// Landing values are labelled "Descent" in this text.
		/// </summary>
		public override string ToString()
		{
			return
				$"MaxBallSpeed:{MaxBallSpeed}, BackSpin: (min-{MinBackspin}, max-{MaxBackspin}), " +
				$"Launch: (min-{MinLaunch}, max-{MaxLaunch}), Descent: (min-{MinLanding}, max-{MaxLanding})";
		}
	}
}
