using System.Collections.Generic;

using CalnoNo.Domain;

namespace CalnoNo
{
	/// <summary>
	/// Посетитель подсчитывающий количество файлов
	/// </summary>
	public class FilesCalculator : INodeVisitor
	{		
		readonly MediaFilter filter;
		readonly List<Node> files = new List<Node>();
		
		/// <summary>
		/// Конструктор класса
		/// </summary>
        /// <remarks>Без фильтра</remarks>
		public FilesCalculator() : this(null) { }
		
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="filter">Фильтр файлов</param>
		public FilesCalculator(MediaFilter filter) {
			this.filter = filter;
		}
		
		/// <summary>
		/// Обработка Directory
		/// </summary>
		/// <param name="directory">Отслеживаемый каталог</param>
		void INodeVisitor.VisitDirectory(Node directory) {
		}
		
		/// <summary>
		/// Обработка File
		/// </summary>
		void INodeVisitor.VisitFile(Node file) {
			
			if (filter == null) {
				files.Add(file);
				return;
			}
			
			if (filter.IsMatch(file))
				files.Add(file);			
		}
		
		/// <summary>
		/// Список фалов подходящий фильтру
		/// </summary>
		public Node[] Files {
			get { return files.ToArray(); }
		}
	}
}
