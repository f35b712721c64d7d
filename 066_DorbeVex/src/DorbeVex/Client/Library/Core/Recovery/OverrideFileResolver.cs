using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Answers the restore's question for a file that already exists at the target by asking the
    /// user (<see cref="OverrideFileUtilities"/>) over the given form; an answer for all files
    /// holds for the rest of the run.
    /// </summary>
    public class OverrideFileResolver : VALSAFEN.Client.Core.Engines.Recovery.IOverrideFileResolver
    {
        private readonly OverrideFileUtilities _utilities;

        public OverrideFileResolver(Form parentForm)
        {
            _utilities = new OverrideFileUtilities { ParentForm = parentForm };
        }

        public VALSAFEN.Client.Core.Engines.Recovery.OverrideAction ResolveFileAction(string fileName)
        {
            switch (_utilities.OverrideFileCallback(fileName))
            {
                case OverrideAction.Override:
                    return VALSAFEN.Client.Core.Engines.Recovery.OverrideAction.Override;
                case OverrideAction.Skip:
                    return VALSAFEN.Client.Core.Engines.Recovery.OverrideAction.Skip;
                default:
                    return VALSAFEN.Client.Core.Engines.Recovery.OverrideAction.Cancel;
            }
        }
    }
}
