namespace DorbeVex.Client.Library.Core.Jallero
{
    /// <summary>
    /// Result of IJalleroISOBuilder.GetWindowsAdkDepthToWinPe: whether the WinPE image was found under
    /// the chosen folder, and how many folder levels below it (the ADK root is 4 levels above it).
    /// </summary>
    public class AdkWinPeLocationInfo
    {
        public static readonly AdkWinPeLocationInfo Default = new AdkWinPeLocationInfo(false, 0);

        public AdkWinPeLocationInfo(bool isDetermined, int depth)
        {
            IsDetermined = isDetermined;
            Depth = depth;
        }

        public bool IsDetermined { get; private set; }

        public int Depth { get; private set; }
    }
}
