using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start of the game: plays the host's part. Each line of standard input holds axis settings
// (Horizontal=1, held until set again), buttons or keys pressed on the line's first frame (Attack,
// Interact, Dodge, Ability, Escape), optionally mouse=x,y, and a number of frames to run (default 1)
// at 1/60 s. After each line it prints the texts on screen with their position, size and colour.
public static class Program
{
    public static void Main()
    {
        Engine.LevelNames = Levels.Names;
        Engine.LevelLoader = Levels.Compose;
        Engine.Load(Levels.Names[0]);
        string level = Application.loadedLevelName;
        Console.WriteLine("Level: " + level);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            int frames = 1;
            foreach (string word in line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = word.Split('=');
                if (pair.Length == 2 && pair[0] == "mouse")
                {
                    float[] xy = pair[1].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    Engine.SetMouse(xy[0], xy[1]);
                }
                else if (pair.Length == 2)
                    Engine.SetAxis(pair[0], float.Parse(pair[1], CultureInfo.InvariantCulture));
                else if (int.TryParse(word, out int count))
                    frames = count;
                else
                    Engine.Press(word);
            }

            for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                Engine.Step(1f / 60f);

            if (Application.loadedLevelName != level)
            {
                level = Application.loadedLevelName;
                Console.WriteLine("Level: " + level);
            }
            foreach (var text in Engine.Drawn.Where(d => !string.IsNullOrEmpty(d.Text) && d.Kind != "Texture" && OnScreen(d.Rect))
                         .GroupBy(d => d.Text).Select(g => g.Last()))
                Console.WriteLine($"  \"{text.Text}\" at ({text.Rect.x:0}, {text.Rect.y:0}), size {text.FontSize}, {Hex(text.Color)}");
            if (Engine.QuitRequested)
            {
                Console.WriteLine("Quit");
                break;
            }
        }
    }

    static string Hex(Color c) => $"#{(int)(c.r * 255):X2}{(int)(c.g * 255):X2}{(int)(c.b * 255):X2}";

    static bool OnScreen(Rect r) => r.x >= 0 && r.y >= 0 && r.x <= Screen.width && r.y <= Screen.height;
}
