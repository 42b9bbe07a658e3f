/*
 * Converts loosely typed or user-entered values into strings, numbers and dates; the converters
 * fall back to false, zero or the current time instead of throwing on bad input.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace PELVETRO.Common
{
	public class StringUtil
	{
		public StringUtil()
		{
		}
		//过滤掉无用标签
		//date:2005/1/4
		public static  string ReplaceRegex(string inputText, string regularExpression)
		{
			// Every match is removed, ignoring case; an invalid pattern throws.
			Regex regex = new Regex(regularExpression,RegexOptions.IgnoreCase);
			return regex.Replace(inputText,"");
		}

		//判断数字
		//date:2005/1/4
		public static bool IsNumeric(string str)
		{
			if(string.IsNullOrEmpty(str))
			{
				return false;
			}
			try
			{
				// Parsed with the current culture; overflow and format errors both land in the
				// catch and give false.
				Convert.ToDecimal(str);
			}
			catch
			{
				return false;
			}
			return true;
		}

		//截取字符串
		//date:2005/1/4
		public static string CutString(string inputString,int len)
		{
			ASCIIEncoding ascii = new ASCIIEncoding();
			int tempLen = 0;
			string tempString = "";
			// ASCIIEncoding turns every non-ASCII character into '?' (byte 63), so such
			// characters, and a literal '?', count as width 2 and the rest as 1; with len 3,
			// "ab?d" keeps "ab" because the third character raises the count to 4.
			byte[] s = ascii.GetBytes(inputString);
			for (int i=0;i<s.Length;i++)
			{
				if (s[i] == 63)
					tempLen += 2;
				else
					tempLen += 1;
				
				if(tempLen > len)
					break;

				try
				{
					tempString += inputString.Substring(i,1);	

				}
				catch
				{
					break;
				}
			}

			// Whether "…" is appended depends on the byte length under Encoding.Default, a
			// different measure from the width counted in the loop.
			byte[] mybyte = System.Text.Encoding.Default.GetBytes(inputString);
			if(mybyte.Length>len)
				tempString +="…";	

			return tempString;
		}

		//转化为数值类型
		//date:2005/1/4
		public static decimal Convert2Decimal(object o)
		{
			// Null, an empty string or anything decimal.Parse rejects all give 0.
			if(o == null || o.ToString()==string.Empty)
			{
				return new decimal(0);
			}
			try
			{
				return decimal.Parse(o.ToString());
			}
			catch
			{
				return new decimal(0);
			}
		}

		//截取指定长度字符
		//date:2005/1/10
		public static string Limit(string src,int maxlangth)
		{
			if(src==null)return "";
			// A string shorter than maxlangth comes back whole.
			return src.Substring(0,Math.Min(maxlangth,src.Length));
		}

		//转化为日期类型
		//date:2005/1/13
		public static System.DateTime Convert2DateTime(object o)
		{
			System.DateTime dt;

			// Null, empty or unparseable input, and a date whose short form equals "0001-1-1", all
			// give DateTime.Now instead of an exception.
			if(o == null || o.ToString()==string.Empty)
			{
				return System.DateTime.Now;
			}
			try
			{
				dt = System.DateTime.Parse(o.ToString());
				if(dt.ToShortDateString().Equals("0001-1-1"))
					return System.DateTime.Now;
				return dt;
			}
			catch
			{
				return System.DateTime.Now;

			}
		}

		//过滤一些关键的特殊字符
		//date:2005/1/13
		public static string FilterWord(string src)
		{
			if(src==null)return "";
			// Strips quotes, percent signs and line breaks entirely rather than escaping them.
			string ret = src.Replace("'","");
			ret = ret.Replace("\"","");
			ret = ret.Replace("%","");
			ret= ret.Replace("\n","");
			ret = ret.Replace("\r","");
			return ret;
		}

		//去掉指定的字符
		//date:2005/1/26
		public static string Replace(string src,string strOld,string strNew)
		{
			// Null input passes through as null rather than becoming an empty string.
			if(src!=null)
			{
				return src.Replace(strOld,strNew);
			}
			return null;
		}
	}
}
