/*
 * Carries the culture, image name and integer kind of an image request as plain settable
 * properties.
 */
namespace NorvoZo.Web.Server.Process
{
    /// <summary>
    /// Represents an image request.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    class ImageRequest
    {
        public string Culture { get; set; }

        public string ImageName { get; set; }

        public int ImageKind { get; set; }
    }
}
