/*
 * Pairs a user id with a course id and a role id in one mutable record; all three are ints that
 * default to 0 and accept any value without checks.
 */
namespace Nature.Model 
{
    /// <summary>
    /// CoursesUsers object for NATURE. 
    /// </summary>
    public class CoursesUsers
    {
        int userID;
        int courseID;
        int roleID;

        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        public int CourseID
        {
            get { return courseID; }
            set { courseID = value; }
        }

        public int RoleID
        {
            get { return roleID; }
            set { roleID = value; }
        }
    }
}
