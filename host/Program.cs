// The engine's part, in short: registers the game's three scenes with the root objects that their scripts
// show they hold (a scene file would), loads the splash scene and hands standard input to the player.
using System;
using EnginePlayer;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Player.LoadScene("SplashSceneNew");
        Player.Run(Console.In, 3f);
    }
}

public static class Scenes
{
    public static void Register()
    {
        Player.IsScreen = c => c is UIScreen;
        Player.RegisterScene("SplashSceneNew", () => { });
        Player.RegisterScene("MainNew", () => { });
        Player.RegisterScene("DrivingRangePC", () =>
        {
            Transform canvas = Root("Canvas");
            Child<PauseMenu>(canvas, "PauseMenu", typeof(ShowHideSlideAnimationController));
        });
    }

    private static Transform Root(string name) => new GameObject(name).transform;

    private static T Child<T>(Transform parent, string name, params Type[] with) where T : Component
    {
        var go = new GameObject(name, with);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
