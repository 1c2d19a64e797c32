/*
 * Holds a single dictionary entry as the string Items.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 数据字典项（服务类型）
    /// </summary>
    public class SysDictionary
    {
        public string Items { get; set; }
    }
}
