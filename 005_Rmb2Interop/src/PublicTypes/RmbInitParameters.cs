using System;
using System.Linq;
using Rmb2.Interop.ErrorManager;
using Rmb2.Interop.InternalTypes;
using Rmb2.Interop.InternalTypes.NativeEnums;
using Rmb2.Interop.PublicTypes.InteropEnums;
using Rmb2.Interop.PublicTypes.NativeEnums;

namespace Rmb2.Interop.PublicTypes
{
    /// <summary>
    /// Class that contains various initial parameters for RMB Engine
    /// </summary>
    /// <remarks>
    /// Many functions in Rmb2 Core rely on that parameters
    /// </remarks>
    public class RmbInitParameters : RmbObject
    {
        /// <summary>
        /// Instantiates new instance of RmbInitParameters using a native structure
        /// as source
        /// </summary>
        /// <param name="nativeStructure">Native structure of type
        /// RMB_INIT_PARAMETERS_NativeCompatible</param>
        internal RmbInitParameters(RMB_INIT_PARAMETERS_NativeCompatible nativeStructure)
        {
            // GetCheckedValue throws an RmbException when the native platform value is not a
            // defined member of Platform, so an unknown value coming from the engine stops
            // construction here instead of producing an unnamed enum value.
            this.Platform = InteropHelper.GetCheckedValue<Platform>(nativeStructure.platform);
            // The native flag is a UInt32, and Convert.ToBoolean treats any non-zero value as
            // true.
            this.FindSourceImageManual = Convert.ToBoolean(nativeStructure.find_source_image_manual);
            // Assigning through the property setter runs CheckMaxLength, so a native string longer
            // than 261 characters makes the constructor throw.
            this.SourceImage = nativeStructure.source_image;
            this.ProductPath = nativeStructure.product_path;
            this.ProductPath2 = nativeStructure.product_path2;
            // TargetType, like Platform and SearchForWaik, goes through GetCheckedValue, so a
            // target type the managed enum does not define throws during construction.
            this.TargetType = InteropHelper.GetCheckedValue<TargetType>(nativeStructure.target_type);
            this.Target = nativeStructure.target;
            this.TargetName = nativeStructure.target_name;
            this.LogFile = nativeStructure.log_file;
            this.InstallDotNet = Convert.ToBoolean(nativeStructure.InstallDotNetParam);
            this.SearchForWaik = InteropHelper.GetCheckedValue<WaikSearchMode>(nativeStructure.SearchForWAIK);
            // LocaleWinpe and PathToWaikAdk use the single-argument check, which allows 260
            // characters; every other path here allows 261.
            this.LocaleWinpe = nativeStructure.LocaleWINPE;
            this.WinpeFilesPath = nativeStructure.winpe_files_path;
            this.SavedCustomConfigurationName = nativeStructure.SavedCustomConfigurationName;
            this.SavedCustomConfigurationPath = nativeStructure.SavedCustomConfigurationPath;
            this.PathToPxe = nativeStructure.pathToPXE;
            this.PathToWaikAdk = nativeStructure.pathToWAIK_ADK;
            // These four flags are copied as Boolean without conversion, so the native structure
            // declares them as Boolean rather than UInt32.
            this.CreateSecondVolume = nativeStructure.CreateSecondVolume;
            this.KeepLayout = nativeStructure.KeepLayout;
            this.RunFromStick = nativeStructure.RunFromStick;
            this.StickRootFiles = nativeStructure.StickRootFiles;
        }

        /// <summary>
        /// Build platforms that will be included to RMB Engine
        /// </summary>
        /// <remarks>
        /// <para>Several Platforms can be specified here</para>
        /// <para>You can use PLATFORM_ALL_X86 and PLATFORM_ALL_X64 constants
        /// to specify build for all available x86/x64 platforms</para>
        /// <para>Default value: PLATFORM_ALL_X86 | PLATFORM_ALL_X64</para>
        /// </remarks>
        public Platform Platform { get; set; }

        /// <summary>
        /// Do not locate appropriate files in the "rmb_source" path this
        /// instructs the Engine that you will call FindSourceImage and
        /// provide your own source paths to the function
        /// </summary>
        /// <remarks>
        /// <para>Default value: false</para>
        /// </remarks>
        public Boolean FindSourceImageManual { get; set; }

