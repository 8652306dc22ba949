namespace Evlemex.OccupyMars.FuseManagement
{
    /// <summary>
    /// Class specifying what data will be stored in the ES2 file.
    /// </summary>
    public class FuseSaveES2
    {
        /// <summary>
        /// Field containing fuse data for saving.
        /// </summary>
        public FuseData[] fuses = new FuseData[6];
    }
}
