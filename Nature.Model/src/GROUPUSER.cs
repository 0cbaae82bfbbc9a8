/*
 * Links a group id to a user id as a plain mutable pair; both default to 0 and nothing here checks
 * that either refers to an existing record.
 */
namespace Nature.Model 
{
	/// <summary>
	/// GROUPUSER object for NATURE. 
	/// </summary>
    public class GROUPUSER
    {

        #region Members

        int groupID;

        int userID;

        #endregion

        #region Public_Properties

        public int GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        #endregion
    }
}
