// Stand-in of the launch-monitor vendor's SDK (not available here): the licence result it hands to the game.
namespace MelriTix.DalviRelSW
{
    public enum STSWMMSValidationResultType
    {
        TELDETOR_VALIDATION_DEVICE_NOT_REGISTERED_BLOCK
    }

    /// <summary>
    /// Outcome of a licence check, with the notice the game shows for it.
    /// </summary>
    public class MMSLicense
    {
        public string Header { get; set; }
        public string Body { get; set; }
        public STSWMMSValidationResultType ValidationResult { get; set; }
    }
}
