// Stands in for CodeStage Anti-Cheat Toolkit: obscured value types kept XOR-ed with a per-value random key.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Storage { internal static class NamespaceMarker { } }
namespace CodeStage.AntiCheat.Detectors { internal static class NamespaceMarker { } }
namespace CodeStage.AntiCheat.Examples { internal static class NamespaceMarker { } }

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        public static int New() => System.Random.Shared.Next(1, int.MaxValue);
        public static int Bits(float f) => BitConverter.SingleToInt32Bits(f);
        public static float Float(int bits) => BitConverter.Int32BitsToSingle(bits);
    }

    // A default struct has key 0 and hidden 0, which decodes to the plain default value. Equality compares the
    // plain values, as two copies of one value hold different keys.
    [Serializable]
    public struct ObscuredInt
    {
        /// <summary>
        /// Only the XOR with a random key is done: unlike the toolkit, no fake copy of the value is
        /// kept and no cheating detector is told when the stored value is changed.
        /// </summary>
        private int key, hidden;
        private ObscuredInt(int value) { key = ObscuredKey.New(); hidden = value ^ key; }
        private int Plain => hidden ^ key;
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.Plain;
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.Plain + 1);
        public override bool Equals(object obj) => obj is ObscuredInt o && Plain == o.Plain;
        public override int GetHashCode() => Plain.GetHashCode();
        public int CompareTo(ObscuredInt other) => Plain.CompareTo(other.Plain);
        public override string ToString() => Plain.ToString();
    }

    [Serializable]
    public struct ObscuredFloat
    {
        private int key, hidden;
        private ObscuredFloat(float value) { key = ObscuredKey.New(); hidden = ObscuredKey.Bits(value) ^ key; }
        private float Plain => ObscuredKey.Float(hidden ^ key);
        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.Plain;
        public override bool Equals(object obj) => obj is ObscuredFloat o && Plain.Equals(o.Plain);
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain.ToString();
    }

    [Serializable]
    public struct ObscuredBool
    {
        private int key, hidden;
        private ObscuredBool(bool value) { key = ObscuredKey.New(); hidden = (value ? 1 : 0) ^ key; }
        private bool Plain => (hidden ^ key) != 0;
        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.Plain;
        public override bool Equals(object obj) => obj is ObscuredBool o && Plain == o.Plain;
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain.ToString();
    }

    // A class, as in the toolkit: a null reference (the default) reads as a null string.
    [Serializable]
    public sealed class ObscuredString
    {
        private readonly char key;
        private readonly char[] hidden;
        private ObscuredString(string value)
        {
            key = (char)System.Random.Shared.Next(1, char.MaxValue);
            hidden = new char[value.Length];
            for (int i = 0; i < value.Length; i++) hidden[i] = (char)(value[i] ^ key);
        }
        private string Plain
        {
            get
            {
                var c = new char[hidden.Length];
                for (int i = 0; i < c.Length; i++) c[i] = (char)(hidden[i] ^ key);
                return new string(c);
            }
        }
        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.Plain;
        public override bool Equals(object obj) => obj is ObscuredString o && Plain == o.Plain;
        public override int GetHashCode() => Plain.GetHashCode();
        public override string ToString() => Plain;
    }

    [Serializable]
    public struct ObscuredVector2
    {
        private int key, hx, hy;
        private ObscuredVector2(Vector2 v) { key = ObscuredKey.New(); hx = ObscuredKey.Bits(v.x) ^ key; hy = ObscuredKey.Bits(v.y) ^ key; }
        public float x => ObscuredKey.Float(hx ^ key);
        public float y => ObscuredKey.Float(hy ^ key);
        public static implicit operator ObscuredVector2(Vector2 value) => new ObscuredVector2(value);
        public static implicit operator Vector2(ObscuredVector2 value) => new Vector2(value.x, value.y);
        public override bool Equals(object obj) => obj is ObscuredVector2 o && (Vector2)this == (Vector2)o;
        public override int GetHashCode() => ((Vector2)this).GetHashCode();
    }

    [Serializable]
    public struct ObscuredVector3
    {
        private int key, hx, hy, hz;
        private ObscuredVector3(Vector3 v)
        {
            key = ObscuredKey.New();
            hx = ObscuredKey.Bits(v.x) ^ key; hy = ObscuredKey.Bits(v.y) ^ key; hz = ObscuredKey.Bits(v.z) ^ key;
        }
        public static implicit operator ObscuredVector3(Vector3 value) => new ObscuredVector3(value);
        public static implicit operator Vector3(ObscuredVector3 value) => new Vector3(ObscuredKey.Float(value.hx ^ value.key), ObscuredKey.Float(value.hy ^ value.key), ObscuredKey.Float(value.hz ^ value.key));
        public override bool Equals(object obj) => obj is ObscuredVector3 o && (Vector3)this == (Vector3)o;
        public override int GetHashCode() => ((Vector3)this).GetHashCode();
    }
}
