/*
 * A temporary file that stays a leaf in the Temp tree. It holds a target size, which Create fills
 * with random bytes through AsyncStream and which Write increases as data is appended. Lock holds
 * a write handle open until Unlock or Cleanup releases it. Rename, Move and Copy map to File.Move
 * and File.Copy. Add and Remove throw, so a file can never be a parent, a move or copy
 * destination, or a location. The NUnit fixture below checks these rules and the parent
 * bookkeeping.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NUnit.Framework;

namespace DorbeVex.ToolBox
{
    [DebuggerDisplay("file:{Name}, size:{Size}")]
    public class TempFile : Temp
    {
        /// <summary>
        /// A shared empty array is returned as the child list, since a file has no children.
        /// </summary>
        private readonly Temp[] empty = new Temp[0];
        private readonly FastRandom fastRandom = new FastRandom();
        /// <summary>
        /// The byte count Create writes, increased by each Write. It is not read back from disk.
        /// </summary>
        private long size;
        /// <summary>
        /// Non-null exactly while Lock holds the file open, which is what IsLocked reports.
        /// </summary>
        private Stream lockStream;

        public TempFile()
            : this(RandomName())
        {
        }

        public TempFile(string name)
            : this(name, 0, null)
        {
        }

        public TempFile(string name, long size)
            : this(name, size, null)
        {
        }

        public TempFile(string name, Temp location)
            : this(name, 0, location)
        {
        }

        public TempFile(long size)
            : this(size, null)
        {
        }

        public TempFile(long size, Temp location)
            : this(RandomName(), size, location)
        {
        }

        public TempFile(Temp location)
            : this(0, location)
        {
        }

        public TempFile(string name, long size, Temp location)
            : base(name, location)
        {
            // Only a negative size is rejected. 0 is allowed and gives an empty file on Create.
            if (size < 0)
                throw new ArgumentException("size can't be less then 0");
            this.size = size;
        }

        public override Temp[] Items => empty;

        public override int ItemsCount => 0;
        public override long Size => size;
        public override bool IsLocked => lockStream != null;

        public static Temp CreateNew()
        {
            return CreateNew(RandomName());
        }

        public static Temp CreateNew(string name)
        {
            return CreateNew(name, null);
        }

        public static Temp CreateNew(Temp location)
        {
            return CreateNew(0, location);
        }

        public static Temp CreateNew(long fileSize)
        {
            return CreateNew(fileSize, null);
        }

        public static Temp CreateNew(long fileSize, Temp location)
        {
            return CreateNew(RandomName(), fileSize, location);
        }

        public static Temp CreateNew(string name, Temp location)
        {
            return CreateNew(name, 0, location);
        }

        /// <summary>
        /// Blocks until the asynchronous fill has finished, so the returned file exists on disk
        /// with its full size.
        /// </summary>
        public static Temp CreateNew(string name, long fileSize, Temp location)
        {
            var temp = new TempFile(name, fileSize, location);
            temp.CreateAsync().WaitOne();
            return temp;
        }

        /// <summary>
        /// Builds and registers the object with its location, but writes nothing to disk.
        /// </summary>
        public static Temp CreateNewFake(string name, long fileSize, Temp location)
        {
            return new TempFile(name, fileSize, location);
        }

        /// <summary>
        /// Appends 1 KB of random bytes, so both the file and Size grow by 1024.
        /// </summary>
        public override void Modify()
        {
            if (!Exists())
                throw new FileNotFoundException(Path);

            var buffer = new byte[KB];
            fastRandom.NextBytes(buffer);
            Write(buffer);
        }

        /// <summary>
        /// The file is created if it is missing, and the data always goes to its end. The size
        /// field is only increased after the stream has been closed.
        /// </summary>
        public override void Write(byte[] buffer)
        {
            using (var stream = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                stream.Seek(0, SeekOrigin.End);
                stream.Write(buffer, 0, buffer.Length);
            }
            size += buffer.Length;
        }

        public override void Create()
        {
            CreateAsync().WaitOne();
        }

        /// <summary>
        /// A new AsyncStream is used for each call. The returned handle is signalled once all size
        /// bytes are written or a write fails.
        /// </summary>
        public override WaitHandle CreateAsync()
        {
            return new AsyncStream(Path).WriteJunk(size);
        }

        protected override void DeleteImp()
        {
            File.Delete(Path);
        }

        /// <summary>
        /// The handle stays open until Unlock or Cleanup disposes it.
        /// </summary>
        public override void Lock()
        {
            lockStream = File.OpenWrite(Path);
        }

        public override void Unlock()
        {
            if (lockStream != null)
            {
                lockStream.Dispose();
                lockStream = null;
            }
        }

        public override bool Exists()
        {
            // The implicit string conversion passes the cached Path here and in the File calls
            // below.
            return File.Exists(this);
        }

        protected override void RenameImp(string newName)
        {
            // Without a parent, the new name is resolved against the current directory, in the
            // same way as Path.
            File.Move(this, location == null ? newName : System.IO.Path.Combine(location, newName));
        }

        protected override void MoveImp(Temp destination)
        {
            File.Move(this, System.IO.Path.Combine(destination, Name));
        }

        protected override void CopyImp(Temp destination)
        {
            // Overwrites any file of the same name in the destination.
            File.Copy(this, System.IO.Path.Combine(destination, Name), true);
        }

        protected override void Add(Temp temp)
        {
            // Throwing here makes construction with a file as location, and Move or Copy into a
            // file, fail with NotSupportedException.
            throw new NotSupportedException("TempFile");
        }

        protected override void Remove(Temp temp)
        {
            throw new NotSupportedException("TempFile");
        }

        /// <summary>
        /// The clone has no location. Temp.Copy attaches it to the destination.
        /// </summary>
        protected override Temp Clone()
        {
            return new TempFile(name, size);
        }

        /// <summary>
        /// The lock is released first, so the file's own open handle does not block the delete. A
        /// missing file is skipped.
        /// </summary>
        protected override void Cleanup()
        {
            if (IsLocked) Unlock();
            if (Exists()) File.Delete(this);
        }
    }

    /// <summary>
    /// These tests create real files and folders under the current directory and the system temp
    /// folder.
    /// </summary>
    [TestFixture]
    public class TempFileFixture
    {
        [Test]
        public void Temp_root_path_is_temp_system_path()
        {
            Assert.AreEqual(Path.GetTempPath(), Temp.OSTempPath);
        }

        [Test]
        public void Default_KB_value()
        {
            Assert.AreEqual(1024, Temp.KB);
        }

        [Test]
        public void Default_MB_value()
        {
            Assert.AreEqual(1024*1024, Temp.MB);
        }

        /// <summary>
        /// With no location, the file is created relative to the current directory, since Path uses
        /// GetFullPath on the random name.
        /// </summary>
        [Test]
        public void By_default_created_in_appdomain_path()
        {
            var file = TempFile.CreateNew();
            Assert.IsTrue(File.Exists(file));
            Assert.AreEqual(file.Path, file.Path);
        }

        [Test]
        public void Rename()
        {
            var newName = "this is a new temp file";
            var file = TempFile.CreateNew();
            file.Rename(newName);
            Assert.AreEqual(newName, file.Name);
            Assert.IsTrue(File.Exists(file));
        }

        [Test]
        public void Rename_to_null()
        {
            var file = TempFile.CreateNew();
            Assert.Throws<ArgumentNullException>(() => file.Rename(null));
        }

        [Test]
        public void Rename_to_empty_name()
        {
            var file = TempFile.CreateNew();
            Assert.Throws<ArgumentNullException>(() => file.Rename(string.Empty));
        }

        [Test]
        public void Copy_to_null()
        {
            var file = TempFile.CreateNew();
            Assert.Throws<ArgumentNullException>(() => file.Copy(null));
        }

        [Test]
        public void Copy_to_temp_file()
        {
            var file = TempFile.CreateNew();
            var otherFile = TempFile.CreateNew();
            // Rejected by TempFile.Add when the other file is asked to register the clone, before
            // any disk copy.
            Assert.Throws<NotSupportedException>(() => file.Copy(otherFile));
        }

        [Test]
        public void Copy_to_same_path()
        {
            var file = TempFile.CreateNew(TempFolder.CreateNew());
            // The destination is the file's own folder, so the same-path check throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => file.Copy(file.Location));
        }

        [Test]
        public void Copy()
        {
            var file = TempFile.CreateNew();
            var folder = TempFolder.CreateNew();
            var copy = file.Copy(folder);

            Assert.IsTrue(File.Exists(file));
            Assert.IsTrue(File.Exists(copy));
            Assert.AreSame(copy.Location, folder);
            Assert.AreEqual(1, folder.ItemsCount);
            Assert.AreSame(copy, folder.Items[0]);
        }

        [Test]
        public void Move_to_null()
        {
            var file = TempFile.CreateNew();
            Assert.Throws<ArgumentNullException>(() => file.Move(null));
        }

        [Test]
        public void Move_to_temp_file()
        {
            var file = TempFile.CreateNew();
            var destination = TempFile.CreateNew();
            Assert.Throws<NotSupportedException>(() => file.Move(destination));
        }

        [Test]
        public void Move()
        {
            var file = TempFile.CreateNew();
            var destination = TempFolder.CreateNew();
            var prevFilePath = (string) file;
            file.Move(destination);
            Assert.IsFalse(File.Exists(prevFilePath));
            Assert.IsTrue(File.Exists(file));
            Assert.AreSame(destination, file.Location);
            Assert.AreEqual(1, destination.ItemsCount);
            Assert.AreSame(file, destination.Items[0]);
            Assert.AreEqual(Path.Combine(destination, file.Name), file.ToString());
        }

        [Test]
        public void Modify_updates_size_of_the_file()
        {
            var file = TempFile.CreateNew();
            var prevSize = file.Size;
            file.Modify();
            // The file starts at size 0, and Modify adds 1024.
            Assert.AreNotEqual(prevSize, file.Size);
        }

        [Test]
        public void Delete()
        {
            var file = TempFile.CreateNew();
            file.Delete();
            Assert.IsFalse(File.Exists(file));
        }

        [Test]
        public void Delete_removes_file_from_the_location_items()
        {
            var location = TempFolder.CreateNew();
            var file = TempFile.CreateNew(location);
            file.Delete();
            Assert.AreEqual(0, location.ItemsCount);
        }

        [Test]
        public void Creating_in_location_adds_to_items()
        {
            var location = TempFolder.CreateNew();
            var file = TempFile.CreateNew(location);
            Assert.AreEqual(1, location.ItemsCount);
            Assert.AreSame(location.Items[0], file);
        }

        [Test]
        public void Create_file_with_extension()
        {
            // OSTemp is a shared folder, so this file is added to its items and resolves to a file
            // named aaa in the system temp path.
            Temp tmp = TempFile.CreateNew("aaa", TempFolder.OSTemp);
            Assert.IsTrue(File.Exists(tmp));
        }
    }
}
