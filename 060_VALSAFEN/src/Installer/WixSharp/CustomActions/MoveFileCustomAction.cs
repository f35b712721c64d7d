/*
 * Moves files from source to destination paths as a deferred, impersonated action placed before
 * InstallFinalize, and is not run on removal. ApplyProperties turns each "source|destination"
 * string into an entry of _caData. RunInternal then walks the entries and moves each source that
 * exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;
using File = System.IO.File;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class MoveFileCustomAction : VALSAFENCustomAction
    {
        /// <summary>
        /// Keyed by source path, so each source appears once; the value is the destination path.
        /// </summary>
        private readonly Dictionary<string, string> _caData = new Dictionary<string, string>();

        public MoveFileCustomAction(Session session) : base(session)
        {
        }

        protected override void RunInternal()
        {
            LogValue("File(s) count", _caData.Count);
            // Each move has its own try, so a failure such as an existing destination is logged
            // and the loop goes on with the next entry.
            foreach (var caDatum in _caData)
                try
                {
                    if (File.Exists(caDatum.Key))
                    {
                        Session.Log($"Moving {caDatum.Key} to {caDatum.Value}");
                        File.Move(caDatum.Key, caDatum.Value);
                    }
                    else
                    {
                        Session.Log($"{caDatum.Key} was not found, skipping...");
                    }
                }
                catch (Exception ex)
                {
                    Session.Log($"Error on moving file: {ex.Message}");
                }
        }

        protected override void ApplyProperties(params string[] properties)
        {
            foreach (string mapping in properties)
            {
                // Doubled backslashes are collapsed before splitting, so
                // "C:\\Old\\a.cfg|C:\\New\\a.cfg" gives source C:\Old\a.cfg and destination
                // C:\New\a.cfg. A string with no '|' throws on mp[1], and a repeated source throws
                // in Add; both end the action with Failure.
                string[] mp = mapping.Replace(@"\\", @"\").Split('|');
                _caData.Add(mp[0], mp[1]);
            }
        }

        [CustomAction]
        public static ActionResult MoveFile(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new MoveFileCustomAction(session);
                ca.Run();
                LogMethodDone(session);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                LogMethodError(session, ex);
                return ActionResult.Failure;
            }
        }

        public static ManagedAction Create()
        {
            var action = new ManagedAction(MoveFile, Return.ignore,
                When.Before, Step.InstallFinalize, Condition.NOT_BeingRemoved, Sequence.InstallExecuteSequence)
            {
                SequenceNumber = 5797,
                Execute = Execute.deferred,
                Impersonate = true,
                Id = nameof(MoveFile)
            };
            return action;
        }
    }
}
