/*
 * Callbacks for walking DataUnit items; only the container callback returns a bool.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.Core.FileTree;

namespace DorbeVex.Client.Library.Core {
	public interface IDataUnitEnumerator {
		bool OnContainerUnit(DataUnit unit);

		void OnTerminalUnit(DataUnit unit);
	}
}
