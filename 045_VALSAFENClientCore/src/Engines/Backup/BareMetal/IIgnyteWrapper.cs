/*
 * A disposable wrapper that exposes only its progress calculator.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Backup.BareMetal
{
    public interface IIgnyteWrapper: IDisposable
    {
        IIgnyteProgressCalculator ProgressCalculator { get; }
    }
}
