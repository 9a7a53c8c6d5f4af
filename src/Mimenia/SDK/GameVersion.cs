/*
 * Parses and orders "major.minor" game versions. Current parses CurrentBundle.version again on
 * every access. The comparison operators route through Compare, so either side may be null: a null
 * version is lower than any real one, and two nulls are equal.
 */
using System;
using Mimenia.SDK.Config;

namespace Mimenia.SDK
{
    /// <summary>
    /// A game version "major.minor", ordered by major then minor.
    /// </summary>
    [Serializable]
    public class GameVersion : IComparable<GameVersion>
    {
        public int Major;
        public int Minor;

        public GameVersion(int _major, int _minor)
        {
            Major = _major;
            Minor = _minor;
        }

        /// <summary>
        /// Reads "1.2"; a third part (the revision) is ignored.
        /// </summary>
        public GameVersion(string _version)
        {
            string[] parts = _version.Split('.');
            // int.Parse throws on text that is not a number, such as "1.x" or "".
            Major = int.Parse(parts[0]);
            Minor = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        }

        public static GameVersion Current => new GameVersion(CurrentBundle.version);

        public int CompareTo(GameVersion _other)
        {
            if (_other == null)
                return 1;
            return Major != _other.Major ? Major.CompareTo(_other.Major) : Minor.CompareTo(_other.Minor);
        }

        private static int Compare(GameVersion _a, GameVersion _b)
        {
            // A non-null left side against a null right side gets 1 from CompareTo, so "v > null"
            // is true and "null <= null" is true.
            return ReferenceEquals(_a, null) ? (ReferenceEquals(_b, null) ? 0 : -1) : _a.CompareTo(_b);
        }

        public static bool operator <(GameVersion _a, GameVersion _b) => Compare(_a, _b) < 0;
        public static bool operator >(GameVersion _a, GameVersion _b) => Compare(_a, _b) > 0;
        public static bool operator <=(GameVersion _a, GameVersion _b) => Compare(_a, _b) <= 0;
        public static bool operator >=(GameVersion _a, GameVersion _b) => Compare(_a, _b) >= 0;
    }
}
