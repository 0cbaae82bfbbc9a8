/*
 * Tests the user, role, right, log, favourite and text-setting services on a database that
 * TestDb.Fresh rebuilds at the start of each test. Every id an assertion names therefore follows
 * from inserts made earlier in that same test. Groups, group members and exam arrangements are
 * written with raw SQL through TestDb.Scalar or the DBUtil helper. Later assertions depend on
 * earlier changes, so moving a step shifts the ids, names or counts expected after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class UserTests
    {
        /// <summary>
        /// Adds a user whose Chinese name defaults to the upper-cased login name and whose code is
        /// the name plus -code, and returns the new id. User("ann") thus yields ANN and ann-code,
        /// as asserted once the user is read back.
        /// </summary>
        private static int User(string name, string password = "pw", string chinese = null)
        {
            return USERService.AddUser(new USERINFO { Name = name, Password = password, ChineseName = chinese ?? name.ToUpperInvariant(), UserCode = name + "-code" });
        }

        [Fact]
        public void J23_UsersAreAddedFoundModifiedAndDropped()
        {
            TestDb.Fresh();
            int math = SUBJECTService.AddSubject(new SUBJECT { Name = "Math" });
            int algebra = COURSEService.AddCourse(new COURSE { Name = "Algebra" });
            int ann = User("ann"), bob = User("bob"), cat = User("cat");
            // On a fresh database this first group is assumed to get id 1, and the GROUPUSER rows
            // and every lookup by group 1 rely on that. cat joins no group, and the group
            // assertions below depend on this.
            TestDb.Scalar($"insert into GROUPINFO (NAME) values ('Class 1')");
            TestDb.Scalar($"insert into GROUPUSER (GROUPID,USERID) values (1,{ann})");
            TestDb.Scalar($"insert into GROUPUSER (GROUPID,USERID) values (1,{bob})");

            USERINFO read = USERService.GetUser(ann);
            Assert.Equal(("ann", "ANN", "ann-code", 0), (read.Name, read.ChineseName, read.UserCode, read.DefaultSubjectID));
            Assert.Null(USERService.GetUser(999));
            Assert.Equal(new[] { "ann", "bob", "cat" }, USERService.GetAllUsers().Select(u => u.Name));
            // Both checks return true when another user holds the value. Passing a user's own id
            // as a string excludes that user. The name check is expected to ignore case, so BOB
            // clashes with bob while ann is excluded.
            Assert.True(USERService.CheckUserCode("ann-code", null));
            Assert.False(USERService.CheckUserCode("ann-code", ann.ToString()));
            Assert.True(USERService.checkUserName("BOB", ann.ToString()));
            Assert.False(USERService.checkUserName("bob", bob.ToString()));

            read.ChineseName = "Anne";
            read.DefaultSubjectID = math;
            // A null password is expected to leave the stored one untouched, which the checkUser
            // call with pw confirms after the update.
            read.Password = null;
            Assert.True(USERService.ModifyUser(read));
            Assert.Equal(("Anne", math), (USERService.GetUser(ann).ChineseName, USERService.GetUser(ann).DefaultSubjectID));
            Assert.True(USERService.checkUser("ann", "pw"));
            USERINFO unnamed = USERService.GetUser(bob);
            (unnamed.ChineseName, unnamed.Password) = (null, null);
            Assert.True(USERService.ModifyUser(unnamed));
            Assert.Equal("", USERService.GetUser(bob).ChineseName);
            Assert.True(USERService.ModifyUserInfo(bob, "Robert", math, algebra));
            Assert.Equal(("Robert", algebra), (USERService.GetUser(bob).ChineseName, USERService.GetUser(bob).DefaultCourseID));
            // Subject 0 is expected to keep each user's current subject: ann still has math while
            // ann and cat both take algebra. An empty id list returns false.
            Assert.True(USERService.ModifyBulkUsersDefaultSubjectCourse(new List<int> { ann, cat }, 0, algebra));
            Assert.Equal((math, algebra, algebra), (USERService.GetUser(ann).DefaultSubjectID, USERService.GetUser(ann).DefaultCourseID, USERService.GetUser(cat).DefaultCourseID));
            Assert.False(USERService.ModifyBulkUsersDefaultSubjectCourse(new List<int>(), math, 0));

            Assert.Equal(new[] { "ann", "bob" }, USERService.GetUsersByGroupID(1).Rows.Cast<DataRow>().Select(r => (string)r["name"]));
            // Ids go in as one comma-joined string. cat is in no group, so only ann's row comes
            // back.
            DataTable groups = USERService.GetGroupUserByUserIDs(ann + "," + cat);
            Assert.Equal((ann, "Class 1"), ((int)groups.Rows[0]["UserID"], (string)groups.Rows[0]["GroupName"]));
            Assert.Single(groups.Rows.Cast<DataRow>());
            // Giving cat role 0 turns its IsAdminUser flag to 1. ann, with no role yet, reads 0 in
            // the first row.
            USERROLEService.AddUserRole(cat, 0);
            DataTable admins = USERService.GetIsAdminUserByUserIDs(ann + "," + cat);
            Assert.Equal(new[] { 0, 1 }, admins.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["IsAdminUser"])));
            DataTable defaults = USERService.GetDefaultSubjectCourseByUserIDs(ann + "," + bob);
            Assert.Equal(new object[] { "Algebra", "Algebra" }, defaults.Rows.Cast<DataRow>().Select(r => r["CourseName"]));
            Assert.Equal("Math", defaults.Rows[0]["SubjectName"]);

            CoursesUserService.AddCourseUser(bob, algebra);
            // cat is granted course -1 rather than algebra, yet is still expected among the users
            // accredited for algebra, next to bob.
            CoursesUserService.AddCourseUser(cat, -1);
            Assert.Equal(new[] { "bob", "cat" }, USERService.GetAccreditUser(algebra).Select(u => u.Name));
            // With bob's id and 1 as arguments only cat is expected, while two empty strings bring
            // back every user.
            Assert.Equal(new[] { "cat" }, USERService.GetUnAccreditUser(bob.ToString(), "1").Select(u => u.Name));
            Assert.Equal(new[] { "ann", "bob", "cat" }, USERService.GetUnAccreditUser("", "").Select(u => u.Name));
            // Of ann and bob, only ann has the Chinese name Anne, set earlier. With all three ids,
            // no name and root, cat drops out.
            Assert.Equal(new[] { "ann" }, USERService.GetUnAccreditUserByuserName(ann + "," + bob, "Anne", "1").Select(u => u.Name));
            Assert.Equal(new[] { "ann", "bob" }, USERService.GetUnAccreditUserByuserName(ann + "," + bob + "," + cat, null, "root").Select(u => u.Name));

            // Right 71 reaches ann both through her own role 5 and through group 1, which holds
            // role 5 and contains bob. Each user is still expected once.
            RolesRightsService.AddRolePermission(5, 71);
            USERROLEService.AddUserRole(ann, 5);
            GROUPROLEService.AddGroupRole(1, 5);
            Assert.Equal(new[] { "ann", "bob" }, USERService.GetUsersByRightItem(71).Select(u => u.Name));

            Assert.False(USERService.IsInExaming(bob));
            // The arrangement opens 20 minutes from now and closes 80 minutes from now, and select
            // @@identity returns its id. Once bob is seated in it, IsInExaming is expected true
            // although the window has not begun.
            int arrange = Convert.ToInt32(DBUtil.GetInstance().ExecuteScalar("insert into TestArrange (PaperID,TestBeginTime,TestEndTime) values (1,@b,@e) select @@identity",
                DBUtil.GetInstance().MakeInParam("b", DateTime.Now.AddMinutes(20)), DBUtil.GetInstance().MakeInParam("e", DateTime.Now.AddMinutes(80))));
            TestDb.Scalar($"insert into TestStudent (TestArrangeID,StudentUserID,PaperID) values ({arrange},{bob},1)");
            Assert.True(USERService.IsInExaming(bob));

            // Deleting bob also clears his course grants and group membership, leaving ann as
            // group 1's only member.
            Assert.True(USERService.DelUser(bob));
            Assert.Null(USERService.GetUser(bob));
            Assert.Empty(CoursesUserService.GetCoursesByuserID(bob));
            Assert.Equal(new[] { "ann" }, USERService.GetUsersByGroupID(1).Rows.Cast<DataRow>().Select(r => (string)r["name"]));
        }

        /// <summary>
        /// Password checks are case-sensitive and unknown users fail. getUserID returns 0 on a
        /// mismatch, and changing ann's password must leave bob's identical one working.
        /// </summary>
        [Fact]
        public void PasswordsAreCheckedAndChanged()
        {
            TestDb.Fresh();
            int ann = User("ann", "secret");
            User("bob", "secret");
            Assert.True(USERService.checkUser("ann", "secret"));
            Assert.False(USERService.checkUser("ann", "Secret"));
            Assert.False(USERService.checkUser("nobody", "secret"));
            Assert.Equal(ann, USERService.getUserID("ann", "secret"));
            Assert.Equal(0, USERService.getUserID("ann", "wrong"));
            Assert.True(USERService.CheckPwd(ann, "secret"));
            Assert.True(USERService.ModifyPwd(ann, "n3w"));
            Assert.False(USERService.CheckPwd(ann, "secret"));
            Assert.True(USERService.CheckPwd(ann, "n3w"));
            Assert.True(USERService.checkUser("bob", "secret"));
            // ModifyUser with a non-null password changes it together with the login name, so the
            // new pair logs in.
            USERINFO renamed = USERService.GetUser(ann);
            renamed.Name = "anna";
            renamed.Password = "again";
            Assert.True(USERService.ModifyUser(renamed));
            Assert.True(USERService.checkUser("anna", "again"));
        }

        [Fact]
        public void UsersArePagedByGroupAndName()
        {
            TestDb.Fresh();
            // Six users alternate Chinese names even and odd. ids[0] to ids[3] join group 1,
            // ids[4] joins group 2 and ids[5] joins none.
            var ids = Enumerable.Range(0, 6).Select(i => User("user" + i, chinese: i % 2 == 0 ? "even" : "odd")).ToArray();
            foreach (int id in ids.Take(5))
            {
                TestDb.Scalar($"insert into GROUPUSER (GROUPID,USERID) values ({(id == ids[4] ? 2 : 1)},{id})");
            }
            int count;
            // The third argument is a row offset, not a page number: offsets 0 and 2 with size 2
            // give consecutive pairs. count reports all 4 members of group 1.
            Assert.Equal(new[] { ids[0], ids[1] }, USERService.GetUsersByGroupIDs("1", null, 0, 2, out count).Select(u => u.UserID));
            Assert.Equal(4, count);
            Assert.Equal(new[] { ids[2], ids[3] }, USERService.GetUsersByGroupIDs("1", null, 2, 2, out count).Select(u => u.UserID));
            // Across groups 1 and 2 the filter EVEN matches even ignoring case, giving ids 0, 2
            // and 4, so count is 3. Offset 1 then skips ids[0].
            Assert.Equal(new[] { ids[2], ids[4] }, USERService.GetUsersByGroupIDs("1,2", "EVEN", 1, 5, out count).Select(u => u.UserID));
            Assert.Equal(3, count);
            // Null groups, no name and size 0 return all six users, including ids[5], who is in no
            // group.
            Assert.Equal(6, USERService.GetUsersByGroupIDs(null, null, 0, 0, out count).Count);
            Assert.Equal(6, count);
        }

        [Fact]
        public void J24_RolesAreAddedModifiedAndDropped()
        {
            TestDb.Fresh();
            // A fresh database already holds roles -1 and 0, so the roles added next get ids 1 and
            // 2.
            Assert.Equal(new[] { -1, 0 }, ROLEADMINService.GetAllRoles().Select(r => r.RoleID).OrderBy(i => i));
            int teacher = ROLEADMINService.AddRole(new ROLEADMIN { RoleName = "Teacher", Permission = 3, Description = "teaches" });
            Assert.Equal(1, teacher);
            Assert.Equal(2, ROLEADMINService.AddRole(new ROLEADMIN { RoleName = "Marker" }));
            ROLEADMIN read = ROLEADMINService.GetRoleByID(teacher);
            Assert.Equal(("Teacher", 3, "teaches"), (read.RoleName, read.Permission, read.Description));
            Assert.Null(ROLEADMINService.GetRoleByID(99));
            read.RoleName = "Lecturer";
            Assert.True(ROLEADMINService.ModifyRole(read));
            Assert.Equal("Lecturer", ROLEADMINService.GetRoleByID(teacher).RoleName);
            // Role 0 keeps its name Administrator through a modify but still takes the new
            // Permission. An unknown id returns false.
            Assert.True(ROLEADMINService.ModifyRole(new ROLEADMIN { RoleID = 0, RoleName = "Renamed", Permission = 9 }));
            Assert.Equal(("Administrator", 9), (ROLEADMINService.GetRoleByID(0).RoleName, ROLEADMINService.GetRoleByID(0).Permission));
            Assert.False(ROLEADMINService.ModifyRole(new ROLEADMIN { RoleID = 99, RoleName = "x" }));

            RolesRightsService.AddRolePermission(teacher, 7);
            USERROLEService.AddUserRole(1, teacher);
            GROUPROLEService.AddGroupRole(1, teacher);
            // Deleting the role also removes the right, user and group links set up just above,
            // leaving all three tables empty.
            Assert.True(ROLEADMINService.DelRole(teacher));
            Assert.Null(ROLEADMINService.GetRoleByID(teacher));
            Assert.Empty(RolesRightsService.GetAllRolePermission());
            Assert.Empty(USERROLEService.GetAllGroupUsers());
            Assert.Empty(GROUPROLEService.GetAllGroupRoles());
        }

        [Fact]
        public void J25_UserRoles()
        {
            TestDb.Fresh();
            // Adding the same pair twice still returns true but stores one row, so four adds leave
            // three rows.
            Assert.True(USERROLEService.AddUserRole(1, 5));
            Assert.True(USERROLEService.AddUserRole(1, 5));
            Assert.True(USERROLEService.AddUserRole(1, 6));
            Assert.True(USERROLEService.AddUserRole(2, 5));
            Assert.Equal(3, USERROLEService.GetAllGroupUsers().Count);
            Assert.Equal(6, USERROLEService.GetUserRole(1, 6).RoleID);
            Assert.Null(USERROLEService.GetUserRole(2, 6));
            Assert.Equal(new[] { 5, 6 }, USERROLEService.GetRolessByUserID(1));
            TestDb.Scalar("insert into GROUPUSER (GROUPID,USERID) values (3,2)");
            GROUPROLEService.AddGroupRole(3, 7);
            GROUPROLEService.AddGroupRole(3, 5);
            // User 2 holds role 5 directly and roles 7 and 5 through group 3. The union comes back
            // without duplicates, sorted here because its order is not asserted.
            Assert.Equal(new[] { 5, 7 }, USERROLEService.GetRoles(2).OrderBy(i => i));
            Assert.True(USERROLEService.DelUserRole(1, 5));
            // Deletes return false once nothing matches, whether for one pair or for all of a
            // user's roles.
            Assert.False(USERROLEService.DelUserRole(1, 5));
            Assert.True(USERROLEService.DelUserRoleByUserID(1));
            Assert.False(USERROLEService.DelUserRoleByUserID(1));
            Assert.Equal(new[] { 2 }, USERROLEService.GetAllGroupUsers().Select(u => u.UserID));
        }

        [Fact]
        public void J26_GroupRoles()
        {
            TestDb.Fresh();
            Assert.True(GROUPROLEService.AddGroupRole(1, 5));
            Assert.True(GROUPROLEService.AddGroupRole(1, 6));
            Assert.True(GROUPROLEService.AddGroupRole(2, 6));
            Assert.Equal(3, GROUPROLEService.GetAllGroupRoles().Count);
            Assert.Equal(2, GROUPROLEService.GetGrouRole(2, 6).GroupID);
            Assert.Null(GROUPROLEService.GetGrouRole(2, 5));
            Assert.Equal(new[] { 5, 6 }, GROUPROLEService.GetGroupRoleByGroupID(1));
            Assert.Equal(new[] { 1, 2 }, GROUPROLEService.GetGroupRoleByRoleID(6));
            // User 9 sits in groups 1 and 2, whose roles 5, 6 and 6 are expected to collapse to 5
            // and 6.
            TestDb.Scalar("insert into GROUPUSER (GROUPID,USERID) values (1,9)");
            TestDb.Scalar("insert into GROUPUSER (GROUPID,USERID) values (2,9)");
            Assert.Equal(new[] { 5, 6 }, GROUPROLEService.GetRoleIDsByUserID(9).OrderBy(i => i));
            // Non-numeric entries such as x are skipped and spaces after commas are tolerated.
            // Role ids give distinct groups, but group ids give roles with duplicates kept. Empty
            // or null input yields an empty list.
            Assert.Equal(new[] { 1, 2 }, GROUPROLEService.GetCommonGroupIDbyRoleID("5,6,x").OrderBy(i => i));
            Assert.Equal(new[] { 5, 6, 6 }, GROUPROLEService.GetCommonRoleIDbyGroupIDs("1, 2").OrderBy(i => i));
            Assert.Empty(GROUPROLEService.GetCommonGroupIDbyRoleID(""));
            Assert.Empty(GROUPROLEService.GetCommonRoleIDbyGroupIDs(null));
            Assert.True(GROUPROLEService.DelGroupRole(1, 5));
            Assert.False(GROUPROLEService.DelGroupRole(1, 5));
            // Removing role 6 everywhere leaves group 1 with no roles, so deleting by group 1
            // returns false.
            Assert.True(GROUPROLEService.DelGroupRoleByRoleID(6));
            Assert.False(GROUPROLEService.DelGroupRoleByGroupID(1));
            Assert.Empty(GROUPROLEService.GetAllGroupRoles());
        }

        [Fact]
        public void J27_RoleRights()
        {
            TestDb.Fresh();
            Assert.True(RolesRightsService.AddRolePermission(1, 10));
            Assert.True(RolesRightsService.AddRolePermission(1, 11));
            Assert.True(RolesRightsService.AddRolePermission(2, 11));
            Assert.Equal(3, RolesRightsService.GetAllRolePermission().Count);
            // Role 1 has rights 10 and 11 and role 2 has 11. The x is skipped and 11 is expected
            // once.
            Assert.Equal(new[] { 10, 11 }, RolesRightsService.GetPermissionIDsByroleIDs("1, x,2").OrderBy(i => i));
            Assert.Empty(RolesRightsService.GetPermissionIDsByroleIDs("x"));
            Assert.Equal(11, RolesRightsService.GetRolePermission(2, 11).RightItemID);
            Assert.Null(RolesRightsService.GetRolePermission(2, 10));
            Assert.True(RolesRightsService.DelRolePermission(1, 10));
            Assert.False(RolesRightsService.DelRolePermission(1, 10));
            // Role 1 still holds right 11 after the single delete, and this bulk delete removes
            // it, leaving role 2's row.
            Assert.True(RolesRightsService.DelRolePermissionByRoleID(1));
            Assert.Equal(new[] { 2 }, RolesRightsService.GetAllRolePermission().Select(r => r.RoleID));
        }

        [Fact]
        public void J28_UserRights()
        {
            TestDb.Fresh();
            // The check is false for a user with no direct permissions and true once any exist.
            Assert.False(UsersRightsService.checkUserRights(1));
            Assert.True(UsersRightsService.AddUserPermission(1, 10));
            Assert.True(UsersRightsService.AddUserPermission(1, 11));
            Assert.True(UsersRightsService.AddUserPermission(2, 11));
            Assert.True(UsersRightsService.checkUserRights(1));
            Assert.Equal(3, UsersRightsService.GetAllUserPermission().Count);
            Assert.Equal(new[] { 10, 11 }, UsersRightsService.GetPermissionIDsByuserID(1));
            Assert.Equal(11, UsersRightsService.GetUserPermission(2, 11).RightItemID);
            Assert.Null(UsersRightsService.GetUserPermission(2, 10));
            Assert.True(UsersRightsService.DelUserPermission(1, 10));
            Assert.False(UsersRightsService.DelUserPermission(1, 10));
            Assert.Equal(new[] { 11 }, UsersRightsService.GetPermissionIDsByuserID(1));
        }

        [Fact]
        public void J29_UserLogs()
        {
            TestDb.Fresh();
            int ann = User("ann"), bob = User("bob");
            TestDb.Scalar($"insert into GROUPUSER (GROUPID,USERID) values (1,{bob})");
            // ann logs in at the base time, and bob logs in an hour later and out an hour after
            // that, giving log ids 1, 2 and 3.
            DateTime day = new DateTime(2024, 3, 1, 9, 0, 0);
            Assert.True(USERLOGService.WriteUserLog(ann, day, "10.0.0.1", "login", "ok", "p=1"));
            Assert.True(USERLOGService.WriteUserLog(bob, day.AddHours(1), "10.0.0.2", "login", "ok", ""));
            Assert.True(USERLOGService.WriteUserLog(bob, day.AddHours(2), "10.0.0.2", "logout", "bye", ""));
            List<USERLOG> all = USERLOGService.GetUserLogs();
            Assert.Equal(("10.0.0.1", "login", day), (all[0].Ip, all[0].Action, all[0].ActionTime));
            // GetUserLogs lists oldest first, while GetLogIDs returns ids newest first.
            Assert.Equal(new[] { 3, 2, 1 }, USERLOGService.GetLogIDs());
            Assert.Equal(new[] { 3, 2 }, USERLOGService.GetLogIDs(bob, null, null));
            // User 0 means any user, and both time bounds are inclusive, so logs at exactly the
            // start and end are returned.
            Assert.Equal(new[] { 2, 1 }, USERLOGService.GetLogIDs(0, day, day.AddHours(1)));
            // Only bob is in group 1, and with 1, user 0 and action login the result is his login,
            // id 2.
            Assert.Equal(new[] { 2 }, USERLOGService.GetLogIDs(1, 0, "login", null, null));
            Assert.Equal(new[] { 3 }, USERLOGService.GetLogIDs(0, bob, null, day.AddHours(2), null));
            // Logs come back newest first with name and Chinese name filled in. The string form
            // skips x and tolerates the leading space, and an empty string gives nothing.
            List<USERLOG> named = USERLOGService.GetUserLogsByIDs(new[] { 1, 3 });
            Assert.Equal(new[] { ("bob", "BOB"), ("ann", "ANN") }, named.Select(l => (l.Name, l.ChineseName)));
            Assert.Equal(new[] { 2 }, USERLOGService.GetUserLogsByIDs(" 2, x").Select(l => l.LogID));
            Assert.Empty(USERLOGService.GetUserLogsByIDs(""));
            // First argument 1 with action logout removes only bob's logout, id 3. All zeros and
            // nulls then remove every log.
            Assert.True(USERLOGService.DeleteUserLogs(1, 0, "logout", null, null));
            Assert.Equal(new[] { 2, 1 }, USERLOGService.GetLogIDs());
            Assert.True(USERLOGService.DeleteUserLogs(0, 0, null, null, null));
            Assert.Empty(USERLOGService.GetLogIDs());
        }

        [Fact]
        public void J30_FavouriteTypes()
        {
            TestDb.Fresh();
            // AddType returns the new id and the list keeps insertion order. The name check
            // ignores case and excludes the id passed as a string.
            int hard = USERFAVORITETYPEService.AddType("hard", "red", 1);
            int later = USERFAVORITETYPEService.AddType("later", "blue", 1);
            Assert.Equal(new[] { "hard", "later" }, USERFAVORITETYPEService.GetFavoriteTypes().Select(t => t.Name));
            Assert.Equal("red", USERFAVORITETYPEService.GetFavoriteTypeByID(hard).Color);
            Assert.Null(USERFAVORITETYPEService.GetFavoriteTypeByID(99));
            Assert.True(USERFAVORITETYPEService.CheckMarkName("HARD", null));
            Assert.False(USERFAVORITETYPEService.CheckMarkName("hard", hard.ToString()));
            Assert.True(USERFAVORITETYPEService.CheckMarkName("hard", later.ToString()));
            Assert.True(USERFAVORITETYPEService.ModifyType(later, "soon", "green"));
            Assert.Equal(("soon", "green"), (USERFAVORITETYPEService.GetFavoriteTypeByID(later).Name, USERFAVORITETYPEService.GetFavoriteTypeByID(later).Color));
            Assert.True(USERFAVORITETYPEService.DelType(hard));
            Assert.False(USERFAVORITETYPEService.DelType(hard));
            Assert.Single(USERFAVORITETYPEService.GetFavoriteTypes());
        }

        [Fact]
        public void J31_UserProblems()
        {
            TestDb.Fresh();
            // The first call creates the row for user 1 and problem 100 and the second updates it.
            // A row made this way reads back Point -1.
            Assert.True(USERPROBLEMService.SetFavoriteType(1, 100, 5));
            Assert.Equal(5, USERPROBLEMService.GetAnswerByID(1, 100).FavoriteID);
            Assert.True(USERPROBLEMService.SetFavoriteType(1, 100, 6));
            Assert.Equal(6, USERPROBLEMService.GetAnswerByID(1, 100).FavoriteID);
            Assert.Single(USERPROBLEMService.GetAllUserProblems());
            Assert.Equal(-1, USERPROBLEMService.GetAllUserProblems()[0].Point);

            Assert.True(USERPROBLEMService.SetDescription(1, 100, 4, "tricky"));
            USERPROBLEM noted = USERPROBLEMService.GetAnswerByID(1, 100);
            Assert.Equal((6, 4, "tricky"), (noted.FavoriteID, noted.Point, noted.Description));
            Assert.Null(USERPROBLEMService.GetAnswerByID(1, 999));
            USERPROBLEMService.SetFavoriteType(1, 200, 6);
            USERPROBLEMService.SetFavoriteType(1, 300, 6);
            Assert.Equal(3, USERPROBLEMService.GetproblemCountByMarkID(6));
            // ProblemUnMarked returns the favourite id as a string, and an empty string once that
            // id is 0.
            Assert.Equal("6", USERPROBLEMService.ProblemUnMarked(1, 100));
            // CencelFavoriteType writes its first argument as the favourite id: 7 lands on 100 and
            // 200 and the x is skipped. Later, 0 clears the mark on 300.
            Assert.True(USERPROBLEMService.CencelFavoriteType(7, 1, "100,x,200"));
            Assert.Equal(2, USERPROBLEMService.GetproblemCountByMarkID(7));
            // Every problem marked 7 moves over to 8, so the counts become 0 and 2.
            Assert.True(USERPROBLEMService.DelFavoriteType(7, 8));
            Assert.Equal((0, 2), (USERPROBLEMService.GetproblemCountByMarkID(7), USERPROBLEMService.GetproblemCountByMarkID(8)));
            Assert.True(USERPROBLEMService.CencelFavoriteType(0, 1, "300"));
            Assert.Equal("", USERPROBLEMService.ProblemUnMarked(1, 300));
            // A description on a problem with no row creates one with favourite id 0. The final
            // list for problems 100 to 400 reads 8, 8, 0, 0.
            Assert.True(USERPROBLEMService.SetDescription(1, 400, 2, "unmarked"));
            Assert.Equal((0, 2), (USERPROBLEMService.GetAnswerByID(1, 300).FavoriteID, USERPROBLEMService.GetAnswerByID(1, 400).Point));
            Assert.Equal(new[] { 8, 8, 0, 0 }, USERPROBLEMService.GetAllUserProblems().Select(p => p.FavoriteID));
            Assert.True(USERPROBLEMService.DelUserPermission(1, 300));
            Assert.False(USERPROBLEMService.DelUserPermission(1, 300));
        }

        [Fact]
        public void J32_TextSettings()
        {
            TestDb.Fresh();
            Assert.False(TextSettingsService.IsExist(3));
            // Last argument 0 inserts the unnamed setting, which reads back with an empty name. 1
            // updates it, and updating a user with no row returns false.
            Assert.True(TextSettingsService.UpdateOrInsertTextSetting(3, "<a/>", 0));
            Assert.True(TextSettingsService.IsExist(3));
            UserTextSetting loaded = TextSettingsService.LoadTextSettings(3);
            Assert.Equal((3, "", "<a/>"), (loaded.Userid, loaded.Name, loaded.Settings));
            Assert.True(TextSettingsService.UpdateOrInsertTextSetting(3, "<b/>", 1));
            Assert.Equal("<b/>", TextSettingsService.LoadTextSettings(3).Settings);
            Assert.False(TextSettingsService.UpdateOrInsertTextSetting(4, "<c/>", 1));

            // The list maps id to name, so the unnamed row shows as an empty value and indexing by
            // id returns the name. Deleting the named one leaves just the unnamed row.
            int named = TextSettingsService.AddTextSettings(3, "big", "<big/>");
            Assert.Equal(new[] { "", "big" }, TextSettingsService.GetTextSetingsListByUserID(3).Values);
            Assert.Equal("<big/>", TextSettingsService.GetTextSettingsByID(named));
            Assert.True(TextSettingsService.ModifyTextSettings(named, "huge", "<huge/>"));
            Assert.Equal("huge", TextSettingsService.GetTextSetingsListByUserID(3)[named]);
            Assert.True(TextSettingsService.DelType(named));
            Assert.False(TextSettingsService.DelType(named));
            Assert.Single(TextSettingsService.GetTextSetingsListByUserID(3));
        }
    }
}
