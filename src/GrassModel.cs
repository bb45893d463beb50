/// <summary>
/// The ground the ball rolls on: the range's own grass, and the one currently in force (game modes
/// may switch to a super-soft green).
/// </summary>
public class GrassModel
{
    public enum GrassType
    {
        GRASS_TYPE_FAIRWAY,
        GRASS_TYPE_GREEN
    }

    public GrassType DefaultGrassType { get; set; } = GrassType.GRASS_TYPE_FAIRWAY;

    public GrassType CurrentGrassType { get; set; } = GrassType.GRASS_TYPE_FAIRWAY;
}
