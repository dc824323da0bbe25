// Stand-in for Unity.Collections' FixedString64Bytes: a short string value (up to 61 UTF-8 bytes).
namespace Unity.Collections
{
    public struct FixedString64Bytes
    {
        private readonly string m_Value;

        public FixedString64Bytes(string value)
        {
            if (System.Text.Encoding.UTF8.GetByteCount(value ?? "") > 61) throw new System.ArgumentException("The string is too long for FixedString64Bytes.");
            m_Value = value;
        }

        public override string ToString() => m_Value ?? string.Empty;
    }
}
