/*
 * Holds an integer as two serialized fields, Value and a small offset cnt1, whose sum is the
 * number. Each write picks a new offset from a shared static table and stores the remainder, so
 * the stored fields change even when the number does not.
 */
namespace Mimenia.SDK.Items
{
    [System.Serializable]
    public struct ProtectedValue
    {
        [UnityEngine.SerializeField] private int Value;
        [UnityEngine.SerializeField] private sbyte cnt1;

        public ProtectedValue(int cnt)
        {
            Value = 0;
            cnt1 = 0;
            count = cnt;
        }

        private static int _randomNum = 0;
        private static readonly sbyte[] _randomValues = { 1, -51, 110, 51, 2, 92, 123, 23, 94, 97, 13, -55, -98, 53, 11, -80, -1, 1, 56, 14, -87, 23 };
        /// <summary>
        /// Advances a shared static index before reading, so successive calls cycle through the
        /// table starting at its second entry. The index is shared by all instances rather than
        /// kept per value.
        /// </summary>
        private static sbyte random
        {
            get
            {
                _randomNum = (_randomNum + 1) % _randomValues.Length;
                return _randomValues[_randomNum];
            }
        }

        public int count
        {
            get
            {
                return Value + cnt1;
            }
            set
            {
                cnt1 = random;
                // Example: setting 10 with offset -51 stores Value 61, and the getter returns 61 +
                // -51 = 10.
                Value = value - cnt1;
            }
        }

        public void Add(int cnt)
        {
            count += cnt;
        }
        public void Dec(int cnt)
        {
            count -= cnt;
        }

        /// <summary>
        /// The struct arrives as a copy, so the incremented copy is returned and assigned back by
        /// the caller.
        /// </summary>
        public static ProtectedValue operator ++(ProtectedValue _value)
        {
            _value.count++;
            return _value;
        }

        public static ProtectedValue operator --(ProtectedValue _value)
        {
            _value.count--;
            return _value;
        }

        public static implicit operator int(ProtectedValue _value) { return _value.count; }
        public static implicit operator ProtectedValue(int _value) { return new ProtectedValue(_value); }

        public override string ToString()
        {
            return count.ToString();
        }
    }
}
