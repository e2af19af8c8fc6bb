// Stands in for Code Stage Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes (ObscuredInt, ObscuredFloat,
// ObscuredBool, ObscuredString): the values are held plain, with no encryption, and compare by value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// The toolkit keeps the number encrypted under a key and, while its cheating detector runs,
    /// reports a value that was changed in memory; this stub keeps a plain field, so no such change
    /// is ever reported.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IFormattable
    {
        private int value;
        private ObscuredInt(int v) { value = v; }
        public int GetDecrypted() => value;
        public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
        public static implicit operator int(ObscuredInt v) => v.value;
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.value + 1);
        public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.value - 1);
        public bool Equals(ObscuredInt other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredInt o && Equals(o);
        public override int GetHashCode() => value.GetHashCode();
        public int CompareTo(ObscuredInt other) => value.CompareTo(other.value);
        public override string ToString() => value.ToString();
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IFormattable
    {
        private float value;
        public ObscuredFloat(float v) { value = v; }
        public float GetDecrypted() => value;
        public static implicit operator ObscuredFloat(float v) => new ObscuredFloat(v);
        public static implicit operator float(ObscuredFloat v) => v.value;
        public static ObscuredFloat operator ++(ObscuredFloat v) => new ObscuredFloat(v.value + 1);
        public static ObscuredFloat operator --(ObscuredFloat v) => new ObscuredFloat(v.value - 1);
        public bool Equals(ObscuredFloat other) => value.Equals(other.value);
        public override bool Equals(object obj) => obj is ObscuredFloat o && Equals(o);
        public override int GetHashCode() => value.GetHashCode();
        public int CompareTo(ObscuredFloat other) => value.CompareTo(other.value);
        public override string ToString() => value.ToString();
        public string ToString(string format, IFormatProvider provider) => value.ToString(format, provider);
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool value;
        private ObscuredBool(bool v) { value = v; }
        public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
        public static implicit operator bool(ObscuredBool v) => v.value;
        public bool Equals(ObscuredBool other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredBool o && Equals(o);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    // A class, as in the toolkit: a field left unset is null, and == compares the text.
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>, IComparable<ObscuredString>
    {
        private string value;
        private ObscuredString(string v) { value = v; }
        public string GetDecrypted() => value;
        public static implicit operator ObscuredString(string v) => v == null ? null : new ObscuredString(v);
        public static implicit operator string(ObscuredString v) => v?.value;
        public static bool operator ==(ObscuredString a, ObscuredString b) => ReferenceEquals(a, b) || (a is not null && b is not null && a.value == b.value);
        public static bool operator !=(ObscuredString a, ObscuredString b) => !(a == b);
        public bool Equals(ObscuredString other) => other is not null && value == other.value;
        public override bool Equals(object obj) => obj is ObscuredString o && Equals(o);
        public override int GetHashCode() => value.GetHashCode();
        public int CompareTo(ObscuredString other) => string.CompareOrdinal(value, other?.value);
        public override string ToString() => value;
    }
}
