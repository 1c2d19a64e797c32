using System;

namespace Member.MemberModel
{
    public class BatchPresent
    {
    }
}
