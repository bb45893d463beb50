/*
 * Reports the grass type at a point: green when the detect service finds green there, otherwise
 * the model's default type.
 */
using UnityEngine;

public class GrassService
{
    private GreensDetectService _detectService;
    private GrassModel _grassModel;
    
    public GrassService(GreensDetectService detectService, GrassModel grassModel)
    {
        _detectService = detectService;
        _grassModel = grassModel;
    }

    public GrassModel.GrassType getGrassType(double x, double z)
    {
        GrassModel.GrassType type = _grassModel.DefaultGrassType;
        if (_detectService != null)
        {
            // The detect service takes z first, then x; without a detect service the default type
            // is returned.
            if (_detectService.CheckIsGreen(z, x))
            {
                Debug.Log(string.Format("GREEN DETECTED AT POS: ({0}, {1})", x, z));
                return GrassModel.GrassType.GRASS_TYPE_GREEN;
            }
            else
            {
                return type;
            }
        }

        return type;
    }
}
