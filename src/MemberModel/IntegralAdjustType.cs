/*
 * Plain data holder naming one points adjustment type by int ID.
 */
using System;

namespace Member.MemberModel
{
    public class IntegralAdjustType
    {
        public int ID { get; set; }
        public string AdjustTypeName { get; set; }
    }
}
