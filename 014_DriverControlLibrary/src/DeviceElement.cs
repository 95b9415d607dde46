/*
 * Pairs one Device with one Driver as a mutable record, with both parts replaceable through the
 * properties.
 */
namespace DriverControlLibrary
{
    class DeviceElement
    {
        Device m_device;
        Driver m_driver;

        /// <summary>
        /// Starts with empty Device and Driver objects rather than null, so both properties return
        /// non-null until a caller assigns null.
        /// </summary>
        public DeviceElement()
        {
            m_device = new Device();
            m_driver = new Driver();
        }

        public Device device
        {
            set { m_device = value; }
            get { return m_device; }
        }

        public Driver driver
        {
            set { m_driver = value; }
            get { return m_driver; }
        }

    }
}