        /// <summary>
        /// Path to source image file
        /// </summary>
        /// <remarks>
        /// <para>Default value: null</para>
        /// </remarks>
        public String SourceImage
        {
            get { return this.sourceImage; }
            set
            {
                // Null passes this check, and only a length above 261 throws, so the limit is
                // checked in the setter rather than when the native structure is built.
                InteropHelper.CheckMaxLength(value, 261);
                this.sourceImage = value;
            }
        }
        private String sourceImage;

        /// <summary>
        /// Path to remote source directory on SMB share
        /// </summary>
        /// <remarks>
        /// <para>First RMB2 tries to find sources on your local computer,
        /// if it fails, it will use this value</para>
        /// <para>Default value: null</para>
        /// </remarks>
        public String ProductPath
        {
            get { return this.productPath; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.productPath = value;
            }
        }
        private String productPath;

        /// <summary>
        /// Path to second remote source directory on SMB share
        /// </summary>
        /// <remarks>
        /// <para>Default value: null</para>
        /// </remarks>
        public String ProductPath2
        {
            get { return this.productPath2; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.productPath2 = value;
            }
        }
        private String productPath2;

        /// <summary>
        /// Type of target for which RMB Engine is being building
        /// </summary>
        /// <remarks>
        /// <para>Default value: TARGET_UNKNOWN</para>
        /// </remarks>
        public TargetType TargetType { get; set; }

        /// <summary>
        /// Path to target root location
        /// </summary>
        /// <remarks>
        /// <para>For <see cref="TargetType"/> = TARGET_SOURCE this must
        /// point to the existing folder which will
        /// be used as target</para>
        /// <para>For <see cref="TargetType"/> = TARGET_ISO this must
        /// contain full path to file name</para>
        /// <para>Default value: null</para>
        /// </remarks>
        public String Target
        {
            get { return this.target; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.target = value;
            }
        }
        private String target;

        /// <summary>
        /// Destination for UDF/Source build
        /// </summary>
        /// <remarks>
        /// <para>For ISO build, this argument specifies the ISO file name</para>
        /// <para>Default value: null</para>
        /// </remarks>
        public String TargetName
        {
            get { return this.targetName; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.targetName = value;
            }
        }
        private String targetName;

        /// <summary>
        /// Log file name
        /// </summary>
        /// <remarks>
        /// <para>Default value: null</para>
        /// </remarks>
        public String LogFile
        {
            get { return this.logFile; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.logFile = value;
            }
        }
        private String logFile;

        /// <summary>
        /// Specifies whether to integrate .Net framework 4 for RMB boot condition to
        /// RMB Engine or not
        /// </summary>
        /// <remarks>
        /// <para>Default value: false</para>
        /// </remarks>
        public Boolean InstallDotNet { get; set; }

        /// <summary>
        /// WAIK search mode
        /// </summary>
        /// <remarks>
        /// <para>Default value: WAIK_AUTO</para>
        /// </remarks>
        public WaikSearchMode SearchForWaik { get; set; }

        /// <summary>
        /// WinPE Locale
        /// </summary>
        /// <remarks>
        /// <para>Default value: en-US</para>
        /// </remarks>
        public String LocaleWinpe
        {
            get { return this.localeWinpe; }
            set
            {
                // The one-argument overload applies a limit of 260, one less than the path
                // properties above.
                InteropHelper.CheckMaxLength(value);
                this.localeWinpe = value;
            }
        }
        private String localeWinpe;

        /// <summary>
        /// Path to local source directory containing instsrv.sys and srvany.exe files
        /// </summary>
        /// <remarks>
        /// <para>If Path is incorrectly specified, search in the
        /// corresponding "rmb_source" dir</para>
        /// </remarks>
        public String WinpeFilesPath
        {
            get { return this.winpeFilesPath; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.winpeFilesPath = value;
            }
        }
        private String winpeFilesPath;

        /// <summary>
        /// Custom configuration file name
        /// </summary>
        /// <remarks>
        /// <para>If specified, RMB Engine will try to find a file by this name
        /// in %ALLUSERSPROFILE%</para>
        /// <para>If Path is specified, Engine will load file to SavedCustomConfigurationName
        /// value and try to load it from specified path</para>
        /// </remarks>
        public String SavedCustomConfigurationName
        {
            get { return this.savedCustomConfigurationName; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.savedCustomConfigurationName = value;
            }
        }
        private String savedCustomConfigurationName;

