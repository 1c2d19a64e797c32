/*
 * Provides base classes for the tests. Every test runs under the zh-CN culture. Database tests
 * also get the logged-in user state and a database file rebuilt from the Member.sql script. The
 * first database test builds the file and copies it to a template, and each later test copies the
 * template back, so every test starts from the same seed data.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Threading;
using Member.Common;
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

    /// <summary>
    /// 数据库测试基类：每个测试一份由 db/Member.sql 建成的新数据库，并像登录一样设置 CommonFunction
    /// </summary>
    public abstract class DbTestBase : TestBase
    {
        /// <summary>
        /// The static template path is shared by all database tests. Disabling test parallelization
        /// keeps tests from overwriting the single database file at the same time.
        /// </summary>
        private static string template;

        protected DbTestBase()
        {
            // Static login state that the business layer reads.
            CommonFunction.DataBaseConnectionType = "1";
            CommonFunction.OrgID = 1;
            CommonFunction.UserID = "admin";
            CommonFunction.UserName = "管理员";
            CommonFunction.UserGroup = "超级管理员";
            CommonFunction.CompanyID = "12345678";
            CommonFunction.CompanyNature = "汽车4S店";
            CommonFunction.IsICCard = false;

            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConfigurationManager.ConnectionStrings["Member"].ConnectionString;
            // The database file path is taken from the Data Source of the Member connection
            // string.
            string path = Path.GetFullPath(builder["Data Source"].ToString());
            if (template == null)
            {
                // Deleting the file first means the script builds a new one.
                File.Delete(path);
                DbHelper.ExecuteSql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Member.sql")));
                template = path + ".template";
                File.Copy(path, template, true);
            }
            else
            {
                // Later tests overwrite the file with the template, discarding the previous test's
                // changes.
                File.Copy(template, path, true);
            }
        }

        /// <summary>
        /// 直接执行准备数据的语句
        /// </summary>
        protected static void Sql(string sql)
        {
            DbHelper.ExecuteSql(sql);
        }

        protected static object Scalar(string sql)
        {
            return DbHelper.ExecuteScalar(sql);
        }
    }
}
