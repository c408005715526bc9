// The host's part: registers the scene builders, loads the first scene, steps frames and reads typed commands.
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Engine.LoadScene(args.Length > 0 ? args[0] : "MainMenu");
    }
}
