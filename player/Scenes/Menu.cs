/*
 * Builds the menu camera with two named camera positions, plus a MenuOperations whose operations
 * switch between them. View makes each operation's UnityEvent, chaining the camera index, the view
 * name, the Home object's visibility and a log line. Because of this, the camera index passed in
 * must match the position's place in positioner.cameras.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GamePlayer
{
    /// <summary>The menu's views: MenuOperations with an operation per view, the camera with a position per view, and a URL button.</summary>
    public class MenuScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var cameraObject = new GameObject("MenuCamera");
            var positioner = cameraObject.AddComponent<MenuCameraPositioner>();
            var homeTarget = new GameObject("HomeTarget").transform;
            var tricksTarget = new GameObject("TricksTarget").transform;
            tricksTarget.position = new Vector3(10, 0, 0);
            positioner.cameras = new[]
            {
                new CameraTranform { name = "home", position = new Vector3(0, 2, -10), lookAt = homeTarget },
                new CameraTranform { name = "tricks", position = new Vector3(10, 2, -6), lookAt = tricksTarget },
            };
            // Starts the camera at the home position, cameras[0].
            cameraObject.transform.position = positioner.cameras[0].position;

            var menu = new GameObject("MenuOperations").AddComponent<MenuOperations>();
            menu.home = new GameObject("Home");
            menu.levelSelect = new GameObject("LevelSelect");
            menu.about = new GameObject("About");
            menu.cameraPositioner = positioner;
            menu.operations = new[]
            {
                View(MenuOperation.HomeShow, "home", 0, positioner, menu),
                View(MenuOperation.TricksShow, "tricks", 1, positioner, menu),
            };

            new GameObject("URLinker").AddComponent<URLinker>();
        }

        static MenuOperations.Operation View(MenuOperation name, string view, int camera, MenuCameraPositioner positioner, MenuOperations menu)
        {
            var actions = new UnityEvent();
            // The lambdas capture this call's arguments, so each operation keeps its own camera
            // index and view name.
            actions.AddListener(() => positioner.setCamera(camera));
            actions.AddListener(() => menu.SetViewName(view));
            // Home is shown only for the "home" view and hidden for "tricks".
            actions.AddListener(() => menu.home.SetActive(view == "home"));
            actions.AddListener(() => Debug.Log("View " + view));
            return new MenuOperations.Operation { name = name, actions = actions };
        }
    }
}
