/*
 * Keeps a camera rig trailing a target along x and widens the orthographic view as the target
 * climbs. Awake records the default size and the fixed offset to the target. LateUpdate rebuilds
 * the position from that offset every frame and then adds the zoom-out shift. Pause stops the
 * updates by disabling the component.
 */
namespace Gameplay
{
    using UnityEngine;

    public class Follow : MonoBehaviour
    {
        [SerializeField] private Transform _target;
        private bool _followX = true;
        private bool _followY = false;
        [SerializeField] private float _minYForDezoom;
        [SerializeField] private float _dezoomFactor;
        [SerializeField] private float _dezoomPositionCompensationFactor;

        private float _offsetX;
        private float _offsetY;
        private Vector3 _position;

        public Camera _camera;

        private float _defaultSize;

        private bool _enabled = false;
        private void Awake()
        {
            _defaultSize = _camera.orthographicSize;
            // Moves the rig left by the gap between the half-width a 16:9 screen would show and
            // the half-width this screen shows, so the view's left edge sits where it would at
            // 16:9. With size 10 on a 4:3 screen that is 17.78 minus 13.33, a shift of about 4.44.
            // A 16:9 screen gets no shift.
            transform.position = new Vector3(transform.position.x - ((_defaultSize / 9 * 16) - _defaultSize / Screen.height * Screen.width), transform.position.y, transform.position.z);
            // The offsets are taken after that shift, so the aspect correction carries into every
            // later frame.
            _offsetX = transform.position.x - _target.position.x;
            _offsetY = transform.position.y - _target.position.y;
            _position = transform.position;
        }

        private void LateUpdate()
        {
            if (!enabled)
            {
                return;
            }

            if (_followX)
            {
                _position.x = _target.position.x + _offsetX;
            }

            if (_followY)
            {
                _position.y = _target.position.y + _offsetY;
            }

            // Rebuilding from _position each frame, rather than adding to the current position,
            // keeps the zoom-out shift below from piling up frame after frame.
            transform.position = _position;

            if (_target.position.y > _minYForDezoom)
            {
                // The zoom-out grows linearly with height above the threshold. With factor 0.5,
                // threshold 10 and the target at y 30, the size grows by 10 units and the rig
                // shifts 10 units right.
                var dezoom = _dezoomFactor * (_target.position.y - _minYForDezoom);
                if (dezoom > 27)
                {
                    dezoom = 27;
                }
                _camera.orthographicSize = _defaultSize + dezoom;
                // As the view widens it also moves right, and up by the compensation factor times
                // the same amount.
                transform.position += new Vector3(dezoom, dezoom * _dezoomPositionCompensationFactor);
            }
            else
            {
                _camera.orthographicSize = _defaultSize;
            }
        }

        /// <summary>
        /// Disabling the component stops Unity calling LateUpdate, so the camera stays where it is.
        /// </summary>
        public void Pause()
        {
            enabled = false;
        }
    }
}
