// Stand-in for the game's bundled BigInteger class (global namespace); the arithmetic is handed to System.Numerics.BigInteger.
using System;
using N = System.Numerics.BigInteger;

// A struct, so unassigned fields and `new BigInteger()` are 0.
public struct BigInteger : IEquatable<BigInteger>, IComparable<BigInteger>
{
    readonly N value;

    BigInteger(N value)
    {
        this.value = value;
    }

    public BigInteger(int value) : this((N)value)
    {
    }

    public BigInteger(long value) : this((N)value)
    {
    }

    // Digits in the given radix (2 to 36), optional leading '-'.
    public BigInteger(string value, int radix)
    {
        if (radix < 2 || radix > 36)
        {
            throw new ArgumentOutOfRangeException(nameof(radix));
        }
        string s = value.Trim().ToUpperInvariant();
        bool negative = s.StartsWith("-");
        if (negative)
        {
            s = s.Substring(1);
        }
        if (s.Length == 0)
        {
            throw new FormatException("Invalid BigInteger: \"" + value + "\"");
        }
        N result = N.Zero;
        foreach (char c in s)
        {
            int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : 99;
            if (digit >= radix)
            {
                throw new FormatException("Invalid BigInteger: \"" + value + "\"");
            }
            result = result * radix + digit;
        }
        this.value = negative ? -result : result;
    }

    public static implicit operator BigInteger(int value) => new BigInteger(value);
    public static implicit operator BigInteger(long value) => new BigInteger(value);
    public static explicit operator long(BigInteger value) => (long)value.value;
    public static explicit operator int(BigInteger value) => (int)value.value;

    public static BigInteger operator +(BigInteger a, BigInteger b) => new BigInteger(a.value + b.value);
    public static BigInteger operator -(BigInteger a, BigInteger b) => new BigInteger(a.value - b.value);
    public static BigInteger operator *(BigInteger a, BigInteger b) => new BigInteger(a.value * b.value);
    public static BigInteger operator /(BigInteger a, BigInteger b) => new BigInteger(a.value / b.value);
    public static BigInteger operator %(BigInteger a, BigInteger b) => new BigInteger(a.value % b.value);

    public static bool operator <(BigInteger a, BigInteger b) => a.value < b.value;
    public static bool operator >(BigInteger a, BigInteger b) => a.value > b.value;
    public static bool operator <=(BigInteger a, BigInteger b) => a.value <= b.value;
    public static bool operator >=(BigInteger a, BigInteger b) => a.value >= b.value;
    public static bool operator ==(BigInteger a, BigInteger b) => a.value == b.value;
    public static bool operator !=(BigInteger a, BigInteger b) => a.value != b.value;

    public bool Equals(BigInteger other) => value == other.value;
    public override bool Equals(object obj) => obj is BigInteger other && Equals(other);
    public override int GetHashCode() => value.GetHashCode();
    public int CompareTo(BigInteger other) => value.CompareTo(other.value);

    public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
