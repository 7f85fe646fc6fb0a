/*
 * Tests registration against the shared SQLite files. A full registration must write the user to
 * the SSO database and its tenant, member level, student and teacher rows to the tenant database.
 * A bare registration must add one role and no student or teacher, and a repeated name must be
 * refused. A tenant database that cannot be written must leave no user behind, and the password
 * cipher must round-trip. Names built from Guid.NewGuid keep each test's rows apart.
 */
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Entity;
using MyBasicLib.Data.ORMLiteV2;
using System;
using System.Linq;
using Xunit;

namespace Lanrafen.SSO.Business.Tests
{
    public class RegisterServiceTests
    {
        [Fact]
        public void Post_SavesUserWithAppsRolesTenantStudentAndTeacher()
        {
            var service = new RegisterService();
            // Get with Guid.Empty supplies the default form, which the test expects to have
            // student and reader preselected.
            var data = service.Get(Guid.Empty);
            Assert.True(data.IsSelectedStudent && data.IsReader);
            data.UserName = "reg-" + Guid.NewGuid();
            data.FirstPassword = "secret";
            data.IsSelectedTeacher = true;

            // Post answers true when the registration is saved.
            Assert.True(service.Post(data));

            var sso = new DataContext();
            var oep = new DataContext(ConstantsHelper.OEPConnectionString);
            var user = sso.GetTable<User>().Single(u => u.UserName == data.UserName);
            Assert.Equal("secret", CypherHelper.Decrypt(user.UserPwd));
            // Three roles here against one in the bare test below, so choosing both student and
            // teacher adds two roles between them.
            Assert.Equal(2, sso.GetTable<ApplicationSystem_User>().Count(a => a.UserId == user.UserId));
            Assert.Equal(3, sso.GetTable<User_Role>().Count(r => r.UserId == user.UserId));
            // The tenant link must carry the TenantId stored on the SSO user row, which ties the
            // two databases together.
            Assert.Single(oep.GetTable<User_Tenant>().Where(t => t.UserId == user.UserId && t.TenantId == user.TenantId));
            Assert.Single(oep.GetTable<User_MemberLevel>().Where(m => m.UserId == user.UserId));
            var studentId = oep.GetTable<User_Student>().Single(s => s.UserId == user.UserId).StudentId;
            // The student and teacher records are expected to take the user name as their name.
            Assert.Single(oep.GetTable<Student>().Where(s => s.StudentId == studentId && s.ActualName == data.UserName));
            Assert.Single(oep.GetTable<Tenant_Student>().Where(s => s.StudentId == studentId));
            var teacherId = oep.GetTable<User_Teacher>().Single(t => t.UserId == user.UserId).TeacherId;
            Assert.Single(oep.GetTable<Teacher>().Where(t => t.TeacherId == teacherId && t.TeacherName == data.UserName));
            Assert.Single(oep.GetTable<Tenant_Teacher>().Where(t => t.TeacherId == teacherId));
        }

        [Fact]
        public void Post_WithoutStudentOrTeacher_SavesNeither_AndRefusesRepeatedUserName()
        {
            var service = new RegisterService();
            var data = new Lanrafen.SSO.Contract.DataContracts.RegisterData { UserName = "plain-" + Guid.NewGuid(), FirstPassword = "secret" };

            Assert.True(service.Post(data));
            // Posting the same UserName a second time must answer false.
            Assert.False(service.Post(data));

            var user = new DataContext().GetTable<User>().Single(u => u.UserName == data.UserName);
            Assert.Single(new DataContext().GetTable<User_Role>().Where(r => r.UserId == user.UserId));
            var oep = new DataContext(ConstantsHelper.OEPConnectionString);
            Assert.Empty(oep.GetTable<User_Student>().Where(s => s.UserId == user.UserId));
            Assert.Empty(oep.GetTable<User_Teacher>().Where(t => t.UserId == user.UserId));
        }

        [Fact]
        public void Post_WhenTenantDatabaseCannotBeWritten_SavesNoUser()
        {
            var data = new Lanrafen.SSO.Contract.DataContracts.RegisterData { UserName = "half-" + Guid.NewGuid(), FirstPassword = "secret" };
            string oep = ConstantsHelper.OEPConnectionString;
            // Adding Mode=ReadOnly makes SQLite refuse writes to the tenant database. The setting
            // is static, so finally restores it for the tests that follow.
            ConstantsHelper.OEPConnectionString = oep + ";Mode=ReadOnly";
            try
            {
                Assert.False(new RegisterService().Post(data));
            }
            finally
            {
                ConstantsHelper.OEPConnectionString = oep;
            }

            // No SSO user row may remain, so the SSO writes must be undone together with the
            // failed tenant writes.
            Assert.Empty(new DataContext().GetTable<User>().Where(u => u.UserName == data.UserName));
        }

        [Fact]
        public void CypherHelper_DecryptsWhatItEncrypts()
        {
            string encrypted = CypherHelper.Encrypt("密码Pa55");

            // The cipher text must differ from the input, and Decrypt must give back the text,
            // Chinese characters included.
            Assert.NotEqual("密码Pa55", encrypted);
            Assert.Equal("密码Pa55", CypherHelper.Decrypt(encrypted));
        }
    }
}
