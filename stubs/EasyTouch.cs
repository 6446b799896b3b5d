// Stand-in for the EasyTouch input library (HedgehogTeam.EasyTouch): a scene component that raises
// On_TouchDown every frame a touch is held and On_TouchUp once on release.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
    }

    public class EasyTouch : MonoBehaviour
    {
        public delegate void TouchHandler(Gesture gesture);

        public static event TouchHandler On_TouchDown;
        public static event TouchHandler On_TouchUp;

        private bool wasDown;
        private Gesture gesture;

        private void Update()
        {
            if (Input.GetMouseButton(0))
            {
                wasDown = true;
                gesture = new Gesture { position = Input.mousePosition };
                if (On_TouchDown != null)
                {
                    On_TouchDown(gesture);
                }
            }
            else if (wasDown)
            {
                wasDown = false;
                if (On_TouchUp != null)
                {
                    On_TouchUp(gesture);
                }
            }
        }
    }
}
