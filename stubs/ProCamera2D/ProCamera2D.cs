// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): the camera singleton and its numeric boundaries.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        public static ProCamera2D Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }

    // The camera's limits in world units.
    public class ProCamera2DNumericBoundaries : MonoBehaviour
    {
        public float TopBoundary, BottomBoundary, LeftBoundary, RightBoundary;
    }
}
