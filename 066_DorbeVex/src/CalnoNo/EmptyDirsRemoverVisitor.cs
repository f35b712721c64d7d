using CalnoNo.Domain;

namespace CalnoNo
{
	/// <summary>
	/// Посетитель, удаляющий из дерева каталоги в которых нет файлов
	/// </summary>
	public class EmptyDirsRemoverVisitor : INodeVisitor
	{
		/// <summary>
		/// Обработка Directory
		/// </summary>
		/// <param name="directory">Отслеживаемый каталог</param>
		void INodeVisitor.VisitDirectory(Node directory) {
			
			if (directory.ChildCount == 0) {
				directory.Delete(true);
			}
		}
		
		/// <summary>
		/// Обработка File
		/// </summary>
		void INodeVisitor.VisitFile(Node file) { }
	}
}
