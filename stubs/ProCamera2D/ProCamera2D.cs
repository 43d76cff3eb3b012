// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D) as the game calls it: the camera component of the
// scene, a plain holder of the camera's position. Its follow targets and settings are scene data, which is not
// here, so a manual Move leaves the camera where it was placed.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D instance;

        public Vector2 OverallOffset;

        // The one in the scene, as the component finds itself.
        public static ProCamera2D Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<ProCamera2D>();
                return instance;
            }
        }

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
        }

        public void Move(float deltaTime) { }
    }
}
