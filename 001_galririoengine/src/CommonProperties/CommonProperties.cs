/*
 * Holds a fixed path to a shared library folder under the public user profile.
 */
namespace galririo_engine.CommonProperties
{
    public static class CommonProperties
    {
        public const string SharedFolder = @"C:\Users\Public\SharedLibrary";
    }
}
