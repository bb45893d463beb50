// Test helper: starts the program as host/ does, with two more typed lines: `game TYPE`, that chooses the game and loads
// the driving-range scene as LoadLvls.LoadLevel does once the device check passes, and `licensed`, that puts the device
// where a passed licence check leaves it (until the next check). The licence stand-in always refuses that check, so
// tests and tries begin behind it, here. `press PracticeAreaSettingsView.Show` opens the practice-area settings as the
// HUD's settings button does once the membership check passes (MembershipManager answers no), so they begin behind it too.
using System;
using EnginePlayer;

public static class GameRunner
{
    public static void Main()
    {
        Scenes.Register();
        Player.Wired.Add(nameof(PracticeAreaSettingsView) + "." + nameof(PracticeAreaSettingsView.Show));
        Player.AddCommand("game", game =>
        {
            CGameSelectManager.GameSelected = (GameTypeModel.GAME_RULES_TYPE)Enum.Parse(typeof(GameTypeModel.GAME_RULES_TYPE), game, true);
            Player.LoadScene(LoadLvls.GameLevelName);
        }, "game TYPE             (tests) load the game scene for a game type (Practice, LongDrive, BagMapping, ...)");
        Player.AddCommand("licensed", _ => Security.SecurityWrapperService.Instance.BeginBehindLicenseCheck(),
            "licensed              (tests) the device's licence is checked and it reports its battery");
        Scenes.Start();
        Player.Until(Scenes.MenuIsUp, 10f);
        Player.Run(Console.In, 0f);
    }
}
