using System;
using UnityEngine;

namespace Elvinor.FrogeSurvivors.Host {
    /// <summary>
    /// The start: builds one run scene from the game's classes, as the scene and its prefabs hold them,
    /// and steps frames until the run is won, the player dies or the given number of days has passed.
    /// </summary>
    public static class Program {
        public static int Main(string[] a_args) {
            Engine.Reset();
            Console.WriteLine("Run scene: not built yet.");
            return 0;
        }
    }
}
