using System.IO;

using VALSAFEN.SharedEverywhere;

using DorbeVex.Client.Library.Core.Jallero.I18N;






namespace DorbeVex.Client.Library.Core.Jallero
{
    /// <summary>
    /// Класс, который описывает USB устройство
    /// </summary>
    public class USBDriveInfo
    {
        private DriveInfo _driveInfo;
        private string _description;

        /// <summary>
        /// Описание USB диска
        /// </summary>
        public USBDriveInfo(DriveInfo driveInfo)
        {
            DriveInfo = driveInfo;
            Description = string.Format(Localization.UsbDriveType, DriveInfo.Name, DriveInfo.VolumeLabel, DriveInfo.TotalSize.BytesToGB());
        }

        /// <summary>
        /// Инфо о диске
        /// </summary>
        public DriveInfo DriveInfo
        {
            get { return _driveInfo; }
            private set { _driveInfo = value; }
        }

        /// <summary>
        /// Описание USB диска
        /// </summary>
        public string Description
        {
            get { return _description; }
            private set { _description = value; }
        }

        /// <summary>
        /// Получить информацию в формате cтроки
        /// </summary>
        /// <returns>Информация о диске в формате строки</returns>
        public override string ToString()
        {
            // Returns the description so the object can be shown directly in a list.
            return Description;
        }

    }
}
