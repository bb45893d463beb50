namespace Polybrush
{
	// Namespace: Polybrush
	public enum Culling
	{
		/// <summary>
		/// Without [Flags], FrontBack is its own value 4, not Back | Front (3).
		/// </summary>
		Back = 0x1,
		Front = 0x2,
		FrontBack = 0x4
	} // Polybrush.Culling

	// Namespace: Polybrush
	public enum z_Direction
	{
		BrushNormal,
		VertexNormal,
		Up,
		Right,
		Forward
	} // Polybrush.z_Direction

	// Namespace: Polybrush
	public interface z_IValid
	{
		// Properties
		bool IsValid { get; }
	} // Polybrush.z_IValid

	// Namespace: Polybrush
	[System.Flags]
	public enum z_MeshChannel
	{
		/// <summary>
		/// Null and Position are both 0. Every value "contains" Position under HasFlag or &amp;,
		/// and Position == Null.
		/// </summary>
		Null = 0x0,
		Position = 0x0,
		Normal = 0x1,
		Color = 0x2,
		Tangent = 0x4,
		UV0 = 0x8,
		UV2 = 0x10,
		UV3 = 0x20,
		UV4 = 0x40,
		/// <summary>
		/// All covers bit 0x80 as well, which no channel uses.
		/// </summary>
		All = 0xFF
	} // Polybrush.z_MeshChannel

	// Namespace: Polybrush
	public enum z_ModelSource
	{
		Imported,
		Asset,
		Scene,
		AdditionalVertexStreams
	} // Polybrush.z_ModelSource

	// Namespace: Polybrush
	public enum z_PaintMode
	{
		Brush,
		Fill
	} // Polybrush.z_PaintMode

	// Namespace: Polybrush
	[System.Flags]
	public enum z_SelectionRenderState
	{
		/// <summary>
		/// Implicit values 0, 1, 2 happen to be valid bits. A fourth implicit member would get 3
		/// and overlap both.
		/// </summary>
		None,
		Wireframe,
		Outline
	} // Polybrush.z_SelectionRenderState

	// Namespace: Polybrush
	[System.Flags]
	public enum z_BrushMirror
	{
		None = 0x0,
		X = 0x1,
		Y = 0x2,
		Z = 0x4
	} // Polybrush.z_BrushMirror

	// Namespace: Polybrush
	public enum z_MirrorCoordinateSpace
	{
		World,
		Camera
	} // Polybrush.z_MirrorCoordinateSpace

	// Namespace: Polybrush
	public enum z_ComponentIndex
	{
		/// <summary>
		/// Each letter pair shares a value (R = X = 0, G = Y = 1, B = Z = 2, A = W = 3), so
		/// ToString may return either name.
		/// </summary>
		R,
		X = 0,
		G,
		Y = 1,
		B,
		Z = 2,
		A,
		W = 3
	} // Polybrush.z_ComponentIndex

	// Namespace: Polybrush
	public enum z_ComponentIndexType
	{
		Vector,
		Color,
		Index
	} // Polybrush.z_ComponentIndexType
}
