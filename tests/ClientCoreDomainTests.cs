using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALSAFEN.Client.Core.Domain.FileTree;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using Xunit;

namespace VALSAFEN.Tests
{
    // The path tree, the data-unit tree, events and helpers.
    public class ClientCoreDomainTests
    {
        // The file tree that recovery browsing builds: paths create their folders, and can be
        // found, walked and removed again.
        [Fact]
        public void TreeAddsFindsWalksAndRemovesPaths()
        {
            var tree = new Tree();
            var file = tree.AddFile(@"\PC\C:\Docs\a.txt");
            tree.AddFolder(@"\PC\C:\Empty");

            Assert.Equal(@"\PC\C:\Docs\a.txt", file.Path);
            Assert.Same(file, tree.Find(@"\PC\C:\Docs\a.txt"));
            Assert.Same(file, tree.AddFile(@"\PC\C:\Docs\a.txt"));
            Assert.Null(tree.Find(@"\PC\D:"));
            Assert.Equal(@"\PC\C:\Docs", tree.FindClosest(@"\PC\C:\Docs\missing\b.txt").Path);

            var collector = new PathCollector();
            tree.Root.Traverse(collector);
            Assert.Equal(new[] { @"\", @"\PC", @"\PC\C:", @"\PC\C:\Docs", @"\PC\C:\Empty" }, collector.Folders.OrderBy(p => p, StringComparer.Ordinal));
            Assert.Equal(new[] { @"\PC\C:\Docs\a.txt" }, collector.Files);

            Assert.True(tree.Remove(@"\PC\C:\Docs"));
            Assert.Null(tree.Find(@"\PC\C:\Docs\a.txt"));
            Assert.False(tree.Remove(@"\PC\C:\Docs"));
        }

        // A folder keeps files and folders apart: one name may be both, but not twice the same kind.
        [Fact]
        public void FolderHoldsFileAndFolderOfOneNameButNoDuplicate()
        {
            var root = new FolderDictNode(@"\", null);
            root.Add(new FileNode("x", root));
            root.Add(new FolderDictNode("x", root));

            Assert.False(root.GetFile("x").IsContainer);
            Assert.True(root.GetFolder("x").IsContainer);
            Assert.Throws<DuplicatedNameException>(() => root.Add(new FileNode("x", root)));

            var stranger = new FileNode("y", new FolderDictNode("other", null));
            Assert.Throws<ArgumentException>(() => root.Remove(stranger));
        }

        // The sorted folder lists names as the Finder does: case-insensitive first, then by case,
        // and a folder before a file of the same name.
        [Fact]
        public void SortedFolderOrdersLikeFinder()
        {
            var root = new FolderListNode(@"\", null);
            foreach (var node in new Node[] { new FileNode("b", root), new FileNode("a", root), new FileNode("B", root), new FolderListNode("b", root), new FileNode("C", root) })
                root.Add(node);

            Assert.Equal(new[] { "a", "B", "b", "b", "C" }, Enumerable.Range(0, root.NodesCount).Select(i => root.Get(i).Name));
            Assert.True(root.Get(2).IsContainer);
        }

        // The core's texts come from its embedded resources, with the placeholders the callers fill.
        [Fact]
        public void CoreTextsResolveWithTheirPlaceholders()
        {
            var text = string.Format(Resources.OnlineBackupSession_Name__0__for_folder___1__, "Online", @"C:\Docs");
            Assert.Contains("Online", text);
            Assert.Contains(@"C:\Docs", text);
            Assert.Contains("7", string.Format(Resources.MSSqlBackupPerformer_PurgePendingFolder_Couldn_t_complete_cleanup_for__0_1_2_EventMsg, "db", "x", 7));
        }
            // The event bus: one shared event per type, handlers reached with their payload, and a
        // subscriber's handlers gone once it unsubscribes.
        [Fact]
        public void EventBusDeliversToSubscribersUntilTheyUnsubscribe()
        {
            var bus = new EventBus();
            var listener = new Listener();
            Assert.Same(bus.Event<BytesUploaded>(), bus.Event(typeof(BytesUploaded)));

            bus.Event<BytesUploaded>().Subscribe(listener.OnBytes);
            bus.Event<InternetConnectionLost>().Subscribe(listener.OnLost);
            bus.Event<BytesUploaded>().Raise(42);
            bus.Event<InternetConnectionLost>().Raise();
            Assert.Equal(new List<long> { 42 }, listener.Bytes);
            Assert.Equal(1, listener.Lost);

            bus.Unsubscribe(listener);
            bus.Event<BytesUploaded>().Raise(7);
            bus.Event<InternetConnectionLost>().Raise();
            Assert.Equal(new List<long> { 42 }, listener.Bytes);
            Assert.Equal(1, listener.Lost);
        }

        // A lambda over a local has no owner but its subscription: it still runs after a collection.
        [Fact]
        public void EventBusKeepsALambdaOverALocal()
        {
            var bus = new EventBus();
            var bytes = new List<long>();
            SubscribeLambda(bus, bytes);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            bus.Event<BytesUploaded>().Raise(3);
            Assert.Equal(new List<long> { 3 }, bytes);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SubscribeLambda(EventBus bus, List<long> bytes) => bus.Event<BytesUploaded>().Subscribe(b => bytes.Add(b));

        // With a synchronization context, handlers are posted to it instead of running at once.
        [Fact]
        public void EventBusPostsToItsContext()
        {
            var context = new QueueContext();
            var bus = new EventBus(context);
            var listener = new Listener();
            bus.Event<BytesUploaded>().Subscribe(listener.OnBytes);

            bus.Event<BytesUploaded>().Raise(5);
            Assert.Empty(listener.Bytes);

            context.RunAll();
            Assert.Equal(new List<long> { 5 }, listener.Bytes);
        }

        private sealed class Listener
        {
            public readonly List<long> Bytes = new List<long>();
            public int Lost;
            public void OnBytes(long bytes) => Bytes.Add(bytes);
            public void OnLost() => Lost++;
        }

        private sealed class QueueContext : SynchronizationContext
        {
            private readonly Queue<Action> _posted = new Queue<Action>();
            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue(() => d(state));
            public void RunAll() { while (_posted.Count > 0) _posted.Dequeue()(); }
        }
    }
}
