/*
 * Copies or views the rows of a DataTable that match a row-filter expression, optionally sorted
 * and renamed. The two shorter GetFilterTable overloads pass empty sort and name strings on to the
 * four-argument one, which does the work.
 */
using System.Data;

namespace PELVETRO.Common
{
	public class DataUtil
	{
		public DataUtil()
		{
		}


        public static DataView GetDataView(DataTable p_DataTable, string p_strFilter)
        {
            // An empty sort string leaves rows in table order, and CurrentRows hides deleted rows.
            return new DataView(p_DataTable, p_strFilter, "", DataViewRowState.CurrentRows);
        }
        public static DataView GetDataView(DataTable p_DataTable, string p_strFilter, string p_strSort)
        {
            return new DataView(p_DataTable, p_strFilter, p_strSort, DataViewRowState.CurrentRows);
        }

        //使用指定的筛选条件过滤table数据源 2005-1-21
        //date: 2005-2-18
        public static DataTable GetFilterTable(DataTable p_DataTable, string p_strFilter)
        {
            return GetFilterTable(p_DataTable, p_strFilter, "", "");
        }
        
        //使用指定的筛选条件过滤table数据源 2005-1-21
        //date: 2005-2-18
        public static DataTable GetFilterTable(DataTable p_DataTable, string p_strFilter, string p_strSort)
        {
            return GetFilterTable(p_DataTable, p_strFilter, p_strSort, "");
        }
        
        //使用指定的筛选条件过滤table数据源 2005-1-21
        //date: 2005-2-18
        public static DataTable GetFilterTable(DataTable p_DataTable, string p_strFilter, string p_strSort, string p_strTableName)
        {
            // Clone copies the schema only, so the result starts empty and gets just the rows the
            // view yields, in view order; the source table is not changed.
            DataTable dataTable = p_DataTable.Clone();

            DataView dataView = new DataView(p_DataTable);
            dataView.RowFilter = p_strFilter;
            dataView.Sort = p_strSort;
            foreach (DataRowView drv in dataView)
            {
                dataTable.ImportRow(drv.Row);
            }

            // An empty name keeps the table name the clone took from the source.
            if (p_strTableName != "")
            {
                dataTable.TableName = p_strTableName;
            }

            return dataTable;
        }
	}
}
