/*
 * Carries a version string, its update notes and a download address.
 */
namespace BravoNia.Model
{
    public class LatestFirmVersionModel
    {
        public string Version { get; set; }

        public string UpdateContent { get; set; }

        public string DownloadUri { get; set; }
    }
}
