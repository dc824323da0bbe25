// The scenes the game's code opens by name: each builder creates a scene's objects from the project's classes, as the scene file would.
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            // The debug menu of 004 and the level it lists.
            SceneManager.RegisterScene("Noname_MainMenu_Debug", BuildMainMenuDebug);
            SceneManager.RegisterScene("Noname_Level_Debug", BuildLevelDebug);
            SceneManager.RegisterScene("Noname_LetsPlay", BuildLetsPlay);
            RegisterDemoScenes();
        }

        /// <summary>The game: each part adds its objects, in its own file, as it joins the build.</summary>
        private static void BuildLetsPlay()
        {
            BuildLetsPlayGameContext();
            BuildLetsPlayEnvironment();
            BuildLetsPlaySplines();
            BuildLetsPlayEntities();
            BuildLetsPlayCarrying();
            BuildLetsPlayMotor();
            BuildLetsPlayAi();
            BuildLetsPlaySession();
        }

        static partial void RegisterDemoScenes();
        static partial void BuildLetsPlayGameContext();
        static partial void BuildLetsPlayEnvironment();
        static partial void BuildLetsPlaySplines();
        static partial void BuildLetsPlayEntities();
        static partial void BuildLetsPlayCarrying();
        static partial void BuildLetsPlayMotor();
        static partial void BuildLetsPlayAi();
        static partial void BuildLetsPlaySession();
    }
}
