/*
 * Supplies build-specific UI text: a web-portal button label, an expired-account closing
 * paragraph, and captions for backup and restore menus.
 */
namespace DorbeVex.Client.Library.Core {
    public interface IBuildResource {
        string GoToWebPortalButtonText { get; }
        string ExpiredAccountLastParagraph { get; }
        string LocalBackupMenuCaption { get; }
        string OnlineBackupMenuCaption { get; }
        string ImageStreamMenuCaption { get; }
        string LocalRestoreMenuCaption { get; }
        string OnlineRestoreMenuCaption { get; }
    }
}