        /// <summary>
        /// Path to custom configuration file
        /// </summary>
        /// <remarks>
        /// <para>If specified, RMB Engine will try to find a file by this name
        /// in %ALLUSERSPROFILE%</para>
        /// <para>If Path is specified, Engine will load file to SavedCustomConfigurationName
        /// value and try to load it from specified path</para>
        /// </remarks>
        public String SavedCustomConfigurationPath
        {
            get { return this.savedCustomConfigurationPath; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.savedCustomConfigurationPath = value;
            }
        }
        private String savedCustomConfigurationPath;

        /// <summary>
        /// Path to PXE root directory where the RMB boot condition will be located
        /// </summary>
        /// <remarks>
        /// <para>Used in <see cref="TargetType"/> = TARGET_PXE</para>
        /// </remarks>
        public String PathToPxe
        {
            get { return this.pathToPxe; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.pathToPxe = value;
            }
        }
        private String pathToPxe;

        /// <summary>
        /// Path to WAIK/ADK installation
        /// </summary>
        /// <remarks>
        /// <para>Normally RMB Engine tries to respect original locations
        /// and if WAIK/ADK is installed in new environment explicitly
        /// specify this parameter with location of WAIK/ADK installation</para>
        /// </remarks>
        public String PathToWaikAdk
        {
            get { return this.pathToWaikAdk; }
            set
            {
                // This uses the 260 limit, unlike the other path properties, which use 261.
                InteropHelper.CheckMaxLength(value);
                this.pathToWaikAdk = value;
            }
        }
        private String pathToWaikAdk;

        /// <summary>
        /// Boolean value that shows whether second UDF volume should
        /// be created or not
        /// </summary>
        public Boolean CreateSecondVolume { get; set; }

        /// <summary>
        /// Bool value that shows whether old layout for UDF images
        /// must be kept or not
        /// </summary>
        public Boolean KeepLayout { get; set; }

        /// <summary>
        /// Bool value that shows whether we need to create boot stick on the fly
        /// or not and boot from it
        /// </summary>
        public Boolean RunFromStick { get; set; }

        /// <summary>
        /// Directory from which we are to fetch root volume startup files
        /// </summary>
        public String StickRootFiles
        {
            get { return this.stickRootFiles; }
            set
            {
                InteropHelper.CheckMaxLength(value, 261);
                this.stickRootFiles = value;
            }
        }
        private String stickRootFiles;

        /// <summary>
        /// Saves values that this object holds to the RmbEngine
        /// </summary>
        public override void Save()
        {
            // Nothing is sent to the engine until Save is called, so property changes on this
            // object alone have no effect on the engine.
            RmbEngine.SetRmbInitParameters(this);
        }

        /// <summary>
        /// Returns this object as native structure of type RMB_INIT_PARAMETERS_NativeCompatible
        /// </summary>
        /// <returns></returns>
        internal RMB_INIT_PARAMETERS_NativeCompatible GetNativeCopy()
        {
            // The enum properties are cast straight to uint with no range check, so any value set
            // by a caller is passed through, whether or not it is a defined member.
            RMB_INIT_PARAMETERS_NativeCompatible copy
                = new RMB_INIT_PARAMETERS_NativeCompatible
                {
                    platform = (uint)this.Platform,
                    find_source_image_manual = Convert.ToUInt32(this.FindSourceImageManual),
                    source_image = this.SourceImage,
                    product_path = this.ProductPath,
                    product_path2 = this.ProductPath2,
                    target_type = (uint)this.TargetType,
                    target = this.Target,
                    target_name = this.TargetName,
                    log_file = this.LogFile,
                    InstallDotNetParam = Convert.ToUInt32(this.InstallDotNet),
                    SearchForWAIK = (uint)this.SearchForWaik,
                    LocaleWINPE = this.LocaleWinpe,
                    winpe_files_path = this.WinpeFilesPath,
                    SavedCustomConfigurationName = this.SavedCustomConfigurationName,
                    SavedCustomConfigurationPath = this.SavedCustomConfigurationPath,
                    pathToPXE = this.PathToPxe,
                    pathToWAIK_ADK = this.PathToWaikAdk,
                    CreateSecondVolume = this.CreateSecondVolume,
                    KeepLayout = this.KeepLayout,
                    RunFromStick = this.RunFromStick,
                    StickRootFiles = this.StickRootFiles
                };
            return copy;
        }
    }
}
