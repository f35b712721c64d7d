namespace Rmb2.Interop.PublicTypes
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using InternalTypes;

    /// <summary>
    /// Third-party files added to the recovery media, and the media's volume label.
    /// </summary>
    public sealed class AddFileList : RmbObject
    {
        internal AddFileList(ADD_FILE_LIST_NativeCompatible nativeStructure)
        {
            VolumeLabel = nativeStructure.Volume_label;
            var files = InteropHelper.GetCharArrayValuesFromPointer(
                nativeStructure.Add_file_list, (int)nativeStructure.Add_file_list_size);
            // The native buffer holds paths separated by SplitChar.
            Files = InteropHelper.SplitArrayToList(files);
        }

        public string VolumeLabel { get; set; }

        public IEnumerable<string> Files { get; set; }

        public override void Save()
        {
            RmbEngine.SetAddFileList(this);
        }

        /// <summary>
        /// The file list goes in an HGlobal buffer, which the caller frees.
        /// </summary>
        internal ADD_FILE_LIST_NativeCompatible GetNativeCopy()
        {
            var files = InteropHelper.CombineListToArray(Files);
            var nativeStructure = new ADD_FILE_LIST_NativeCompatible
            {
                Volume_label = VolumeLabel,
                Add_file_list = Marshal.AllocHGlobal(Marshal.SystemDefaultCharSize * files.Length),
                Add_file_list_size = (uint)files.Length,
            };
            Marshal.Copy(files, 0, nativeStructure.Add_file_list, files.Length);
            return nativeStructure;
        }
    }
}
