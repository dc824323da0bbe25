// The touch input demos of 005, one small scene each; the on-screen widgets sit at fixed screen areas (pixels of a 1920×1080 screen, origin at the bottom left).
using System;
using Solbetor.ExtInput;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// A Rect is x, y, width, height: the stick covers 100 to 400 on both axes. The look field
        /// covers the right half from y 400 to the top, since 960 + 960 = 1920 and 400 + 680 =
        /// 1080.
        /// </summary>
        public static readonly Rect StickArea = new Rect(100, 100, 300, 300);
        public static readonly Rect LookArea = new Rect(960, 400, 960, 680);
        /// <summary>
        /// This one area serves both the hold button demo and the jump button of the controller
        /// demos.
        /// </summary>
        public static readonly Rect ButtonArea = new Rect(1600, 100, 200, 200);

        /// <summary>
        /// Binds each demo scene name to the method that builds it; the FPS and TPS scenes share
        /// one builder and differ only by its flag.
        /// </summary>
        static partial void RegisterDemoScenes()
        {
            SceneManager.RegisterScene("InputDemo_CameraLook", BuildCameraLookDemo);
            SceneManager.RegisterScene("InputDemo_Joystick", BuildJoystickDemo);
            SceneManager.RegisterScene("InputDemo_FPS", () => BuildControllerDemo(false));
            SceneManager.RegisterScene("InputDemo_TPS", () => BuildControllerDemo(true));
            SceneManager.RegisterScene("InputDemo_HoldButton", BuildHoldButtonDemo);
        }

        private static void BuildCameraLookDemo()
        {
            var look = new GameObject("Main Camera").AddComponent<CameraLook>();
            look.touchField = Widget<YuInTouchArea>("TouchField", LookArea);
            Readout(() => $"camera {look.transform.eulerAngles:F1}");
        }

        private static void BuildJoystickDemo()
        {
            var mover = new GameObject("Mover").AddComponent<JoystickMover>();
            mover.joystick = Widget<YuInBaseJoystick>("Joystick", StickArea);
            Readout(() => $"mover {mover.transform.position:F2}");
        }

        /// <summary>
        /// Both variants share the floor, player, joystick, look field and camera. What differs is
        /// which controller receives them and what the camera is parented to.
        /// </summary>
        private static void BuildControllerDemo(bool thirdPerson)
        {
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            // A box 1 high lowered by half its height, so its top is at y 0; the player starts 2
            // above it.
            floor.size = new Vector3(100, 1, 100);
            floor.transform.position = new Vector3(0, -0.5f, 0);

            var player = new GameObject("Player");
            player.transform.position = new Vector3(0, 2, 0);
            var controller = player.AddComponent<CharacterController>();
            var joystick = Widget<YuInBaseJoystick>("Joystick", StickArea);
            var touchField = Widget<YuInTouchArea>("TouchField", LookArea);
            var camera = new GameObject("Main Camera").transform;
            if (thirdPerson)
            {
                var tps = player.AddComponent<TPS_Mobile_Controller>();
                tps.controller = controller;
                tps.joystick = joystick;
                tps.touchField = touchField;
                tps.cameraPivot = new GameObject("CameraPivot").transform;
                // Passing false keeps local values on parenting; the camera then sits 4 behind the
                // separate pivot.
                camera.SetParent(tps.cameraPivot, false);
                camera.localPosition = new Vector3(0, 0, -4);
                tps.cameraTransform = camera;
                JumpButton(tps.Jump);
                Readout(() => $"player {player.transform.position:F2} facing {player.transform.eulerAngles.y:F0} pivot {tps.cameraPivot.eulerAngles:F0} grounded {controller.isGrounded}");
            }
            else
            {
                var fps = player.AddComponent<FPS_Controller_Demo>();
                fps.controller = controller;
                fps.joystick = joystick;
                fps.touchField = touchField;
                // In first person, the camera hangs from the player itself at 0.6 above its
                // origin.
                camera.SetParent(player.transform, false);
                camera.localPosition = new Vector3(0, 0.6f, 0);
                fps.cameraTransform = camera;
                JumpButton(fps.Jump);
                Readout(() => $"player {player.transform.position:F2} yaw {player.transform.eulerAngles.y:F0} pitch {camera.localEulerAngles.x:F0} grounded {controller.isGrounded}");
            }
        }

        private static void BuildHoldButtonDemo()
        {
            var cube = new GameObject("Cube");
            cube.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"), "_Color") { color = Color.blue };
            var demo = new GameObject("HoldButtonDemo").AddComponent<HoldButtonDemo>();
            demo.demoObject = cube.transform;
            demo.holdButton = Widget<YuInTouchHoldButton>("HoldButton", ButtonArea);
            Readout(() => $"cube scale {cube.transform.localScale.x:F2} colour {cube.GetComponent<Renderer>().sharedMaterial.color} spin {cube.transform.eulerAngles.y:F0}");
        }

        /// <summary>
        /// Creates a named pointer widget and gives it its screen area; the caller wires the
        /// returned component into its demo.
        /// </summary>
        private static T Widget<T>(string name, Rect area) where T : YuInPointerWidget
        {
            var widget = new GameObject(name).AddComponent<T>();
            widget.area = area;
            return widget;
        }

        private static void JumpButton(UnityAction jump)
        {
            // The jump fires through PointerButton below, on a release inside the shared button
            // area.
            var button = new GameObject("JumpButton").AddComponent<PointerButton>();
            button.area = ButtonArea;
            button.onClick.AddListener(jump);
        }

        private static void Readout(Func<string> text) => new GameObject("Readout").AddComponent<Readout>().text = text;
    }

    /// <summary>Stands in for the scene's uGUI button: clicks when the pointer is released over it.</summary>
    public sealed class PointerButton : MonoBehaviour
    {
        public Rect area;
        public UnityEvent onClick = new UnityEvent();

        private void Update()
        {
            var pointer = Pointer.current;
            // Only the release position is checked, so a press that starts outside the area and
            // ends inside still clicks.
            if (pointer.press.wasReleasedThisFrame && area.Contains(pointer.position.ReadValue()))
                onClick.Invoke();
        }
    }

    /// <summary>Prints what the demo shows, twice a second while it changes.</summary>
    public sealed class Readout : MonoBehaviour
    {
        public Func<string> text;
        /// <summary>
        /// Starts null, so the first non-null text is always printed.
        /// </summary>
        private string _last;

        private void Update()
        {
            // Only every 30th frame is checked, which is twice a second at 60 frames a second.
            if (Time.frameCount % 30 != 0)
                return;
            var shown = text();
            // A text equal to the last printed one is not logged, so an unchanged demo stays
            // silent.
            if (shown != _last)
                Debug.Log(_last = shown);
        }
    }
}
