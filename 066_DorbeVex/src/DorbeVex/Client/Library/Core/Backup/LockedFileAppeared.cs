/*
 * Exception whose message is just the path it was given.
 */
using System;

namespace DorbeVex.Client.Library.Core.Backup
{


    public class LockedFileAppeared : Exception
    {
        public LockedFileAppeared(string path) : base(path)
        {

        }
    }

}
