// The host's part, as Unity plays the game's first scene: it creates the objects that the scene
// holds (Scenes.BuildFirstScene), builds each later scene's objects as the game opens it, and runs
// the stand-in's frames until the main map or the splash screen is open, or the game quits, for at
// most MaxFrames frames. It prints each scene change and the game's log. The game server's
// stand-in (stubs/GameServer) listens at the settings' address from before the first scene. The
// player reads the preloader's warning for a second and taps its button.
using System;
using UnityEngine;

namespace Start
{
    static class Program
    {
        const int MaxFrames = 600;

        static int Main()
        {
            Debug.LogHandler = (type, message) => Console.WriteLine("[frame {0}] {1}: {2}", Time.frameCount, type, message);
            Host.BuildScene = Scenes.Build;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[frame {0}] scene opened: {1}", Time.frameCount, scene.name);

            GameServer.Server server = null;
            try { server = new GameServer.Server(new Uri(ServerSDK.SDK.ServerAddress).Port); }
            catch (Exception e) { Console.WriteLine("The game server's stand-in did not start at {0}: {1}", ServerSDK.SDK.ServerAddress, e.Message); }

            var preloader = Scenes.BuildFirstScene();
            string open = null;
            int warningShown = -1;
            for (int i = 0; i < MaxFrames && open == null; i++)
            {
                Host.Frame();
                string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                if (scene == "main" || scene == "splash_screen" || scene == "corrupted") open = scene;
                else if (Application.quitRequested) open = "quit";
                else if (preloader != null && preloader.warningMessageObject.activeInHierarchy)
                {
                    if (warningShown < 0)
                    {
                        warningShown = Time.frameCount;
                        Console.WriteLine("[frame {0}] warning shown: {1}", Time.frameCount, preloader.warningMessageText.GetComponent<UnityEngine.UI.Text>().text);
                    }
                    // The player reads the preloader's warning and taps its only button.
                    else if (Time.frameCount - warningShown >= 50)
                    {
                        warningShown = -1;
                        preloader.buttonText.GetComponentInParent<UnityEngine.UI.Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                    }
                }
            }

            if (open == "quit")
                Console.WriteLine("The game quit after {0} frames{1}.", Time.frameCount, Application.lastOpenedURL != null ? " and opened " + Application.lastOpenedURL : "");
            else if (open != null)
                Console.WriteLine("The game opened '{0}' after {1} frames.", open, Time.frameCount);
            else
                Console.WriteLine("Nothing opened within {0} frames.", MaxFrames);
            if (server != null) server.Dispose();
            return 0;
        }
    }
}
