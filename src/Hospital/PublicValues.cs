using UnityEngine;

namespace Hospital
{
    public static class PublicValues
    {
        public static float analogSensitivity = 1f;
        public static bool mouseState = true;

        // Where value lies between min and max, as 0 to 1; min may be the larger end.
        public static float Map01(float value, float min, float max)
        {
            return Mathf.InverseLerp(min, max, value);
        }

        public static void SetMouseState(bool state)
        {
            mouseState = state;
        }

        public static void PlayWinAnimation(int id, Animator animator)
        {
            animator.SetInteger("WinId", id);
            animator.SetTrigger("Win");
        }
    }
}
