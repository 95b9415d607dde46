/*
 * Holds driver metadata (name, date, version, provider and INF file path) as a mutable record,
 * filled either by the five-argument constructor or property by property, with no checks on any
 * value.
 */
using System;

namespace DriverControlLibrary
{
    class Driver
    {
        string m_name;
        DateTime m_date;
        string m_version;
        string m_provider;
        string m_infPath;

        public Driver()
        {
            m_name = null;
            // DateTime is a struct and cannot be null, so an unset Date reads as DateTime.MinValue
            // (year 1, midnight) instead.
            m_date = new DateTime();
            m_version = null;
            m_provider = null;
            m_infPath = null;
        }

        public Driver(string name, DateTime date, string version, string provider, string infPath)
        {
            m_name = name;
            m_date = date;
            m_version = version;
            m_provider = provider;
            m_infPath = infPath;
        }

        public String Name
        {
            set { m_name = value; }
            get { return m_name; }
        }


        public DateTime Date
        {
            set { m_date = value; }
            get { return m_date; }
        }


        /// <summary>
        /// The version is kept as a plain string and is never parsed here.
        /// </summary>
        public String Version
        {
            set { m_version = value; }
            get { return m_version; }
        }


        public String Provider
        {
            set { m_provider = value; }
            get { return m_provider; }
        }


        /// <summary>
        /// The INF path is stored as given, without checking that the file exists.
        /// </summary>
        public String INFPath
        {
            set { m_infPath = value; }
            get { return m_infPath; }
        }

    }
}
