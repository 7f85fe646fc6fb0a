/*
 * Registers a new account by building all of its rows in memory first and then saving them to two
 * databases together. The user gets a sequential id, the default tenant, type, status, role and
 * member level, and two application-system logins (web and app stage) that reuse its encrypted
 * password. Student or teacher rows, each with a role, a link to the user and a tenant link, are
 * added only when the matching flag is set. User, role and login rows go to the default context;
 * tenant, member-level, student and teacher rows go to the one opened on the OEP connection
 * string, and both are submitted inside one TransactionScope.
 */
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract;
using Lanrafen.SSO.Contract.DataContracts;
using Lanrafen.SSO.Entity;
using MyBasicLib;
using MyBasicLib.Data.ORMLiteV2;
using MyBasicLib.Utilities.Log;
using System;
using System.Transactions;

namespace Lanrafen.SSO.Business
{
    public class RegisterService:IRegisterService
    {
        /// <summary>
        /// Returns fixed defaults, with student and reader preselected, for any id; nothing is read
        /// from storage.
        /// </summary>
        public RegisterData Get(Guid id)
        {
            return new RegisterData()
            {
                IsSelectedStudent = true,
                IsReader=true
            };
        }

        /// <summary>
        /// Returns true once both contexts are submitted and the scope completed, and false after
        /// logging any exception raised while inserting or submitting. Building the objects happens
        /// before the try, so an exception there, such as from a null data, reaches the caller
        /// instead.
        /// </summary>
        public bool Post(RegisterData data)
        {
            // dcapp uses the default connection and dctenant the OEP one; each entity must be
            // inserted through the context whose database holds its table.
            DataContext dcapp = new DataContext();
            DataContext dctenant = new DataContext(ConstantsHelper.OEPConnectionString);

            //构造用户
            User user = new User()
            {
                UserId = NativeMethods.UuidCreateSequential(),
                TenantId = ConstantsHelper.DefaultVirtualTenantId.ObjectToGuid(),
                IsDisabled = false,
                UserName = data.UserName,
                UserPwd = CypherHelper.Encrypt(data.FirstPassword),
                UserType = ConstantsHelper.DefaultUserTypeId.ObjectToGuid(),
                MobilePhone = data.MobilePhone,
                RegisterTime = DateTime.Now,
                Status = ConstantsHelper.DefaultUserStatusId.ObjectToGuid(),
                Sex = true,
                Validate=false

            };

            // Both login rows copy user.UserPwd, so they store the same value Encrypt returned for
            // the user.
            ApplicationSystem_User app_UserWeb = new ApplicationSystem_User()
            {
                ApplicationSystemId = ConstantsHelper.DefaultStageWebSystemId.ObjectToGuid(),
                UserId = user.UserId,
                UserName = user.UserName,
                Password = user.UserPwd,
                IsEnabled = true
            };
            ApplicationSystem_User app_UserApp = new ApplicationSystem_User()
            {
                ApplicationSystemId = ConstantsHelper.DefaultStageAppSystemId.ObjectToGuid(),
                UserId = user.UserId,
                UserName = user.UserName,
                Password = user.UserPwd,
                IsEnabled = true
            };

            // Every user gets the default user role; student and teacher roles are extra User_Role
            // rows for the same UserId.
            User_Role user_Role_User = new User_Role()
            {
                RoleId = ConstantsHelper.DefaultUserRoleId.ObjectToGuid(),
                UserId = user.UserId
            };

            User_Tenant user_Tenant = new User_Tenant()
            {
                UserId = user.UserId,
                TenantId = user.TenantId
            };


            User_MemberLevel user_MemberLevel = new User_MemberLevel()
            {
                UserId = user.UserId,
                MemberLevelId = ConstantsHelper.DefaultMemberLevelId.ObjectToGuid()
            };




            //构造学生
            User_Role user_Role_Student = null;
            // These stay null unless their flag is set; the IsNotEmpty checks below decide whether
            // each one is inserted.
            Student student = null;
            User_Student user_Student = null;

            Teacher teacher = null;
            User_Role user_Role_Teacher = null;
            User_Teacher user_Teacher = null;
            //这里表示有可能 是不同的租户
            Tenant_Student tenant_Student = null;

            Tenant_Teacher tenant_Teacher = null;
            if (data.IsSelectedStudent)
            {
                user_Role_Student = new User_Role()
                {
                    RoleId = ConstantsHelper.DefaultStudentRoleId.ObjectToGuid(),
                    UserId = user.UserId
                };

                // A second sequential id, shared by student, user_Student and tenant_Student so
                // the three rows point at one another.
                student = new Student()
                {
                    TenantId = user.TenantId,
                    StudentId = NativeMethods.UuidCreateSequential(),
                    IsEnabled = true,
                    ActualName = user.UserName,
                    MobilePhone = user.MobilePhone,
                    Sex=true
                };

                user_Student = new User_Student()
                {
                    UserId = user.UserId,
                    StudentId = student.StudentId
                };

                //这里表示有可能 是不同的租户
                tenant_Student = new Tenant_Student()
                {
                    TenantId = student.TenantId,
                    StudentId = student.StudentId
                };
            }

            //构造教师
            if (data.IsSelectedTeacher)
            {
                user_Role_Teacher = new User_Role()
                {
                    RoleId = ConstantsHelper.DefaultTeacherRoleId.ObjectToGuid(),
                    UserId = user.UserId
                };

                // The teacher reuses the user's tenant, name and mobile; its new TeacherId ties
                // user_Teacher and tenant_Teacher to it.
                teacher = new Teacher()
                {
                    TeacherId = NativeMethods.UuidCreateSequential(),
                    TenantId = user.TenantId,
                    TeacherName = user.UserName,
                    Mobile = user.MobilePhone
                };

                user_Teacher = new User_Teacher()
                {
                    UserId = user.UserId,
                    TeacherId = teacher.TeacherId
                };

                tenant_Teacher = new Tenant_Teacher()
                {
                    TenantId = teacher.TenantId,
                    TeacherId = teacher.TeacherId
                };
            }




            //开始保存
            try
            {
                // Rows are added to the two contexts here, user first, and submitted together
                // below.
                dcapp.Insert<User>(user);
                dcapp.Insert<ApplicationSystem_User>(app_UserWeb);
                dcapp.Insert<ApplicationSystem_User>(app_UserApp);
                dcapp.Insert<User_Role>(user_Role_User);
                if (user_Role_Student.IsNotEmpty())
                {
                    dcapp.Insert<User_Role>(user_Role_Student);
                }
                if (user_Role_Teacher.IsNotEmpty())
                {
                    dcapp.Insert<User_Role>(user_Role_Teacher);
                }
                dctenant.Insert<User_Tenant>(user_Tenant);
                dctenant.Insert<User_MemberLevel>(user_MemberLevel);

                if (student.IsNotEmpty())
                {
                    dctenant.Insert<Student>(student);
                }
                if (user_Student.IsNotEmpty())
                {
                    dctenant.Insert<User_Student>(user_Student);
                }
                if (teacher.IsNotEmpty())
                {
                    dctenant.Insert<Teacher>(teacher);
                }
                if (user_Teacher.IsNotEmpty())
                {
                    dctenant.Insert<User_Teacher>(user_Teacher);
                }
                if (tenant_Student.IsNotEmpty())
                {
                    dctenant.Insert<Tenant_Student>(tenant_Student);
                }
                if (tenant_Teacher.IsNotEmpty())
                {
                    dctenant.Insert<Tenant_Teacher>(tenant_Teacher);
                }
                //两个库在一个事务中提交，一个失败则都回滚
                using (var scope = new TransactionScope())
                {
                    // If either SubmitChanges throws, Complete is skipped, the scope is disposed
                    // without completing, and the catch returns false.
                    dcapp.SubmitChanges();
                    dctenant.SubmitChanges();
                    scope.Complete();
                }
            }
            catch (Exception e)
            {
                // Only the stack trace is logged, not the exception message.
                new FileLogger().Error(e.StackTrace);
                return false;
            }
            return true;
           

        }
    }
}
