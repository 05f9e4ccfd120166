/*
 * Gives the top upgrade level through a method that always returns 5.
 */
namespace UpgradeIndexValues
{
    public static class ConstantValues
    {
        public static int MaxUpgradeLevel()
        {
            return 5;
        }
    }
}
