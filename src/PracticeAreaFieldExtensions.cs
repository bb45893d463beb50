/// <summary>
/// Converts field types to zero-based indexes counted from Easy1 and back, so Easy1 maps to 0.
/// </summary>
public static class PracticeAreaFieldExtensions
{
    public static int ToIndex(this PracticeAreaFieldType targetGreenField)
    {
        return (int)targetGreenField - (int)PracticeAreaFieldType.Easy1;
    }

    public static PracticeAreaFieldType FromIndexToPracticeAreaField(this int greensFieldIdx)
    {
        return (PracticeAreaFieldType) (greensFieldIdx + (int) PracticeAreaFieldType.Easy1);
    }
}
