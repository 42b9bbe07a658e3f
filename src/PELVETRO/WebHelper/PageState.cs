/*
 * Holds a page's paging position, filter and per-control state as plain get/set properties, with
 * no validation or logic of its own.
 */
using System.Collections;


namespace PELVETRO.WebHelper
{
	public class PageState
	{
        private string m_strPageURL;

        private int m_nPageSize;
        private int m_nCurrentPageIndex;
        
        private string m_strFilter;

        /// <summary>
        /// Starts as an empty list so entries can be added without a null check, though the setter
        /// can replace it with any list or null.
        /// </summary>
        private ArrayList m_ControlStateList = new ArrayList();

		public PageState()
		{
		}

        public string PageURL
        {
            get { return m_strPageURL; }
            set { m_strPageURL = value; }
        }

		public int PageSize
		{
			get{return m_nPageSize;}
			set{m_nPageSize = value;}
		}

		public int CurrentPageIndex
		{
			get{return m_nCurrentPageIndex;}
			set{m_nCurrentPageIndex = value;}
		}

		public string Filter
		{
			get{return m_strFilter;}
			set{m_strFilter = value;}
		}

        public ArrayList ControlStateList
        {
            get { return m_ControlStateList; }
            set { m_ControlStateList = value; }
        }
	} 
}
