/// <summary>
/// ShowTip pushes this screen onto ScreenController's stack, keyed by NameOfScreen.
/// </summary>
public class DirectModeScreenHelpTip : UIScreen
{

    public void ShowTip()
    {
        ScreenController.Instance.ShowScreen<DirectModeScreenHelpTip>(false, ShowScreenMode.Push, NameOfScreen);
    }
}
