/*
 * Converts the WinPE driver lists between native character buffers and managed string lists. The
 * internal constructor reads both buffers from a native struct and splits each into strings;
 * GetNativeCopy joins the lists back and copies them into newly allocated unmanaged memory; Save
 * hands this object to RmbEngine's setter.
 */
namespace Rmb2.Interop.PublicTypes
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using InternalTypes;

    public sealed class WinPeInjectDriverParameters : RmbObject
    {
        internal WinPeInjectDriverParameters(WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible nativeStructure)
        {
            // The native size is taken as a character count and cast to int for InteropHelper.
            var storageList = InteropHelper.GetCharArrayValuesFromPointer(
                nativeStructure.Storage_driver_list, (int)nativeStructure.Storage_driver_list_size);
            this.StorageDriverList = InteropHelper.SplitArrayToList(storageList);
            var networkList = InteropHelper.GetCharArrayValuesFromPointer(
                nativeStructure.Network_driver_list, (int)nativeStructure.Network_driver_list_size);
            this.NetworkDriverList = InteropHelper.SplitArrayToList(networkList);
        }

        public IEnumerable<string> StorageDriverList { get; set; }

        public IEnumerable<string> NetworkDriverList { get; set; }

        public override void Save()
        {
            RmbEngine.SetWinPEinjectDriverParameters(this);
        }

        /// <summary>
        /// The returned struct owns two AllocHGlobal blocks, which whoever receives it must release
        /// with Marshal.FreeHGlobal after the native call. Sizes count characters, not bytes: a
        /// 10-character list allocates 20 bytes where SystemDefaultCharSize is 2.
        /// </summary>
        internal WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible GetNativeCopy()
        {
            var storageList = InteropHelper.CombineListToArray(this.StorageDriverList);
            var networkList = InteropHelper.CombineListToArray(this.NetworkDriverList);
            WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible nativeStructure =
                new WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible
                {
                    Network_driver_list = Marshal.AllocHGlobal(Marshal.SystemDefaultCharSize * networkList.Length),
                    Network_driver_list_size = (uint)networkList.Length,
                    Storage_driver_list = Marshal.AllocHGlobal(Marshal.SystemDefaultCharSize * storageList.Length),
                    Storage_driver_list_size = (uint)storageList.Length,
                };
            Marshal.Copy(storageList, 0, nativeStructure.Storage_driver_list, storageList.Length);
            Marshal.Copy(networkList, 0, nativeStructure.Network_driver_list, networkList.Length);
            return nativeStructure;
        }
    }
}
