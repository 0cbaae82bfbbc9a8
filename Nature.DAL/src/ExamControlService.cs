/*
 * Records a student's progress in one exam arrangement by updating the TestStudent row keyed by
 * TestArrangeID and StudentUserID. Each method runs a single UPDATE and returns true only when
 * some row changed. A false result means no matching row exists, because none of these methods
 * inserts one.
 */
namespace Nature.DAL
{
    using Nature.DAL.Util;
    using Nature.Model;

    public class ExamControlService
    {
        /// <summary>
        /// Overwrites FinishedProblems with the given total rather than adding to it.
        /// </summary>
        public static bool UpdateStudentFinishedProblems(int arrangeID, int studentUserID, int finishedProblems)
        {
            string cmdText = "Update TestStudent set FinishedProblems=@finishedProblems where TestArrangeID=@arrangeID and StudentUserID=@studentUserID";
            IDBHelper dBHelper = DBUtil.GetInstance();
            int count = dBHelper.ExecuteNonQuery(
                cmdText,  
                dBHelper.MakeInParam("finishedProblems", finishedProblems),
                dBHelper.MakeInParam("arrangeID", arrangeID),
                dBHelper.MakeInParam("studentUserID", studentUserID)
                );
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// LoginDate comes from the database's getdate(), not the application's clock, and
        /// CurPosition receives the ip string. isnull treats a never-set LoginTimes as 0, so NULL
        /// becomes 1 on the first call and 3 becomes 4 on a later one.
        /// </summary>
        public static bool UpdateStudentLoginInfo(int arrangeID, int studentUserID, string ip)
        {
            // update login ip,login date,login times;
            string cmdText = "Update TestStudent set CurPosition=@ip,LoginDate=getdate(),LoginTimes=isnull(LoginTimes,0)+1  where TestArrangeID=@arrangeID and StudentUserID=@studentUserID";
            IDBHelper dBHelper = DBUtil.GetInstance();
            int count = dBHelper.ExecuteNonQuery(
                cmdText, 
                dBHelper.MakeInParam("ip", ip),
                dBHelper.MakeInParam("arrangeID", arrangeID),
                dBHelper.MakeInParam("studentUserID", studentUserID)
                );
            if (count > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// CommitStatus is stored as given, and CommitDate is stamped with the database time on
        /// every call, so a repeated commit moves the date forward.
        /// </summary>
        public static bool UpdateStudentCommitInfo(int arrangeID, int studentUserID, int commitStatus)
        {
            // update student commit info;
            string cmdText = "Update TestStudent set CommitStatus=@commitStatus,CommitDate=getdate() where TestArrangeID=@arrangeID and StudentUserID=@studentUserID";
            IDBHelper dBHelper = DBUtil.GetInstance();           
            int count = dBHelper.ExecuteNonQuery(
                cmdText,  
                dBHelper.MakeInParam("commitStatus", commitStatus),
                dBHelper.MakeInParam("arrangeID", arrangeID),
                dBHelper.MakeInParam("studentUserID", studentUserID)
                );
            if (count > 0)
            {
                return true;
            }
            return false;
        }

    }
}
