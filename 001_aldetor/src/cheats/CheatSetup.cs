/*
 * Offers a static Setup entry point whose body does nothing.
 */
namespace aldetor.cheats
{
    public class CheatSetup
    {
        public static void Setup()
        {
        }
    }
}
