/*
 * Callback that reports an exception raised while enumerating data units, together with the path
 * involved.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public delegate void DataUnitEnumerationExceptionHandler(string path, Exception e);
}
