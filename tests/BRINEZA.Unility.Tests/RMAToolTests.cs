using System.Runtime.CompilerServices;

namespace BRINEZA.Unility.Tests
{
    public class RMAToolTests
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static long AllocateAndDrop()
        {
            var block = new byte[64 * 1024 * 1024];
            block[block.Length - 1] = 1;
            return GC.GetTotalMemory(false);
        }

        [Fact]
        public void ClearMemory_CollectsDroppedMemory_AndClearAllMemoryRuns()
        {
            long withBlock = AllocateAndDrop();

            RMATool.ClearMemory();

            Assert.True(GC.GetTotalMemory(false) < withBlock - 32 * 1024 * 1024);
            RMATool.ClearAllMemory();
        }
    }
}
