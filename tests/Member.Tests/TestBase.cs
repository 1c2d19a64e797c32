using System.Globalization;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Member.Tests
{
    /// <summary>
    /// 测试基类：按用户的区域设置（zh-CN）运行
    /// </summary>
    public abstract class TestBase
    {
        protected TestBase()
        {
            CultureInfo zh = new CultureInfo("zh-CN");
            Thread.CurrentThread.CurrentCulture = zh;
            Thread.CurrentThread.CurrentUICulture = zh;
        }
    }
}
