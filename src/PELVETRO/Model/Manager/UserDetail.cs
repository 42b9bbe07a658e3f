/*
 * Empty serializable class; it holds no data and has only a parameterless constructor.
 */
using System;


namespace PELVETRO.Model.Manager
{
	[Serializable]
	public class UserDetail
	{
		public UserDetail()
		{
		}
	} 
}
