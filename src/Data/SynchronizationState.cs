/*
 * Internal synchronization states; Waiting is 0, so an unset value reads as Waiting.
 */
namespace Data
{
	// Namespace: Data
	internal enum SynchronizationState
	{
		Waiting,
		Done,
		Pushing,
		InProgress,
		Pulling,
		NotPossible,
		Error
	} // Data.SynchronizationState
}
