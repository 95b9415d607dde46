namespace RetroScanHD
{
    /// <summary>What a camera reader does with the frames it analyses (passed to it as an Int32).</summary>
    public enum FrameAnalysis
    {
        None,
        SaveRejectedToDisk
    }
}
