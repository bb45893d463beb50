/*
 * Decides whether a point, given in the material's 0-to-1 texture space, lies inside the target
 * shape whose dimensions live in the material's properties. It reads those properties, writes the
 * tested point back into the material, and then builds the shape along the vertical line x = 0.5.
 * The shape has a circle at the bottom, a straight band, a band tilted by _Angle, and a circle at
 * the tilted band's far end. The point is inside if it falls in either circle or either band.
 */
using UnityEngine;

public class DogTargetHelper : MonoBehaviour
{
    Material _dogTargetMaterial;

    public bool CheckTarget(float ShootX, float ShootY)
    {
        // Renderer.material gives this renderer its own material instance, so the values written
        // below affect only this object.
        _dogTargetMaterial = GetComponent<Renderer>().material;

        bool check = false;

        float vert = _dogTargetMaterial.GetFloat("_Distance");
        float width = _dogTargetMaterial.GetFloat("_Width");
        float borderWidth = _dogTargetMaterial.GetFloat("_BorderTextureWidth");
        float firstBordLength = _dogTargetMaterial.GetFloat("_FirsBoneLength");
        float angle = _dogTargetMaterial.GetFloat("_Angle");
        float horizontalLimit = _dogTargetMaterial.GetFloat("_TargetHorizontalLimit");
        float verticalLimit = _dogTargetMaterial.GetFloat("_TargetVerticalLimit");

        _dogTargetMaterial.SetFloat("_TestShootX", ShootX);
        _dogTargetMaterial.SetFloat("_TestShootY", ShootY);

        // vert moves from the stored distance to the bottom circle's center: distance + width/2 +
        // border.
        vert += width / 2 + borderWidth; //texture center

        float MouseX = ShootX;
        float MouseY = ShootY;
        float Matrial1X = 0.5f;

        // Length of the tilted band, chosen so its vertical reach stops verticalLimit below the
        // top. If its sideways reach would pass the horizontal limit, it is shortened to fit
        // sideways instead. At angle 0, cos is 1 and sin is 0, so the full vertical room is used
        // and no shortening happens.
        float tempVertical = (1 - firstBordLength - vert - width / 2 - borderWidth - verticalLimit) / Mathf.Cos(Mathf.Deg2Rad * angle);
        if (tempVertical * Mathf.Sin(Mathf.Abs(Mathf.Deg2Rad * angle)) > 0.5 - horizontalLimit - width / 2 - borderWidth)
        {
            tempVertical = (0.5f - horizontalLimit - width / 2 - borderWidth) / Mathf.Sin(Mathf.Abs(Mathf.Deg2Rad * angle));
        }

        // Squared distances from the point to the bottom circle center (0.5, vert) and to the
        // far-end circle center are compared with (width/2)², which avoids square roots.
        float Radious_Ball_Pow = ((MouseX - Matrial1X) * (MouseX - Matrial1X) + (MouseY - vert) * (MouseY - vert));
        float Radious_Top_Pow = ((MouseX - Matrial1X - Mathf.Sin(Mathf.Deg2Rad * angle) * tempVertical) * (MouseX - Matrial1X - Mathf.Sin(Mathf.Deg2Rad * angle) * tempVertical) + (MouseY - vert - firstBordLength - Mathf.Cos(Mathf.Deg2Rad * angle) * tempVertical) * (MouseY - vert - firstBordLength - Mathf.Cos(Mathf.Deg2Rad * angle) * tempVertical));
        float Big_Radious_POW = ((width / 2) * (width / 2));

        float XicentrPointTop = vert + firstBordLength + (tempVertical) * Mathf.Cos(Mathf.Deg2Rad * angle) - (MouseX - Matrial1X - tempVertical * Mathf.Sin(Mathf.Deg2Rad * angle)) * Mathf.Tan(Mathf.Deg2Rad * angle);
        // Mtop is the joint between the straight and tilted bands, at vert + firstBordLength,
        // sloped by half the angle so the two parts meet along the bisector.
        float Mtop = vert + firstBordLength - (MouseX - Matrial1X) * Mathf.Tan(Mathf.Deg2Rad * angle / 2);

        // centerXPoint and RectSizeCenter are the heights of the tilted band's two long edges at
        // the point's x, each offset half the width across the band.
        float centerXPoint = (MouseX - Matrial1X - Mathf.Cos(Mathf.Deg2Rad * angle) * width / 2) * Mathf.Tan(Mathf.Deg2Rad * (90 - angle)) + vert + firstBordLength - Mathf.Sin(Mathf.Deg2Rad * angle) * width / 2;

        float RectSizeCenter = (MouseX - Matrial1X + Mathf.Cos(Mathf.Deg2Rad * angle) * width / 2) * Mathf.Tan(Mathf.Deg2Rad * (90 - angle)) + vert + firstBordLength + Mathf.Sin(Mathf.Deg2Rad * angle) * width / 2;

        // Multiplying both sides by |angle|/angle flips the edge comparisons for negative angles,
        // so the tilted band test holds for tilts to either side. The last clause is the straight
        // band, width wide around x = 0.5, from vert up to Mtop.
        if (Radious_Ball_Pow <= Big_Radious_POW || Radious_Top_Pow <= Big_Radious_POW ||
            ((MouseY * Mathf.Abs(angle) / angle > centerXPoint * Mathf.Abs(angle) / angle &&
            MouseY * Mathf.Abs(angle) / angle < RectSizeCenter * Mathf.Abs(angle) / angle &&
            MouseY < XicentrPointTop &&
            MouseY > Mtop) ||
            (MouseX > Matrial1X - width / 2 &&
            MouseX < Matrial1X + width / 2 &&
            MouseY > vert &&
            MouseY < Mtop)))
        {
            check = true;
        }
        return check;
    }
}
