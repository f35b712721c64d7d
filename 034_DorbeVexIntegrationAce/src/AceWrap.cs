/*
 * Wraps a native ACE archive library: CallAceInitDll fills DllData with buffer sizes, a temp
 * directory, an unmanaged comment buffer and four callback delegates, copies it into unmanaged
 * memory and calls ACEInitDll. If that call fails, it calls AceDone to release the memory. While
 * the library works it calls back into InfoProc, ErrorProc, RequestProc and StateProc with a raw
 * pointer. Each of these reads the shared global layout first, then rereads the same pointer as
 * the larger struct named by StructureType and dispatches on Code or Operation. Error handlers log
 * a localized message through SysLog and return a response code, request handlers pass a message
 * to UserPrompt, and state handlers raise Progress. CallAceExtract and CallAceAdd fill parameter
 * structs, call the extract and add functions, and turn the integer result into a bool. They
 * should only be called after CallAceInitDll, because SetCommentBuf writes into the buffer it
 * allocates.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DorbeVex.Integration.Ace
{
  #region Public Classes
  public class AceWrap
  {
    #region Public Constants
    /// <summary>
    /// Sizes both the unmanaged block allocated in CallAceInitDll and the ByValTStr field of
    /// CommentStrHelperStruc. With the default Ansi charset that field is 32768 bytes, so the
    /// marshaled string fills the block exactly. Comment.BufSize is set separately to 32 * 1024,
    /// which must stay equal to this value.
    /// </summary>
    public const int COMMENTBUFSIZE = 32768;  // allocates 32KB for comments

    #endregion

    #region Private Constants
    /// <summary>
    /// Response code a callback returns to let the native operation go on; StateProc,
    /// HandleStateStartFile and InfoProc end with 0.
    /// </summary>
    private const int ACE_CONTINUE = 0;
    /// <summary>
    /// Has the same value as ACE_CONTINUE, so any handler that returns either one sends 0 to the
    /// native library.
    /// </summary>
    private const int ACE_SKIP = 0;
    /// <summary>
    /// Returned for codes no case recognizes, for unknown StructureType values in ErrorProc and
    /// RequestProc, and by HandleRequestGlobal.
    /// </summary>
    private const int ACE_EXIT = 2;

    #endregion

    #region Public Fields
    /// <summary>
    /// Managed copy of the init struct; CallAceInitDll fills it before marshaling, and
    /// SetCommentBuf and AceDone later read Comment.Buf from it, so the buffer pointer must not be
    /// overwritten between init and AceDone.
    /// </summary>
    public UnAceFnc.sACEInitDllStruc DllData;
    /// <summary>
    /// Unmanaged block sized by Marshal.SizeOf(DllData) that receives the marshaled copy of DllData
    /// and is handed to ACEInitDll; changes made to DllData after the copy do not reach this block.
    /// </summary>
    public IntPtr DllDataPtr;

    #endregion

    #region Public Events

    /// <summary>
    /// Raised when progress is made.
    /// </summary>
    public event Action<long, long> Progress;

    #endregion

    #region Protected Methods
    /// <summary>
    /// Reports progress as (done, total): HandleStateStartFile passes compressed size and size,
    /// while StateProc passes the processed size and full size of the current file.
    /// </summary>
    protected void OnProgress(long value, long total)
    {
      // Copies the delegate to a local first, so a handler removed by another thread between the
      // null check and the call cannot cause a null invocation.
      var temp = Progress;
      if (temp != null)
        temp(value, total);
    }
    #endregion

    /// <summary>
    /// Copies comment into dll buffer.
    /// </summary>
    public void SetCommentBuf(string CommentStr)
    {
      // CommentStr is limited to 32CB
      CommentStrHelperStruc CommentStrHelper = new CommentStrHelperStruc();
      // Wrapping the string in a struct lets StructureToPtr write it inline as a fixed-length ANSI
      // field instead of as a pointer.
      CommentStrHelper.Str = CommentStr;
      // Writes the string into the block at Comment.Buf, which must already exist from
      // CallAceInitDll and not yet be freed by AceDone. The ByValTStr field cuts a longer string
      // to fit and keeps a terminator. fDeleteOld is false because the field is inline and owns no
      // separate memory.
      Marshal.StructureToPtr(CommentStrHelper, DllData.GlobalData.Comment.Buf, false);
    }

    /// <summary>
    /// Frees memory of the dll buffer after use.
    /// </summary>
    public void AceDone()
    {
      // Releases the comment buffer allocated with AllocHGlobal in CallAceInitDll; SetCommentBuf
      // must not run after this unless init runs again.
      Marshal.FreeHGlobal(DllData.GlobalData.Comment.Buf);
      // DestroyStructure releases the memory owned by the marshaled fields inside the block at
      // DllDataPtr, such as strings copied there by StructureToPtr.
      Marshal.DestroyStructure(DllDataPtr, typeof(UnAceFnc.sACEInitDllStruc));
    }

    /// <summary>
    /// Writes function call into DLLInterface log, if enabled.
    /// </summary>
    public void OutFunctionCall(string Function)
    {
    }

    /// <summary>
    /// When Function succeded the function returns true. Otherwise false.
    /// </summary>
    public bool OutFunctionResult(string Function, int Result)
    {
      // success (ACE_OK = 0)
      return Result == 0;
    }

    /// <summary>
    /// The user prompt function issues a user question and flushes all user input.
    /// </summary>
    public int UserPrompt(string PromptStr, bool IsRequest)
    {
      // Returns 0 for every prompt; HandleErrorArchive and the three request handlers pass this
      // value straight back as their response to the native library.
      return 0;
    }

    /// <summary>
    /// Determines whether the file exists.
    /// </summary>
    /// <param name="FileName">The current working directory + filename</param>
    public bool FileExists(string FileName)
    {
      // The FileInfo constructor throws on a null path or on a path with invalid characters.
      FileInfo info = new FileInfo(FileName);
      // Exists is true only for an existing file; it is false for a directory of that name and for
      // a path that cannot be accessed.
      return info.Exists;
    }
    #region Event Handling
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackGlobalStruc

    /* ACE Info Callback Procedure */
    public int InfoProc(IntPtr Info)
    {
      // Reads the global layout, and a larger layout only when StructureType names it (1 archive,
      // 3 real file, as in ErrorProc). Only Global.Code decides the outcome.
      sACECallbackGlobalStruc Global = (sACECallbackGlobalStruc)Marshal.PtrToStructure(Info, typeof(sACECallbackGlobalStruc));
      sACECallbackArchiveStruc Archive = Global.StructureType == 1 ? (sACECallbackArchiveStruc)Marshal.PtrToStructure(Info, typeof(sACECallbackArchiveStruc)) : new sACECallbackArchiveStruc();
      sACECallbackRealFileStruc RealFile = Global.StructureType == 3 ? (sACECallbackRealFileStruc)Marshal.PtrToStructure(Info, typeof(sACECallbackRealFileStruc)) : new sACECallbackRealFileStruc();
      // The copy layout is read for every call, whatever StructureType says.
      sACECallbackCopyStruc Copy = (sACECallbackCopyStruc)Marshal.PtrToStructure(Info, typeof(sACECallbackCopyStruc));

      // Every case listed here only breaks, so all codes, listed or not, end in the same return 0;
      // the case labels are built digit by digit, e.g. (1*16+1)*16+13 = 17*16+13 = 285 = 0x11D.
      switch (Global.Code)
      {
        case (1 * 16 + 0) * 16 + 0:  //0x100;
          break;
        case (1 * 16 + 1) * 16 + 0:  //0x110;
          break;
        case (1 * 16 + 1) * 16 + 1:  //0x111;
          break;
        case (1 * 16 + 1) * 16 + 2:  //0x112;
          break;
        case (1 * 16 + 1) * 16 + 3:  //0x113;
          break;
        case (1 * 16 + 1) * 16 + 4:  //0x114;
          break;
        case (1 * 16 + 1) * 16 + 5:  //0x115;
          break;
        case (1 * 16 + 1) * 16 + 6:  //0x116;
          break;
        case (1 * 16 + 1) * 16 + 7:  //0x117;
          break;
        case (1 * 16 + 1) * 16 + 8:  //0x118;
          break;
        case (1 * 16 + 1) * 16 + 9:  //0x119;
          break;
        case (1 * 16 + 1) * 16 + 10:  //0x11A;
          break;
        case (1 * 16 + 1) * 16 + 11:  //0x11B;
          break;
        case (1 * 16 + 1) * 16 + 12:  //0x11C;
          break;
        case (1 * 16 + 1) * 16 + 13:  //0x11D;
          break;
        case (1 * 16 + 4) * 16 + 0:  //0x140;
          break;
      }
      return 0;   // continue decompression/add/etc.
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackGlobalStruc

    /* ACE Error Callback Procedure */

    //////////////////////////////////////////////////////////////////////////////
    public int HandleErrorGlobal(sACECallbackGlobalStruc Global)
    {
      String Msg;
      int Resp;

      // Case labels are built from hex digits: (2*16+0)*16+6 = 512 + 6 = 518 = 0x206.
      switch (Global.Code)
      {
        case (2 * 16 + 0) * 16 + 0:  //0x200; /* insufficient memory */
          Msg = ItemTokens.ErrorInsufficientMemory.ToResourceString();
          Resp = ACE_SKIP;
          break;
        case (2 * 16 + 0) * 16 + 6:  //0x206; /* could not init ACE.DLL */
          Msg = ItemTokens.ErrorCouldNotInitializeAce.ToResourceString();
          Resp = ACE_SKIP;
          break;
        // Any global error code other than these two ends the operation with ACE_EXIT.
        default:
          Msg = ItemTokens.ErrorUnknown.ToResourceString();
          Resp = ACE_EXIT;
          break;
      }

      // Every branch is logged with the same Error prefix before the response is returned.
      SysLog.Info(ItemTokens.Error.ToResourceString() + Msg);

      return Resp;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackArchiveStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleErrorArchive(sACECallbackArchiveStruc Archive)
    {
      String Msg;
      int Resp;
      // Reads the global data block that the callback struct points to in native memory; both this
      // pointer and the ArchiveData pointer must be valid when the callback arrives.
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(Archive.GlobalData, typeof(sACEGlobalDataStruc));
      // The archive data block supplies ArchiveName, which most of the messages below embed.
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(Archive.ArchiveData, typeof(sACEArchiveDataStruc));

      string ArchiveName = ArchiveData.ArchiveName;
      // The response starts as ACE_SKIP for every listed code; only the default branch changes it
      // to ACE_EXIT.
      Resp = ACE_SKIP;
      bool flPrompt = false;

      // Cases are not in numeric order; for example (2*16+2)*16+3 = 34*16+3 = 547 = 0x223, the
      // only code that asks the user.
      switch (Archive.Code)
      {
        case (2 * 16 + 2) * 16 + 2:  //0x222;
          Msg = ItemTokens.ErrorMainComment.ToResourceString() + ArchiveName + ItemTokens.ErrorMainCommentTooLargeMaxBytes.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 6:  //0x226;
          Msg = ItemTokens.ErrorArchive.ToResourceString() + ArchiveName + ItemTokens.ErrorBusyCannotOpen.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 8:  //0x228;
          Msg = ItemTokens.ErrorNTooBig.ToResourceString() + ArchiveName;
          break;
        case (2 * 16 + 2) * 16 + 12:  //0x22C;
          Msg = ItemTokens.ErrorUnable.ToResourceString() + ArchiveName + ItemTokens.ErrorArchiveBusyCannotOpen.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 14:  //0x22E;
          Msg = ItemTokens.ErrorArchiveRemovable.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 15:  //0x22F;
          Msg = ItemTokens.ErrorArchiveDamaged.ToResourceString();
          break;
        case (2 * 16 + 3) * 16 + 1:  //0x231;
          Msg = ItemTokens.ErrorUnSupportedArchiveVersion.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 0:  //0x220;
          Msg = ItemTokens.ErrorArchivePathDoesNotExist.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 1:  //0x221;
          Msg = ItemTokens.ErrorNotFindArchive.ToResourceString() + ArchiveName + ItemTokens.InNonAvailableLocation.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 3:  //0x223;
          Msg = ItemTokens.ErrorArchiveTooOld.ToResourceString() + ArchiveName + ItemTokens.ReasonTooOld.ToResourceString();
          // Marks this code for the prompt path below instead of the log path.
          flPrompt = true;
          break;
        case (2 * 16 + 2) * 16 + 4:  //0x224;
          Msg = ArchiveName + ItemTokens.ErrorNotAnAceArchive.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 5:  //0x225;
          Msg = ItemTokens.ErrorReadingArchiveFile.ToResourceString() + ArchiveName + ItemTokens.WaiteRequestedGot.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 7:  //0x227;
          Msg = ItemTokens.ErrorArchive.ToResourceString() + ArchiveName + ItemTokens.ErrorDoesNotExists.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 9:  //0x229;
          Msg = ItemTokens.ErrorNotCreateArchive.ToResourceString() + ArchiveName;
          break;
        case (2 * 16 + 2) * 16 + 10:  //0x22A;
          Msg = ItemTokens.ErrorUnable.ToResourceString() + ArchiveName + ItemTokens.ErrorFileWritingError.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 11:  //0x22B;
          Msg = ItemTokens.ErrorRecoveryRecordOfArchive.ToResourceString();
          break;
        case (2 * 16 + 2) * 16 + 13:  //0x22D;
          Msg = ItemTokens.ErrorViewSacViewGlobalStrucInvalid.ToResourceString();
          break;
        case (2 * 16 + 3) * 16 + 0:  //0x230;
          Msg = ItemTokens.ErrorArchiveCorruptedMaybeUnaligned.ToResourceString();
          break;
        default:
          Msg = ItemTokens.ErrorUnknown.ToResourceString();
          Resp = ACE_EXIT;
          break;
      }

      if (flPrompt)
      {
        // For the prompt case the UserPrompt result becomes the response, and nothing is written
        // to SysLog.
        return UserPrompt(Msg, false);
      }

      // All other archive errors, including unknown ones, are logged with the Error prefix.
      SysLog.Info(ItemTokens.Error.ToResourceString() + Msg);

      return Resp;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackArchivedFileStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleErrorArchivedFile(sACECallbackArchivedFileStruc ArchivedFile)
    {
      String Msg;
      int Resp;
      // Dereferences the three data pointers carried by the archived-file callback struct; only
      // FileData is used for the messages.
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(ArchivedFile.GlobalData, typeof(sACEGlobalDataStruc));
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(ArchivedFile.ArchiveData, typeof(sACEArchiveDataStruc));
      sACEFileDataStruc FileData = (sACEFileDataStruc)Marshal.PtrToStructure(ArchivedFile.FileData, typeof(sACEFileDataStruc));

      // SourceFileName from the file data block names the file in most of the messages below.
      string SourceFileName = FileData.SourceFileName;
      // Every listed code answers ACE_SKIP; only an unlisted code switches to ACE_EXIT in the
      // default branch.
      Resp = ACE_SKIP;

      // Codes run 0x240 to 0x24C, e.g. (2*16+4)*16+10 = 36*16+10 = 586 = 0x24A; 0x241 has no case
      // and takes the default.
      switch (ArchivedFile.Code)
      {
        case (2 * 16 + 4) * 16 + 0:  //0x240;
          Msg = ItemTokens.ErrorFile.ToResourceString() + SourceFileName + ItemTokens.ErrorDidNotCreateSubDirectory.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 4:  //0x244;
          Msg = ItemTokens.ErrorAlreadyExists.ToResourceString() + SourceFileName;
          break;
        case (2 * 16 + 4) * 16 + 6:  //0x246;
          Msg = ItemTokens.ErrorSourceFile.ToResourceString() + SourceFileName + ItemTokens.ErrorDoesNotExists.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 10:  //0x24A;
          Msg = ItemTokens.ErrorBusyCannotOpen.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 11:  //0x24B;
          Msg = ItemTokens.ErrorCouldNotRead.ToResourceString() + SourceFileName;
          break;
        case (2 * 16 + 4) * 16 + 12:  //0x24C;
          Msg = ItemTokens.ErrorFile.ToResourceString() + SourceFileName + ItemTokens.ErrorFileWritingError.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 2:  //0x242;
          Msg = ItemTokens.ErrorFile.ToResourceString() + SourceFileName + ItemTokens.ErrorAlreadyExists.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 3:  //0x243;
          Msg = ItemTokens.ErrorCouldNotCreateFile.ToResourceString() + SourceFileName;
          break;
        case (2 * 16 + 4) * 16 + 5:  //0x245;
          Msg = ItemTokens.ErrorSourceFile.ToResourceString() + SourceFileName + ItemTokens.ErrorBusyCannotOpen.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 7:  //0x247;
          Msg = ItemTokens.ErrorFile.ToResourceString() + SourceFileName + ItemTokens.ErrorDrive.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 8:  //0x248;
          Msg = ItemTokens.Error.ToResourceString() + SourceFileName + ItemTokens.ErrorFileIsRemovable.ToResourceString();
          break;
        case (2 * 16 + 4) * 16 + 9:  //0x249;
          Msg = ItemTokens.ErrorFileIsNotPasswordProtected.ToResourceString();
          break;
        default:
          Msg = ItemTokens.ErrorUnknown.ToResourceString();
          Resp = ACE_EXIT;
          break;
      }

      // Every branch, unknown codes included, is logged before the response is returned.
      SysLog.Info(ItemTokens.Error.ToResourceString() + Msg);

      return Resp;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackRealFileStruc

    //////////////////////////////////////////////////////////////////////////////
    public static int HandleErrorRealFile(sACECallbackRealFileStruc ErrorRealFile)
    {
      String Msg;
      int Resp;
      // This handler is static, so it touches no instance state; ErrorProc calls it the same way
      // as the instance handlers.
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(ErrorRealFile.GlobalData, typeof(sACEGlobalDataStruc));
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(ErrorRealFile.ArchiveData, typeof(sACEArchiveDataStruc));

      // Only 0x260 (38*16 = 608) is recognized here; any other code is logged as unknown and
      // answered with ACE_EXIT.
      switch (ErrorRealFile.Code)
      {
        case (2 * 16 + 6) * 16 + 0:  //0x260; /* could not create file */
          Msg = ItemTokens.ErrorCouldNotCreateFile.ToResourceString();
          Resp = ACE_SKIP;
          break;
        default:
          Msg = ItemTokens.ErrorUnknown.ToResourceString();
          Resp = ACE_EXIT;
          break;
      }

      SysLog.Info(ItemTokens.Error.ToResourceString() + Msg);

      return Resp;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackSpaceStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleErrorSpace(ref sACECallbackSpaceStruc ErrorSpace)
    {
      String Msg;
      int Resp;

      // The two known codes differ only in which resource string is written into Directory: 0x270
      // uses System and 0x271 uses Current.
      switch (ErrorSpace.Code)
      {
        case (2 * 16 + 7) * 16 + 0:  //0x270;
          // Assigning Directory changes the caller's struct through the ref parameter; ErrorProc
          // then copies it back to native memory so the library sees the new value.
          ErrorSpace.Directory = ItemTokens.System.ToResourceString();
          Msg = ItemTokens.ErrorInsufficientSpaceOnDrive.ToResourceString() + ErrorSpace.Directory + ItemTokens.ErrorDrive.ToResourceString();
          Resp = ACE_SKIP;
          break;
        case (2 * 16 + 7) * 16 + 1:  //0x271;
          ErrorSpace.Directory = ItemTokens.Current.ToResourceString();
          Msg = ItemTokens.ErrorInsufficientSpaceOnDrive.ToResourceString() + ErrorSpace.Directory + ItemTokens.ErrorDrive.ToResourceString();
          Resp = ACE_SKIP;
          break;
        default:
          Msg = ItemTokens.ErrorUnknown.ToResourceString();
          Resp = ACE_EXIT;
          break;
      }

      SysLog.Info(ItemTokens.Error.ToResourceString() + Msg);

      return Resp;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackSFXFileStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleErrorSFXFile(sACECallbackSFXFileStruc ErrorSFXFile)
    {
      String Msg;
      int Resp;

      switch (ErrorSFXFile.Code)
      {
        case (2 * 16 + 8) * 16 + 0:  //0x280; /* file does not exists */
          // SFXFileName comes directly from the callback struct; no data pointer is dereferenced
          // here.
          Msg = ItemTokens.ErrorFileDoesNotExist.ToResourceString() + ErrorSFXFile.SFXFileName;
          Resp = ACE_SKIP;
          break;
        default:
          Msg = ItemTokens.ErrorUnknown.ToResourceString();
          Resp = ACE_EXIT;
          break;
      }

      SysLog.Info(ItemTokens.Error.ToResourceString() + Msg);

      return Resp;
    }
    /* ACE Error Callback Procedure */
    //////////////////////////////////////////////////////////////////////////////
    public int ErrorProc(IntPtr Error)
    {
      // Starts at 0, but every branch of the switch below assigns it before it is returned.
      int Resp = 0;
      // Reads only the shared leading layout to learn StructureType; the full struct for that type
      // is read in the matching case.
      sACECallbackGlobalStruc Global = (sACECallbackGlobalStruc)Marshal.PtrToStructure(Error, typeof(sACECallbackGlobalStruc));

      // Structure types 0 to 5 each map to one HandleError method; type 4 is the only one whose
      // struct is written back.
      switch (Global.StructureType)
      {
        case 0:  //ACE_GLOBAL_STRUCTURE:
          Resp = HandleErrorGlobal(Global);
          break;
        case 1:  //ACE_ARCHIVE_STRUCTURE:
          sACECallbackArchiveStruc Archive = (sACECallbackArchiveStruc)Marshal.PtrToStructure(Error, typeof(sACECallbackArchiveStruc));
          Resp = HandleErrorArchive(Archive);
          break;
        case 2:  //ACE_ARCHIVED_FILE_STRUCTURE:
          sACECallbackArchivedFileStruc ArchivedFile = (sACECallbackArchivedFileStruc)Marshal.PtrToStructure(Error, typeof(sACECallbackArchivedFileStruc));
          Resp = HandleErrorArchivedFile(ArchivedFile);
          break;
        case 3:  //ACE_REAL_FILE:
          sACECallbackRealFileStruc RealFile = (sACECallbackRealFileStruc)Marshal.PtrToStructure(Error, typeof(sACECallbackRealFileStruc));
          Resp = HandleErrorRealFile(RealFile);
          break;
        case 4:  //ACE_SPACE_STRUCTURE:
          sACECallbackSpaceStruc Space = (sACECallbackSpaceStruc)Marshal.PtrToStructure(Error, typeof(sACECallbackSpaceStruc));
          Resp = HandleErrorSpace(ref Space);
          // Copies the Space struct, possibly changed by HandleErrorSpace, back over the native
          // memory at Error; fDeleteOld is false, so the old marshaled field contents are not
          // released first.
          Marshal.StructureToPtr(Space, Error, false);
          break;
        case 5:  //ACE_SFX_FILE_STRUCTURE:
          sACECallbackSFXFileStruc SFXFile = (sACECallbackSFXFileStruc)Marshal.PtrToStructure(Error, typeof(sACECallbackSFXFileStruc));
          Resp = HandleErrorSFXFile(SFXFile);
          break;
        // Any StructureType outside 0 to 5 ends the operation with ACE_EXIT without logging.
        default:
          Resp = ACE_EXIT;
          break;
      }
      return Resp;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackGlobalStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleRequestGlobal(sACECallbackGlobalStruc Request)
    {
      // The global data is read but not needed; every global request is logged as unknown and
      // answered with ACE_EXIT.
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(Request.GlobalData, typeof(sACEGlobalDataStruc));
      SysLog.Info(ItemTokens.RequestUnknown.ToResourceString());
      return ACE_EXIT;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackArchiveStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleRequestArchive(sACECallbackArchiveStruc Request)
    {
      string Msg = string.Empty;
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(Request.GlobalData, typeof(sACEGlobalDataStruc));
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(Request.ArchiveData, typeof(sACEArchiveDataStruc));

      // Codes 0x320 to 0x322 become a message for UserPrompt, e.g. (3*16+2)*16+2 = 50*16+2 = 802 =
      // 0x322.
      switch (Request.Code)
      {
        case (3 * 16 + 2) * 16 + 1:  //0x321; /* ACE_ARCHIVE_CHANGEVOLUEST_MODE */
          Msg = ItemTokens.RequestArchive.ToResourceString() + ArchiveData.ArchiveName;
          break;
        case (3 * 16 + 2) * 16 + 0:  //0x320; /* ACE_ARCHIVE_NEXT_VOLUME_REIQUEST */
          Msg = ItemTokens.RequestArchiveNextVolume.ToResourceString();
          break;
        case (3 * 16 + 2) * 16 + 2:  //0x322; /* ACE_ARCHIVE_KEY_ORACLE */
          Msg = ItemTokens.RequestArchiveKeyOracle.ToResourceString() + ArchiveData.ArchiveName + " ?";
          break;
        default:
          SysLog.Info(ItemTokens.RequestUnknown.ToResourceString());
          // Unknown request codes return here, so UserPrompt is never called for them.
          return ACE_EXIT;
      }
      // The prompt is a request (IsRequest true), and its result is the response sent to the
      // library.
      return UserPrompt(Msg, true);
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackArchivedFileStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleRequestArchivedFile(sACECallbackArchivedFileStruc ArchivedFile)
    {
      string Msg = string.Empty;
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(ArchivedFile.GlobalData, typeof(sACEGlobalDataStruc));
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(ArchivedFile.ArchiveData, typeof(sACEArchiveDataStruc));
      sACEFileDataStruc FileData = (sACEFileDataStruc)Marshal.PtrToStructure(ArchivedFile.FileData, typeof(sACEFileDataStruc));

      // Codes 0x340 to 0x343 are prompts about the file named by FileData.SourceFileName; any
      // other code is logged and answered with ACE_EXIT.
      switch (ArchivedFile.Code)
      {
        case (3 * 16 + 4) * 16 + 0:  //0x340; /* ACE_ARCHIVUED_FILE_OVERWRITE_PROMPT */
          Msg = ItemTokens.RequestArchivedFieldOverWritePrompt.ToResourceString() + FileData.SourceFileName;
          break;
        case (3 * 16 + 4) * 16 + 3:  //0x343; /* ACE_ARCHIVUED_FILE_DECRYPT_REQUEST */
          Msg = FileData.SourceFileName + ItemTokens.RequestArchiveFileDecryptRequest.ToResourceString();
          // Sets DecryptPassword on the managed copy of the global data to a resource string; the
          // native side sees it only after the copy below.
          GlobalData.DecryptPassword = ItemTokens.Test.ToResourceString();
          // Writes the changed global data back to the native block; fDeleteOld true frees the
          // memory owned by the old marshaled fields there before overwriting them.
          Marshal.StructureToPtr(GlobalData, ArchivedFile.GlobalData, true);
          break;
        case (3 * 16 + 4) * 16 + 1:  //0x341; /* ACE_ARCHIVUED_FILE_DIRECTORY_PROMPT */
          Msg = ItemTokens.RequestArchivedFileDirectoryPrompt.ToResourceString() + FileData.SourceFileName;
          break;
        case (3 * 16 + 4) * 16 + 2:  //0x342; /* ACE_ARCHIVUED_FILE_KEY_ORACLE */
          Msg = ItemTokens.RequestArchivedFileKeyOracle.ToResourceString() + FileData.SourceFileName;
          break;
        default:
          SysLog.Info(ItemTokens.RequestUnknown.ToResourceString());
          // Unknown file request codes return here without calling UserPrompt.
          return ACE_EXIT;
      }
      return UserPrompt(Msg, true);
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackRealFileStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleRequestRealFile(sACECallbackRealFileStruc RealFile)
    {
      string Msg = string.Empty;
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(RealFile.GlobalData, typeof(sACEGlobalDataStruc));
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(RealFile.ArchiveData, typeof(sACEArchiveDataStruc));

      switch (RealFile.Code)
      {
        case (3 * 16 + 6) * 16 + 0:  //0x360; /* ACE_REAL_FILE_READ_ONLY_REQUEST */
          // FileName is read directly from the callback struct; only 0x360 (54*16 = 864) is a
          // recognized real-file request.
          Msg = ItemTokens.RequestFileReadOnlyRequest.ToResourceString() + RealFile.FileName;
          break;
        default:
          SysLog.Info(ItemTokens.RequestUnknown.ToResourceString());
          return ACE_EXIT;
      }
      return UserPrompt(Msg, true);
    }
    /* ACE Request Callback Procedure */
    //////////////////////////////////////////////////////////////////////////////
    public int RequestProc(IntPtr Request)
    {
      // Reads the shared leading layout to pick the full struct type; each case then rereads the
      // same pointer with the matching layout.
      sACECallbackGlobalStruc Global = (sACECallbackGlobalStruc)Marshal.PtrToStructure(Request, typeof(sACECallbackGlobalStruc));

      switch (Global.StructureType)
      {
        case 0:  //ACE_GLOBAL_STRUCTURE:
          return HandleRequestGlobal(Global);
        case 1:  //ACE_ARCHIVE_STRUCTURE:
          sACECallbackArchiveStruc Archive = (sACECallbackArchiveStruc)Marshal.PtrToStructure(Request, typeof(sACECallbackArchiveStruc));
          return HandleRequestArchive(Archive);
        case 2:  //ACE_ARCHIVED_FILE_STRUCTURE:
          sACECallbackArchivedFileStruc ArchivedFile = (sACECallbackArchivedFileStruc)Marshal.PtrToStructure(Request, typeof(sACECallbackArchivedFileStruc));
          return HandleRequestArchivedFile(ArchivedFile);
        case 3:  //ACE_REAL_FILE:
          sACECallbackRealFileStruc RealFile = (sACECallbackRealFileStruc)Marshal.PtrToStructure(Request, typeof(sACECallbackRealFileStruc));
          return HandleRequestRealFile(RealFile);
        // Unknown structure types, and types 4 and above, end the request with ACE_EXIT.
        default:
          return ACE_EXIT;
      }
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackArchiveStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleStateStartArchive(sACECallbackArchiveStruc Archive)
    {
      String Msg;
      // Both data blocks are read for each call; ArchiveData supplies the name used in the
      // messages.
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(Archive.GlobalData, typeof(sACEGlobalDataStruc));
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(Archive.ArchiveData, typeof(sACEArchiveDataStruc));

      string ArchiveName = ArchiveData.ArchiveName;

      // Operation codes 2, 5, 10 and 16 have no case and take the default message.
      switch (Archive.Operation)
      {
        case 0:  //ACE_INFO_UPDATE_ARCHIVE:
          Msg = ItemTokens.StatusStartArchive.ToResourceString() + ArchiveName + ItemTokens.Operation.ToResourceString();
          break;
        case 1:  //ACE_INFO_CREATE_ARCHIVE:
          Msg = ItemTokens.StatusCreateArchive.ToResourceString() + ArchiveName + ItemTokens.Operation.ToResourceString();
          break;
        case 3:  //ACE_INFO_TEST_ARCHIVE:
          Msg = ItemTokens.StatusTestArchive.ToResourceString() + ArchiveName + ItemTokens.Operation.ToResourceString();
          break;
        case 4:  //ACE_INFO_VIEW_ARCHIVE:
          Msg = ItemTokens.StatusViewArchive.ToResourceString() + ArchiveName + ItemTokens.Operation.ToResourceString();
          break;
        case 6:  //ACE_INFO_ADD_ARCHIVE:
          Msg = ItemTokens.StatusAddArchive.ToResourceString() + ArchiveName + ItemTokens.Operation.ToResourceString();
          break;
        case 9:  //ACE_INFO_TEST_DECOMPRESS_ARCHIVE:
          Msg = ItemTokens.StatusTestDecompressArchive.ToResourceString() + ArchiveName + ItemTokens.Operation.ToResourceString();
          break;
        case 7:  //ACE_INFO_DECOMPRESS_ARCHIVE:
          Msg = ItemTokens.StatusDecompressArchive.ToResourceString() + ArchiveName + ItemTokens.OperationAddingCommentFile.ToResourceString();
          break;
        case 8:  //ACE_INFO_COMMENT_ARCHIVE:
          Msg = ItemTokens.StatusWritingArchiveComment.ToResourceString() + ArchiveName;
          // Fills the comment buffer before the library writes the archive comment; the buffer
          // must have been allocated by CallAceInitDll.
          SetCommentBuf(ItemTokens.InfoProc_SetCommentBuf.ToResourceString() + ArchiveName);
          break;
        case 11:  //ACE_INFO_RECOVER_ARCHIVE:
          Msg = ItemTokens.StatusRecoverArchive.ToResourceString();
          break;
        case 12:  //ACE_INFO_SFX_UPDATE_ARCHIVE:
          Msg = ItemTokens.StatusUpdatingSfxExtractor.ToResourceString();
          break;
        case 13:  //ACE_INFO_UNLOCK_ARCHIVE:
          Msg = ItemTokens.StatusUnlockArchive.ToResourceString();
          break;
        case 14:  //ACE_INFO_DELETE_ARCHIVE:
          Msg = ItemTokens.StatusDeleteArchive.ToResourceString() + ArchiveName;
          break;
        case 15:  //ACE_INFO_CONVERT_ARCHIVE:
          Msg = ItemTokens.StatusConvertArchive.ToResourceString() + ArchiveName;
          break;
        case 17:  //ACE_INFO_SFX_ADD_ARCHIVE:
          Msg = ItemTokens.StatusAdding.ToResourceString() + ArchiveName;
          break;
        default:
          Msg = ItemTokens.StartOperation1.ToResourceString() + ArchiveName;
          break;
      }

      // Every operation, including the comment case, returns ACE_SKIP.
      return ACE_SKIP;
    }
    //////////////////////////////////////////////////////////////////////////////
    // event: sACECallbackArchivedFileStruc

    //////////////////////////////////////////////////////////////////////////////
    public int HandleStateStartFile(sACECallbackArchivedFileStruc ArchivedFile)
    {
      sACEGlobalDataStruc GlobalData = (sACEGlobalDataStruc)Marshal.PtrToStructure(ArchivedFile.GlobalData, typeof(sACEGlobalDataStruc));
      sACEArchiveDataStruc ArchiveData = (sACEArchiveDataStruc)Marshal.PtrToStructure(ArchivedFile.ArchiveData, typeof(sACEArchiveDataStruc));
      sACEFileDataStruc FileData = (sACEFileDataStruc)Marshal.PtrToStructure(ArchivedFile.FileData, typeof(sACEFileDataStruc));

      // Only operation 8 does anything here; the other listed operations and unlisted ones just
      // fall through to the progress report.
      switch (ArchivedFile.Operation)
      {
        case 8:  //ACE_INFO_COMMENT_ARCHIVED_FILE:
          // Fills the shared comment buffer with a resource string plus the file name before a
          // file comment is written.
          SetCommentBuf(ItemTokens.InfoProcSetCommentBuf.ToResourceString() + FileData.SourceFileName);
          break;
        case 0:  //ACE_INFO_UPDATE_ARCHIVED_FILE
          break;
        case 1:  //ACE_INFO_ADD_ARCHIVED_FILE
          break;
        case 2:  //ACE_INFO_EXTRACT_ARCHIVED_FILE:
          break;
        case 3:  //ACE_INFO_DELETE_ARCHIVED_FILE:
          break;
        case 4:  //ACE_INFO_TEST_ARCHIVED_FILE:
          break;
        case 5:  //ACE_INFO_VIEW_ARCHIVED_FILE:
          break;
        case 6:  //ACE_INFO_CONVERT_ARCHIVED_FILE:
          break;
        case 7:  //ACE_INFO_SKIP_ARCHIVED_FILE:
          break;
        case 9:  //ACE_INFO_TEST_DECOMPRESS_ARCHIVED_FILE:
          break;
        case 10:  //ACE_INFO_BUFFER_COPY_ARCHIVED_FILE:
          break;
      }

      // Reports compressed size as done and full size as total; for a file of 10000 bytes
      // compressed to 4000, handlers receive (4000, 10000).
      OnProgress(Convert.ToInt64(FileData.CompressedSize), Convert.ToInt64(FileData.Size));

      return ACE_CONTINUE;
    }

    /* ACE State Callback Procedure */
    //////////////////////////////////////////////////////////////////////////////
    public int StateProc(IntPtr State)
    {
      // Reads the pointer as an archive struct first to get StructureType, so type 1 needs no
      // second read.
      sACECallbackArchiveStruc PreState = (sACECallbackArchiveStruc)Marshal.PtrToStructure(State, typeof(sACECallbackArchiveStruc));

      switch (PreState.StructureType)
      {
        case 1:  //ACE_ARCHIVE_STRUCTURE:
          // Only the start-of-archive code 0x400 is handled; other archive state codes fall out to
          // ACE_CONTINUE.
          if (PreState.Code == 0x400)
          {
            return HandleStateStartArchive(PreState);
          }
          break;
        case 2:  //sACECallbackArchivedFileStruc:
          sACECallbackArchivedFileStruc ArchivedFile = (sACECallbackArchivedFileStruc)Marshal.PtrToStructure(State, typeof(sACECallbackArchivedFileStruc));
          // Only the start-of-file code 0x410 is handled; its handler raises Progress once per
          // file.
          if (ArchivedFile.Code == 0x410)
          {
            return HandleStateStartFile(ArchivedFile);
          }
          break;
        case 3:  //ACE_REAL_FILE:
          // The real-file struct is read, but no real-file state causes any action.
          sACECallbackRealFileStruc RealFile = (sACECallbackRealFileStruc)Marshal.PtrToStructure(State, typeof(sACECallbackRealFileStruc));
          break;
        case 7:  //ACE_PROGRESS_STRUCTURE:
          sACECallbackProgressStruc Progress = (sACECallbackProgressStruc)Marshal.PtrToStructure(State, typeof(sACECallbackProgressStruc));
          // For code 0x420 the progress data pointer is followed and the processed and total sizes
          // of the current file are sent to Progress.
          if (Progress.Code == 0x420)
          {
            sACEProgressDataStruc ProgressData = (sACEProgressDataStruc)Marshal.PtrToStructure(Progress.ProgressData, typeof(sACEProgressDataStruc));
            OnProgress(Convert.ToInt64(ProgressData.FileProcessedSize), Convert.ToInt64(ProgressData.FileSize));
          }
          break;
        case 8:  //ACE_CRC_CHECK_STRUCTURE:
          sACECallbackCRCCheckStruc CRCCheck = (sACECallbackCRCCheckStruc)Marshal.PtrToStructure(State, typeof(sACECallbackCRCCheckStruc));
          // Logs only when the check code is 0x430 and CRCOk is false; a passing check logs
          // nothing.
          if (CRCCheck.Code == 0x430 && !CRCCheck.CRCOk)
          {
            SysLog.Info(ItemTokens.InfoProcCrc.ToResourceString());
          }
          break;
      }
      // Every state that is not handled above, and every type not listed, returns ACE_CONTINUE.
      return ACE_CONTINUE;
    }
    #endregion

    #region POSTING --- Helper functions for DLL and general operations

    //Sets the archive test and file buffer sizes to 192KB
    //////////////////////////////////////////////////////////////////////////////
    public bool CallAceInitDll(string Dir)
    {
      // set buffer sizes, comment buffer and callback procedures
      DllData.GlobalData.MaxArchiveTestBytes = 192 * 1024 - 1;

      // 192 * 1024 - 1 = 196607 bytes, the same limit as MaxArchiveTestBytes.
      DllData.GlobalData.MaxFileBufSize = 192 * 1024 - 1;
      // The buffer must be allocated before any call to SetCommentBuf; AceDone frees it.
      DllData.GlobalData.Comment.Buf = Marshal.AllocHGlobal(COMMENTBUFSIZE);
      // 32 * 1024 = 32768, equal to COMMENTBUFSIZE, so the size the library is given matches the
      // allocation.
      DllData.GlobalData.Comment.BufSize = 32 * 1024;
      DllData.GlobalData.TempDir = Dir;
      // Each callback delegate is stored in the struct so StructureToPtr marshals it as a function
      // pointer the native library can call.
      DllData.GlobalData.InfoCallbackProc = new dACEInfoCallback(InfoProc);
      DllData.GlobalData.ErrorCallbackProc = new dACEErrorCallback(ErrorProc);
      DllData.GlobalData.RequestCallbackProc = new dACERequestCallback(RequestProc);
      DllData.GlobalData.StateCallbackProc = new dACEStateCallback(StateProc);

      // init Ace.Dll
      DllDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(DllData));
      // Copies DllData only after every field is set; fDeleteOld is false because the freshly
      // allocated block holds nothing to release.
      Marshal.StructureToPtr(DllData, DllDataPtr, false);
      OutFunctionCall(ItemTokens.CallAceInitDll.ToResourceString());
      int AceResult = UnAceFnc.ACEInitDll(DllDataPtr);
      // Any nonzero result counts as failure, and AceDone then releases the comment buffer and the
      // marshaled fields.
      if (AceResult != 0)
        AceDone();

      // A result of 0 gives true and any other value false.
      return OutFunctionResult(ItemTokens.CallAceInitDll.ToResourceString(), AceResult);
    }
    //////////////////////////////////////////////////////////////////////////////
    public bool CallAceExtract(string ArchiveName, string DestinationDir, int DoExcludePath)
    {
      // The file selection is left empty with FullMatch false, and no password is given; only the
      // destination and ExcludePath come from the caller.
      UnAceFnc.sACEExtractStruc ExtractStruc;
      ExtractStruc = new UnAceFnc.sACEExtractStruc();
      ExtractStruc.Files.SourceDir = String.Empty;
      ExtractStruc.Files.FileList = String.Empty;
      ExtractStruc.Files.ExcludeList = String.Empty;
      ExtractStruc.Files.FullMatch = false;

      ExtractStruc.DestinationDir = DestinationDir;
      ExtractStruc.ExcludePath = DoExcludePath;
      ExtractStruc.DecryptPassword = String.Empty;

      try
      {
        // The native result is mapped to a bool, 0 giving true.
        return OutFunctionResult(ItemTokens.CallAceExtract.ToResourceString(), UnAceFnc.ACEExtract(ArchiveName, ref ExtractStruc));
      }
      catch (Exception ex)
      {
        // An exception thrown by the call is logged with its message and reported as false instead
        // of being rethrown.
        SysLog.Info(ex.Message);
        return false;
      }
    }
    //////////////////////////////////////////////////////////////////////////////
    public bool CallAceAdd(string ArchiveName, string FileList, string DestinationDir, int AddMode, bool flSFX)
    {
      // Builds the add parameters: the caller's file list is matched in full without recursing
      // into subdirectories, and the archive is solid, unlocked, without a recovery record.
      AceFnc.sACEAddStruc AddStruc;
      AddStruc = new AceFnc.sACEAddStruc();
      AddStruc.Files.SourceDir = String.Empty;
      AddStruc.Files.FileList = FileList;
      AddStruc.Files.ExcludeList = String.Empty;
      AddStruc.Files.FullMatch = true;
      AddStruc.Files.RecurseSubDirs = false;
      AddStruc.DestinationDir = DestinationDir;

      AddStruc.Mode = AddMode;
      // SavePath is set to 1 for every add; the caller chooses only the mode, the file list, the
      // destination and the SFX flag.
      AddStruc.SavePath = 1;
      AddStruc.EncryptPassword = String.Empty;
      AddStruc.DecryptPassword = String.Empty;
      AddStruc.CompressParams.Level = 5;
      AddStruc.CompressParams.Dictionary = 20;
      AddStruc.CompressParams.V20Compression.DoUse = true;

      AddStruc.VolumeSize = -2;

      AddStruc.MainComment = true;
      // Fills the comment buffer that CallAceInitDll allocated; MainComment is set true just
      // above, so init must run before this method.
      SetCommentBuf(ItemTokens.Add.ToResourceString());

      AddStruc.Solid = true;
      AddStruc.Lock = false;
      AddStruc.RecoveryRecord = false;

      // With flSFX true, the SFX name comes from a resource string; otherwise it is left empty.
      if (flSFX)
        AddStruc.SFXName = ItemTokens.DefaultSfx.ToResourceString();
      else
        AddStruc.SFXName = String.Empty;
      AddStruc.TimeSet = 0;

      OutFunctionCall(ItemTokens.CallAceAdd.ToResourceString());
      // Unlike CallAceExtract there is no try block here, so an exception from ACEAdd reaches the
      // caller.
      return OutFunctionResult(ItemTokens.CallAceAdd.ToResourceString(), AceFnc.ACEAdd(ArchiveName, ref AddStruc));
    }
    #endregion

    #region Nested type: CommentStrHelperStruc

    /// <summary>
    /// Sequential layout with Pack = 1 and the default Ansi charset makes the struct exactly
    /// COMMENTBUFSIZE bytes, the size of the unmanaged comment buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CommentStrHelperStruc
    {
      /// <summary>
      /// SizeConst counts characters, which are single bytes with the Ansi charset.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = COMMENTBUFSIZE)]
      public string Str;
    }

    #endregion
  }

  #endregion
}
