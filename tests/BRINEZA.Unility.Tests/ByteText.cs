namespace BRINEZA.Unility.Tests
{
    /// <summary>
    /// Builds reply texts the way a controller sends them: bytes as hex pairs in braces.
    /// </summary>
    internal static class ByteText
    {
        public static string Reply(IEnumerable<byte> bytes) =>
            "{" + string.Join(" ", bytes.Select(b => b.ToString("X2"))) + "}";

        public static byte[] Le(int value) => BitConverter.GetBytes(value);
    }
}
