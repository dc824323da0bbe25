using UnityEngine;

namespace Solbetor.ExtCamera
{
    public enum YuCaCameraView
    {
        Follower,
        MountedFollower,
        FreeView
    }

    public enum YuCaRotationBindingMode
    {
        /// <summary>Each frame the bound transform's turn about up is added to the camera's yaw.</summary>
        DeltaPerControl
    }

    /// <summary>
    /// One frame's camera control: look in pixels, zoom in scroll units, aim held.
    /// </summary>
    public struct YuCaCameraIntent
    {
        public Vector2 LookVector { get; set; }
        public float ZoomAxis { get; set; }
        public bool IsAimHold { get; set; }
    }

    /// <summary>
    /// Marks the rig's tracking root, the point the camera follows until a tracking target is set;
    /// it is moved under the character so it goes with it.
    /// </summary>
    public sealed class YuCaTrackingTargetRoot : MonoBehaviour
    {
    }

    /// <summary>
    /// A third-person camera rig: it orbits its tracking target by the look input at the distance
    /// of its view (closer while aiming, zoomed by the scroll), turns with a bound platform, and
    /// places the main camera there as the camera brain would.
    /// </summary>
    public sealed class YuCaCameraManager : MonoBehaviour
    {
        [SerializeField] private YuCaCameraView _cameraView = YuCaCameraView.Follower;
        [SerializeField] private float _height = 1.6f;
        [SerializeField] private float _distance = 4f;
        [SerializeField] private float _mountedDistance = 6f;
        [SerializeField] private float _aimDistance = 1.5f;
        [SerializeField] private float _minDistance = 1f;
        [SerializeField] private float _maxDistance = 10f;
        [SerializeField] private float _lookSpeed = 0.2f;
        [SerializeField] private float _zoomSpeed = 0.5f;
        [SerializeField] private float _minPitch = -40f;
        [SerializeField] private float _maxPitch = 70f;
        [SerializeField] private float _pitch = 15f;

        private YuCaTrackingTargetRoot _trackingTargetRoot;
        private Transform _trackingTarget;
        private Transform _boundSource;
        private float _boundYaw;
        private float _yaw;
        private float _zoom;
        private bool _isAiming;

        public YuCaCameraView CameraView => _cameraView;

        private Transform Follow => _trackingTarget ? _trackingTarget : _trackingTargetRoot ? _trackingTargetRoot.transform : null;

        private void Awake()
        {
            _trackingTargetRoot = GetComponentInChildren<YuCaTrackingTargetRoot>(true);
        }

        /// <summary>Moves the tracking root under the character; the camera starts behind it.</summary>
        public void SetTrackingTargetParent(Transform parent)
        {
            if (_trackingTargetRoot)
                _trackingTargetRoot.transform.SetParent(parent, false);
            _yaw = parent.eulerAngles.y;
        }

        public void SetTrackingTarget(Transform target)
        {
            _trackingTarget = target;
        }

        public void SetCameraView(YuCaCameraView view)
        {
            _cameraView = view;
        }

        public void CameraSwitchViewAimDefault(bool isAiming)
        {
            _isAiming = isAiming;
        }

        public void AlignCameraToCharacterForward()
        {
            var follow = Follow;
            if (follow)
                _yaw = follow.eulerAngles.y;
        }

        public void BindRotation(Transform source, YuCaRotationBindingMode mode)
        {
            _boundSource = source;
            _boundYaw = source.eulerAngles.y;
        }

        public void UnbindRotation(Transform source)
        {
            if (_boundSource == source)
                _boundSource = null;
        }

        public void LateTick(YuCaCameraIntent intent, float deltaTime)
        {
            var follow = Follow;
            if (!follow)
                return;

            if (_boundSource)
            {
                var yaw = _boundSource.eulerAngles.y;
                _yaw += Mathf.DeltaAngle(_boundYaw, yaw);
                _boundYaw = yaw;
            }

            _yaw = Mathf.Repeat(_yaw + intent.LookVector.x * _lookSpeed, 360f);
            _pitch = Mathf.Clamp(_pitch - intent.LookVector.y * _lookSpeed, _minPitch, _maxPitch);
            _zoom -= intent.ZoomAxis * _zoomSpeed;

            var viewDistance = _cameraView == YuCaCameraView.MountedFollower ? _mountedDistance : _distance;
            _zoom = Mathf.Clamp(viewDistance + _zoom, _minDistance, _maxDistance) - viewDistance;
            var distance = _isAiming ? _aimDistance : viewDistance + _zoom;

            var rotation = Quaternion.Euler(_pitch, _yaw, 0f);
            var position = follow.position + follow.up * _height - rotation * Vector3.forward * distance;
            var camera = Camera.main;
            if (camera)
                camera.transform.SetPositionAndRotation(position, rotation);
        }
    }
}
