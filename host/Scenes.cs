// The scenes of the build, as their .unity files would hold them: which GameObjects, which components, which serialized fields.
// Scene 0 is the menu scene; the builders fill up as the game's files come into the build.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

namespace Host
{
    public static class Scenes
    {
        public const string MenuScene = "MainMenu";

        /// <summary>The project's graphics settings, the scenes of the build, and the prefabs the game loads by name.</summary>
        public static void Register()
        {
            Host.MenuScene.RenderPipeline();
            StandIn.Player.RegisterScene(0, MenuScene, Host.MenuScene.Build);
            StageScene.Register();
            StandIn.Assets.Register("PersistentServices", Prefabs.PersistentServices());
        }

        /// <summary>What every scene has: the main camera and the EventSystem with its input module.</summary>
        public static Camera BuildCommon()
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            var events = new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule));
            events.GetComponent<InputSystemUIInputModule>().AssignDefaultActions();
            return camera.GetComponent<Camera>();
        }
    }
}
