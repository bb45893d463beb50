/*
 * Serializable action type: Sprite_Add is 0, and Sprite_Remove is 1.
 */
namespace SimpleSpritePacker
{
	// Namespace: SimpleSpritePacker
	[System.Serializable]
	public enum SPActionType
	{
		Sprite_Add,
		Sprite_Remove
	} // SimpleSpritePacker.SPActionType
}
