using System;
using System.IO;

using DorbeVex.Common;

namespace CalnoNo.Domain
{
    /// <summary>
    /// Файл (терминальный узел)
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("file:{Name}")]
    public class File : TerminalNode
    {
        /// <summary>
        /// -1 marks a size not yet measured.
        /// </summary>
        private long size;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Полное имя файла</param>
        public File(string name)
            : this(name, 0)
        {
            // A name-only file measures its size lazily on first read of Size.
            this.size = -1;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Полное имя файла</param>
        /// <param name="size">Размер</param>
        public File(string name, long size)
        {
            if (string.IsNullOrEmpty(name))
                throw InvalidObjectNameException.EmptyName("File");

			// Negative sizes are refused so that -1 stays reserved for "unknown".
			Guard.Against(size < 0).With<ArgumentException>("Size can't be negative");

            this.name = name;
            this.size = size;
        }
		
		/// <summary>
		/// Проверка сущетсвования фалйа на диске
		/// </summary>
		public override bool Exists() {
			return System.IO.File.Exists(Path);
		}

        /// <summary>
        /// Размер
        /// </summary>
        public override long Size
        {
            get {
                // If the file is missing, GetSize returns -1 again, so it is retried on every
                // read.
                if (size == -1)
                    size = GetSize();
                return size;
            }
        }

        /// <summary>
        /// Вычислить размер
        /// </summary>
        protected override long GetSize()
        {
            FileInfo info = null;
            try
            {
                info = new FileInfo(Path);
            }
            catch (PathTooLongException)
            {
                // An over-long path is logged and reported as size -1 instead of throwing.
                SysLog.Error("{0}", String.Format("Unable to get file length, path to long: {0}", Path));
            }
            if (info == null || !info.Exists)
                return -1;
            return info.Length;
        }

        /// <summary>
        /// Клонировать файл
        /// </summary>
        protected override Node Clone()
        {
            return new File(Name);
        }

        /// <summary>
        /// Перемещ по дереву
        /// </summary>
        /// <param name="visitor">Отслеживаемый узел</param>
        public override void Visit(INodeVisitor visitor)
        {
            visitor.VisitFile(this);
        }
    }
}
