using UnityEngine;
#if UNITY_5_6_OR_NEWER
using UnityEngine.UI;
#elif UNITY_5_5
using UnityEngine.UI;
#else
using UnityEngine.UI;
#endif

public class GraphicPerformanceTestController : MonoBehaviour
{
    #region Public variables

    public Text ButtonText1;
    public Text ButtonText2;
    public Text ButtonText3;
    public Text ButtonText4;
    public Text ButtonText5;
    public Text ButtonText6;
    public Text ButtonText7;
    public Text ButtonText8;
    public Text ButtonText9;
    public Text ButtonText10;
    public Text ButtonText11;
    public Text ButtonText12;
    public Text ButtonText13;
    public Text ButtonText14;
    public Text ButtonText15;
    public Text ButtonText16;
    public Text ButtonText17;
    public Text ButtonText18;
    public Text ButtonText19;
    public Text ButtonText20;

    public Text QualityButtonText1;
    public Text QualityButtonText2;
    public Text QualityButtonText3;
    public Text QualityButtonText4;
    public Text QualityButtonText5;
    public Text QualityButtonText6;

    public GameObject Elements1;
    public GameObject Elements2;
    public GameObject Elements3;
    public GameObject Elements4;
    public GameObject Elements5;
    public GameObject Elements6;
    public GameObject Elements7;
    public GameObject Elements8;
    public GameObject Elements9;
    public GameObject Elements10;
    public GameObject Elements11;
    public GameObject Elements21;
    public GameObject Elements31;
    public GameObject Elements41;
    public GameObject Elements51;
    public GameObject Elements61;
    public GameObject Elements71;
    public GameObject Elements81;
    public GameObject Elements91;
    public GameObject Elements101;

    #endregion

    //─────────────────────────────────────────────────────────────────────────

    public void Start()
    {
        SetQuality1();
    }

    #region Show / Hide elements

    public void ShowElements1()
    {
        Elements1.SetActive(!Elements1.activeSelf);
        ButtonText1.text = Elements1.activeSelf ? "ON" : "Off";
    }

    public void ShowElements2()
    {
        Elements2.SetActive(!Elements2.activeSelf);
        ButtonText2.text = Elements2.activeSelf ? "ON" : "Off";
    }

    public void ShowElements3()
    {
        Elements3.SetActive(!Elements3.activeSelf);
        ButtonText3.text = Elements3.activeSelf ? "ON" : "Off";
    }

    public void ShowElements4()
    {
        Elements4.SetActive(!Elements4.activeSelf);
        ButtonText4.text = Elements4.activeSelf ? "ON" : "Off";
    }

    public void ShowElements5()
    {
        Elements5.SetActive(!Elements5.activeSelf);
        ButtonText5.text = Elements5.activeSelf ? "ON" : "Off";
    }

    public void ShowElements6()
    {
        Elements6.SetActive(!Elements6.activeSelf);
        ButtonText6.text = Elements6.activeSelf ? "ON" : "Off";
    }

    public void ShowElements7()
    {
        Elements7.SetActive(!Elements7.activeSelf);
        ButtonText7.text = Elements7.activeSelf ? "ON" : "Off";
    }

    public void ShowElements8()
    {
        Elements8.SetActive(!Elements8.activeSelf);
        ButtonText8.text = Elements8.activeSelf ? "ON" : "Off";
    }

    public void ShowElements9()
    {
        Elements9.SetActive(!Elements9.activeSelf);
        ButtonText9.text = Elements9.activeSelf ? "ON" : "Off";
    }

    public void ShowElements10()
    {
        Elements10.SetActive(!Elements10.activeSelf);
        ButtonText10.text = Elements10.activeSelf ? "ON" : "Off";
    }

    public void ShowElements11()
    {
        Elements11.SetActive(!Elements11.activeSelf);
        ButtonText11.text = Elements11.activeSelf ? "ON" : "Off";
    }

    public void ShowElements21()
    {
        Elements21.SetActive(!Elements21.activeSelf);
        ButtonText12.text = Elements21.activeSelf ? "ON" : "Off";
    }

    public void ShowElements31()
    {
        Elements31.SetActive(!Elements31.activeSelf);
        ButtonText13.text = Elements31.activeSelf ? "ON" : "Off";
    }

    public void ShowElements41()
    {
        Elements41.SetActive(!Elements41.activeSelf);
        ButtonText14.text = Elements41.activeSelf ? "ON" : "Off";
    }

    public void ShowElements51()
    {
        Elements51.SetActive(!Elements51.activeSelf);
        ButtonText15.text = Elements51.activeSelf ? "ON" : "Off";
    }

    public void ShowElements61()
    {
        Elements61.SetActive(!Elements61.activeSelf);
        ButtonText16.text = Elements61.activeSelf ? "ON" : "Off";
    }

    public void ShowElements71()
    {
        Elements71.SetActive(!Elements71.activeSelf);
        ButtonText17.text = Elements71.activeSelf ? "ON" : "Off";
    }

    public void ShowElements81()
    {
        Elements81.SetActive(!Elements81.activeSelf);
        ButtonText18.text = Elements81.activeSelf ? "ON" : "Off";
    }

    public void ShowElements91()
    {
        Elements91.SetActive(!Elements91.activeSelf);
        ButtonText19.text = Elements91.activeSelf ? "ON" : "Off";
    }

    public void ShowElements101()
    {
        Elements101.SetActive(!Elements101.activeSelf);
        ButtonText20.text = Elements101.activeSelf ? "ON" : "Off";
    }

    #endregion

    #region Quality

    public void SetQuality1()
    {
        QualitySettings.SetQualityLevel(0);
        QualityLabaleOff();
        QualityButtonText1.text = "On";
    }

    public void SetQuality2()
    {
        QualitySettings.SetQualityLevel(1);
        QualityLabaleOff();
        QualityButtonText2.text = "On";
    }

    public void SetQuality3()
    {
        QualitySettings.SetQualityLevel(2);
        QualityLabaleOff();
        QualityButtonText3.text = "On";
    }

    public void SetQuality4()
    {
        QualitySettings.SetQualityLevel(3);
        QualityLabaleOff();
        QualityButtonText4.text = "On";
    }

    public void SetQuality5()
    {
        QualitySettings.SetQualityLevel(4);
        QualityLabaleOff();
        QualityButtonText5.text = "On";
    }

    public void SetQuality6()
    {
        QualitySettings.SetQualityLevel(5);
        QualityLabaleOff();
        QualityButtonText6.text = "On";
    }

    private void QualityLabaleOff()
    {
        QualityButtonText1.text = "Off";
        QualityButtonText2.text = "Off";
        QualityButtonText3.text = "Off";
        QualityButtonText4.text = "Off";
        QualityButtonText5.text = "Off";
        QualityButtonText6.text = "Off";
    }

    #endregion
}
