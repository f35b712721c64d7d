/*
 * A serializable pair of drive names. Both setters store the value upper-cased with invariant
 * culture, so "c:" reads back as "C:".
 */
using System;

namespace VALSAFEN.Client.Core.Settings
{
    [Serializable]
    public class DriveMapping
    {
        private string sourceDrive;
        private string destinationDrive;

        public string SourceDrive
        {
            get
            {
                return sourceDrive;
            }
            set
            {
                // A null value throws NullReferenceException here, because ToUpperInvariant is
                // called on it.
                sourceDrive = value.ToUpperInvariant();
            }
        }

        public string DestinationDrive
        {
            get
            {
                return destinationDrive;
            }
            set
            {
                destinationDrive = value.ToUpperInvariant();
            }
        }
    }
}
