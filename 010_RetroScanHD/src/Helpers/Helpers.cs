namespace RetroScanHD.Helpers
{
    // The controls name this namespace in a using directive; nothing in it is used.
}
