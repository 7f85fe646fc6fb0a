/*
 * Further people records and link tables in the same namespace as the SSO entities. User_Tenant,
 * User_MemberLevel, User_Student and User_Teacher tie a user id to one other id each;
 * Tenant_Student and Tenant_Teacher tie tenants to students and teachers, while Student and
 * Teacher also carry a TenantId directly.
 */
using System;

namespace Lanrafen.SSO.Entity
{
    /// <summary>
    /// 用户租户
    /// </summary>
    public class User_Tenant
    {
        public Guid UserId { get; set; }
        public Guid TenantId { get; set; }
    }

    /// <summary>
    /// 用户会员级别
    /// </summary>
    public class User_MemberLevel
    {
        public Guid UserId { get; set; }
        public Guid MemberLevelId { get; set; }
    }

    /// <summary>
    /// 学生
    /// </summary>
    public class Student
    {
        public Guid StudentId { get; set; }
        public Guid TenantId { get; set; }
        public string ActualName { get; set; }
        public string MobilePhone { get; set; }
        public bool Sex { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// 用户学生
    /// </summary>
    public class User_Student
    {
        public Guid UserId { get; set; }
        public Guid StudentId { get; set; }
    }

    /// <summary>
    /// 教师
    /// </summary>
    public class Teacher
    {
        public Guid TeacherId { get; set; }
        public Guid TenantId { get; set; }
        public string TeacherName { get; set; }
        /// <summary>
        /// Named Mobile here, where Student and User use MobilePhone.
        /// </summary>
        public string Mobile { get; set; }
    }

    /// <summary>
    /// 用户教师
    /// </summary>
    public class User_Teacher
    {
        public Guid UserId { get; set; }
        public Guid TeacherId { get; set; }
    }

    /// <summary>
    /// 租户学生
    /// </summary>
    public class Tenant_Student
    {
        public Guid TenantId { get; set; }
        public Guid StudentId { get; set; }
    }

    /// <summary>
    /// 租户教师
    /// </summary>
    public class Tenant_Teacher
    {
        public Guid TenantId { get; set; }
        public Guid TeacherId { get; set; }
    }
}
