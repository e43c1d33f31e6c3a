using Common.GlobalProperties;

namespace Common.Helper
{
    /// <summary>
    /// The server's data folder, as the settings name it.
    /// </summary>
    public class FolderHelper
    {
        public static FolderHelper Current { get; } = new FolderHelper();

        public string Path => GlobalServerProperty.Instance().DataFolder;
    }
}
