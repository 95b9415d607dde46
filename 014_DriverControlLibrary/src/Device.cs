/*
 * Holds a device's name and instance id as two mutable strings, set through either constructor or
 * the properties, with no checks or normalization on either value.
 */
using System;

namespace DriverControlLibrary
{
    class Device
    {
        string m_name;
        string m_instanceId;

        /// <summary>
        /// Leaves both fields null, so Name and InstanceId read null until assigned.
        /// </summary>
        public Device()
        {
            m_name = null;
            m_instanceId = null;
        }

        public Device(string name, string instanceId)
        {
            m_name = name;
            m_instanceId = instanceId;
        }



        public String Name
        {
            set { m_name = value; }
            get { return m_name; }
        }

        public String InstanceId
        {
            set { m_instanceId = value; }
            get { return m_instanceId; }
        }
    }
}
