// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): plain values, no encryption.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        private int value;

        private ObscuredInt(int value) { this.value = value; }
        /// <summary>
        /// The key is ignored in this stub, unlike in Anti-Cheat Toolkit, where it becomes the
        /// crypto key for values obscured afterwards.
        /// </summary>
        public static void SetNewCryptoKey(int newKey) { }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }
        public override string ToString() { return value.ToString(); }
    }

    public struct ObscuredFloat
    {
        private float value;

        private ObscuredFloat(float value) { this.value = value; }
        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.value; }
        public override string ToString() { return value.ToString(); }
    }

    public struct ObscuredBool
    {
        private bool value;

        private ObscuredBool(bool value) { this.value = value; }
        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.value; }
        public override string ToString() { return value.ToString(); }
    }

    public sealed class ObscuredString
    {
        private readonly string value;

        private ObscuredString(string value) { this.value = value; }
        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value is null ? null : value.value; }
        public override string ToString() { return value; }
    }

    public static class ObscuredPrefs
    {
        public static string CryptoKey = "";
    }
}
