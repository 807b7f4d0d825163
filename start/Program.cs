// The host's part, as Unity's first scene would play it: it creates the objects that the scene
// holds and runs the stand-in's frame loop. The first scene's classes (UberManager,
// AssetBundlesPreloader) are not in the build yet, so for now it only runs the loop.
using System;
using UnityEngine;

namespace Start
{
    static class Program
    {
        const int MaxFrames = 600;

        static void Main()
        {
            Host.Frames(MaxFrames);
            Console.WriteLine("Ran " + Time.frameCount + " frames (" + Time.time.ToString("0.00") + " s of game time).");
        }
    }
}
