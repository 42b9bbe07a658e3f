/*
 * Serializable holder for one THEME string, kept in a private field and read or set without any
 * checks.
 */
using System;


namespace PELVETRO.Model.Manager
{
	[Serializable]
	public class Userinfo
	{
        private string m_strTHEME;

		public Userinfo()
		{
		}

        public string THEME
        {
            get { return m_strTHEME; }
            set { m_strTHEME = value; }
        }
	} 
}
