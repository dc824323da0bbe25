// Stand-in for Unity.Collections' FixedString64Bytes: a short string value.
namespace Unity.Collections
{
    public struct FixedString64Bytes
    {
        private readonly string m_Value;

        public FixedString64Bytes(string value) => m_Value = value;

        public override string ToString() => m_Value ?? string.Empty;
    }
}
