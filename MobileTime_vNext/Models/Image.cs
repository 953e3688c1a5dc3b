namespace MobileTime_vNext.Models
{
    /// <summary>
    /// A receipt photo: its file and its bytes.
    /// </summary>
    public class Image
    {
        public string FileName { get; set; }
        public byte[] BitmapData { get; set; }

        /// <summary>
        /// Keeps the photo's bytes. Resizing needs an image library the app doesn't have, so the
        /// photo is kept at its size.
        /// </summary>
        public void SetImageWithResize(byte[] data, float latitude, float longitude, int punchInLocationType)
        {
            BitmapData = data;
        }
    }
}
