/*
 * Page operations are numbered 1 to 7 in sequence, not as bit flags.
 */
using System;

namespace PELVETRO.Common
{
	/// <summary>权限管理页面权限
	/// 
	/// </summary>
	[Serializable]
	public enum ManagerPageRight
	{		
        浏览 = 1,
        查询 = 2,
        添加 = 3,
        修改 = 4,
        删除 = 5,
        打印 = 6,
        审核 = 7
	}
}
