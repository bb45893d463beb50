/*
 * Sets the color of the Text on this object to one of two preset colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSetColorOnClick : MonoBehaviour
{
    public  Color color1,color2 ;
    public void SetColor1()
    {
        GetComponent<Text>().color = color1;
    }
    public void SetColor2()
    {
        GetComponent<Text>().color = color2;
    }
}
