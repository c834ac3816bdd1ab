/*
 * Turns on multicore JIT profiling: it makes sure a "Profile" folder exists under rootPath, sets
 * that folder as the profile root, and then starts recording to the named profile.
 */
using System.IO;
using System.Runtime;

namespace Ixvotor.Core.Common
{
    public static class RuntimeOptimization
    {
        public static void Profile(string rootPath, string profile)
        {
            string path = Path.Combine(rootPath, "Profile");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            ProfileOptimization.SetProfileRoot(path);
            ProfileOptimization.StartProfile(profile);
        }
    }
}
