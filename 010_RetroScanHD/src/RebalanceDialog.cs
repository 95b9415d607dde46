namespace RetroScanHD
{
    /// <summary>Film gauges as the calibration overlay knows them.</summary>
    public static class RebalanceDialog
    {
        /// <summary>Film gauges, in the order of the film type list (cbxFilmType); None is 9.5 mm.</summary>
        public enum Film
        {
            S8,
            R8,
            R16,
            S16,
            None
        }
    }
}
