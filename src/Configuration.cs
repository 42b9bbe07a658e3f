/*
 * Holds process-wide settings in static fields. The static constructor reads BaseURL and
 * PageStateCount from appSettings once, before the class is first used. Every property can be
 * overwritten at run time, and ERRSTR and ManagerID start at null and 0.
 */
using System;
using System.Configuration;

namespace PELVETRO.Common
{
    public class Configuration
    {
        private static String m_strERRSTR;
        static Configuration()
        {
            // A missing BaseURL key makes the indexer return null and ToString throw, so the type
            // initializer fails and every later use of this class throws
            // TypeInitializationException.
            m_strBaseURL = ConfigurationSettings.AppSettings["BaseURL"].ToString();       
            m_nPageStateCount = Convert.ToInt32(ConfigurationSettings.AppSettings["PageStateCount"]);

        }
        public static String ERRSTR
        {
            get
            {
                return m_strERRSTR;
            }
            set
            {
                m_strERRSTR = value;
            }
        }
        private static string m_strBaseURL; // 根目录
        public static string BaseURL
        {
            get
            {
                return m_strBaseURL;
            }
            set
            {
                m_strBaseURL = value;
            }
        }
        private static int m_nPageStateCount;
        public static int PageStateCount
        {
            get { return m_nPageStateCount; }
            set { m_nPageStateCount = value; }
        }
        private static int m_nManagerID;
        public static int ManagerID
        {
            get { return m_nManagerID; }
            set { m_nManagerID = value; }
        }
    }
}
