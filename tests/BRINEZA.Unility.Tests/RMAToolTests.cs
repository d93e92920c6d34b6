namespace BRINEZA.Unility.Tests
{
    public class RMAToolTests
    {
        [Fact]
        public void ClearMemory_CollectsDroppedMemory_AndClearAllMemoryRuns()
        {
            // The block lives only on a thread that has ended, so no stack keeps it alive. Mono also
            // keeps it for any stale stack value that points inside it, so it stays at 100 KB: still
            // a large object, which only a full collection frees.
            WeakReference? block = null;
            var thread = new Thread(() => block = new WeakReference(new byte[100 * 1024]));
            thread.Start();
            thread.Join();

            RMATool.ClearMemory();

            Assert.False(block!.IsAlive);
            RMATool.ClearAllMemory();
        }
    }
}
