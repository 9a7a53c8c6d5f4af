using UnityEngine;

namespace Mimenia.SDK.Config
{
    /// <summary>
    /// The running build: bundle identifier, store platform (Game.platform), version "major.minor[.revision]"
    /// and the revision (build number) taken from the version's third part.
    /// </summary>
    public static class CurrentBundle
    {
        public static string identifier => Application.identifier;

        public static PlatformType platform
        {
            get
            {
                int bits = (int)Game.platform, index = 0;
                while (bits > 1)
                {
                    bits >>= 1;
                    index++;
                }
                return (PlatformType)index;
            }
        }

        public static string version => Application.version;

        public static int revision
        {
            get
            {
                string[] parts = version.Split('.');
                int result;
                return parts.Length > 2 && int.TryParse(parts[2], out result) ? result : 0;
            }
        }

        public static string fullInfo => identifier + " " + platform + " " + version + " (r" + revision + ")";
    }
}
