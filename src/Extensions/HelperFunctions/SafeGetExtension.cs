namespace Extensions.HelperFunctions
{
    public static class SafeGetExtension
    {
        /// <summary>
        /// A missing or destroyed object comes back as a real null, so ?. and ?? see it as gone.
        /// </summary>
        public static T SafeGet<T>(this T obj) where T : UnityEngine.Object
        {
            return obj ? obj : null;
        }
    }
}
