using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game for the tests as the example's loop does: a clean scene, input, frames at 1/60 s.
static class Play
{
    public static void Reset(int seed = 1)
    {
        Engine.Clear();
        Engine.LevelNames = Levels.Names;
        Engine.LevelLoader = Levels.Compose;
        Engine.QuitRequested = false;
        Engine.SetAxis("Horizontal", 0);
        Engine.SetAxis("Vertical", 0);
        Engine.SetMouse(-1, -1);
        UnityEngine.Random.seed = seed;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Step(1f / 60f);
    }

    public static void Seconds(float seconds) => Frames((int)Math.Round(seconds * 60));

    public static void Press(string button)
    {
        Engine.Press(button);
        Frames(1);
    }

    // What every fight needs: the level controller, the camera system and the player.
    public static PlayerScript Arena()
    {
        Reset();
        Levels.LevelController();
        Levels.CameraSystem(Levels.At(0, 0));
        PlayerScript player = Levels.Player(Levels.At(0, 0));
        Frames(1);
        return player;
    }

    // A field of a script that it keeps to itself.
    public static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    // The untagged objects in play with this name.
    public static List<GameObject> Named(string name) =>
        GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == name).ToList();

    public static IEnumerable<string> Texts => Engine.Drawn.Select(d => d.Text);

    public static Drawing Text(string text) => Engine.Drawn.LastOrDefault(d => d.Text == text);
}
