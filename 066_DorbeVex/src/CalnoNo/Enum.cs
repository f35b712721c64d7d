using System;

namespace CalnoNo {
    // http://www.pinvoke.net/default.aspx/Enums/ECreationDisposition.html
    public enum ECreationDisposition : uint {
        /// <summary>
        /// Values are passed unchanged to the Win32 file-creation call, so each number must match
        /// the native constant, not merely keep its order.
        /// </summary>
        New = 1,
        CreateAlways = 2,
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5
    }

    [Flags]
    public enum EFileAccess : uint {
        /// <summary>
        /// Generic rights occupy the top four bits; combine them with bitwise OR, as [Flags]
        /// allows.
        /// </summary>
        GenericRead = 0x80000000,
        GenericWrite = 0x40000000,
        GenericExecute = 0x20000000,
        GenericAll = 0x10000000
    }

    [Flags]
    public enum EFileShare : uint {
        /// <summary>
        /// Zero means no sharing, so other openers fail while this handle is open; it cannot be
        /// tested with HasFlag.
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// Enables subsequent open operations on an object to request read access. 
        /// Otherwise, other processes cannot open the object if they request read access. 
        /// If this flag is not specified, but the object has been opened for read access, the function fails.
        /// </summary>
        Read = 0x00000001,
        /// <summary>
        /// Enables subsequent open operations on an object to request write access. 
        /// Otherwise, other processes cannot open the object if they request write access. 
        /// If this flag is not specified, but the object has been opened for write access, the function fails.
        /// </summary>
        Write = 0x00000002,
        /// <summary>
        /// Enables subsequent open operations on an object to request delete access. 
        /// Otherwise, other processes cannot open the object if they request delete access.
        /// If this flag is not specified, but the object has been opened for delete access, the function fails.
        /// </summary>
        Delete = 0x00000004
    }    

    // http://www.pinvoke.net/default.aspx/Structures/SECURITY_ATTRIBUTES.html
    public struct SECURITY_ATTRIBUTES {
        /// <summary>
        /// Must be set to the struct's marshalled size before the native call reads it.
        /// </summary>
        public Int32 nLength;
        public IntPtr lpSecurityDescriptor;
        /// <summary>
        /// Win32 BOOL is four bytes, hence Int32 rather than bool.
        /// </summary>
        public Int32 bInheritHandle;
    }
}
