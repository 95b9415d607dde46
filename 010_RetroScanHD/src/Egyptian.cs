/*
 * Plain holder for a name and a trigger-mode flag, with no behaviour of its own.
 */
namespace RetroScanHD
{
    public class Egyptian
    {
        public string Name { get; set; }
        public bool TriggerMode { get; set; }
    }
}
