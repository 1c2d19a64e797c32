/*
 * Plain data holder for one points-giving condition: ConditionalSentence is text, Integral a
 * decimal amount, and IfInvocation a flag defaulting to false.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 送积分条件
    /// </summary>
    public class ConditionOfGiven
    {
        public int ID { get; set; }
        public string ConditionType { get; set; }
        public string ConditionalSentence { get; set; }
        public decimal Integral { get; set; }
        public bool IfInvocation { get; set; }
        public string Remark { get; set; }
    }
}
