/*
 * Holds one favorite type owned by a user: ids for the entry and its user plus a Name and Color
 * string, both starting as string.Empty. Color is stored as a raw string with no format check.
 */
namespace Nature.Model 
{
    /// <summary>
    /// USERFAVORITETYPE object for NATURE. 
    /// </summary>
    public class USERFAVORITETYPE
    {
        #region Members

        int favoriteID;

        int userID;

        string name = string.Empty;

        string color = string.Empty;

        #endregion

        #region Public_Properties

        public int FavoriteID
        {
            get { return favoriteID; }
            set { favoriteID = value; }
        }

        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Color
        {
            get { return color; }
            set { color = value; }
        }

        #endregion
    }
}
