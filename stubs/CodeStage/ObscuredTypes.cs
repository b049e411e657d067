// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types: plain values with implicit
// conversions both ways (no hiding). ObscuredInt/Float/Bool have no own ==, so comparisons use
// the plain value; ObscuredString compares by value.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        private int value;

        private ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.value;
        }

        /// <summary>
        /// Only this parameterless ToString exists here, and ObscuredFloat's is the same. The
        /// toolkit's ObscuredInt and ObscuredFloat also have overloads that take a format string or
        /// a format provider.
        /// </summary>
        public override string ToString()
        {
            return value.ToString();
        }
    }

    public struct ObscuredFloat
    {
        private float value;

        private ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public struct ObscuredBool
    {
        private bool value;

        private ObscuredBool(bool value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public class ObscuredString
    {
        private string value;

        private ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            return (object)value == null ? null : value.value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return (string)a == (string)b;
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return (string)a != (string)b;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredString other)
            {
                return value == other.value;
            }
            if (obj is string text)
            {
                return value == text;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value;
        }
    }
}
