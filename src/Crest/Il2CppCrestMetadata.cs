/*
 * ICollProvider returns displacement or height at a world position through ref parameters, with a
 * bool result, and can prewarm an XZ rectangle, optionally with a minimum spatial length.
 * IPropertyWrapper sets named float, vector and texture values.
 */
namespace Crest
{
	public interface ICollProvider
	{
		// Methods
		bool SampleDisplacement(ref UnityEngine.Vector3 worldPos, ref UnityEngine.Vector3 displacement);
		bool SampleHeight(ref UnityEngine.Vector3 worldPos, ref float height);
		void PrewarmForSamplingArea(UnityEngine.Rect areaXZ);
		void PrewarmForSamplingArea(UnityEngine.Rect areaXZ, float minSpatialLength);
		bool SampleDisplacementInArea(ref UnityEngine.Vector3 worldPos, ref UnityEngine.Vector3 displacement);
		bool SampleHeightInArea(ref UnityEngine.Vector3 worldPos, ref float height);
	} // Crest.ICollProvider

	public interface IPropertyWrapper
	{
		// Methods
		void SetFloat(string name, float value);
		void SetVector(string name, UnityEngine.Vector4 value);
		void SetTexture(string name, UnityEngine.Texture value);
	} // Crest.IPropertyWrapper
}
