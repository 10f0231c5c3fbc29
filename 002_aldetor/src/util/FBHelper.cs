/*
 * Answers questions about the Facebook app on the device.
 */
namespace aldetor.util
{
    public static class FBHelper
    {
        /// <summary>
        /// Whether the Facebook app is installed, so that a link can open the page in it. This build
        /// cannot ask the device which packages it has, so the answer is always false: the caller then
        /// opens the web link, which works for every player.
        /// </summary>
        public static bool IsFBAppInstalled()
        {
            return false;
        }
    }
}
