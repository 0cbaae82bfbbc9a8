/*
 * Describes a student user row, with upper-case account properties such as USERID and NAME
 * alongside group, position and test arrangement fields. It is marked Serializable and stores
 * every value as set. Optional ids are nullable ints, so an absent value reads as null rather than
 * 0.
 */
using System;
namespace Nature.Model
{
	/// <summary>
	/// UserStudentsInfo:实体类
	/// </summary>
    [Serializable]
    public class UserStudentsInfo
    {
        public UserStudentsInfo()
        { }
        #region Model
        private int _userid;
        /// <summary>
        /// COURSEID, CreateID, DefaultSubjectID and TestarrangeId are int? and start null, whereas
        /// USERID and ROLE are plain ints that default to 0. Callers reading the nullable ones need
        /// HasValue or ?? before doing arithmetic.
        /// </summary>
        private int? _courseid;
        private string _name;
        private string _pwd;
        private int _role;
        private string _chinesename;
        private DateTime _lastupdated;
        private string _usercode;
        private DateTime? _created;
        private int? _createid;
        /// <summary>
        /// All string fields here lack initialisers and so start null, not string.Empty as in
        /// USERINFO.
        /// </summary>
        private string _password;
        private int? _defaultsubjectid;
        private string _groupname;
        private string _position;
        private string _testarrangename;
        private int? _testarrangeid;
        /// <summary>
        /// TestarrangeId and TestArrangeAame are filled independently, and nothing ties the name to
        /// the id.
        /// </summary>
        public int? TestarrangeId
        {
            set { _testarrangeid = value; }
            get { return _testarrangeid; }
        }
        public string TestArrangeAame
        {
            set { _testarrangename = value; }
            get { return _testarrangename; }
        }
        public string Position
        {
            set { _position = value; }
            get { return _position; }
        }
        public string Groupname
        {
            set { _groupname = value; }
            get { return _groupname; }
        }
        public int USERID
        {
            set { _userid = value; }
            get { return _userid; }
        }
        public int? COURSEID
        {
            set { _courseid = value; }
            get { return _courseid; }
        }
        public string NAME
        {
            set { _name = value; }
            get { return _name; }
        }
        /// <summary>
        /// PWD and Password map to separate fields, so setting one leaves the other unchanged.
        /// </summary>
        public string PWD
        {
            set { _pwd = value; }
            get { return _pwd; }
        }
        public int ROLE
        {
            set { _role = value; }
            get { return _role; }
        }
        public string CHINESENAME
        {
            set { _chinesename = value; }
            get { return _chinesename; }
        }
        /// <summary>
        /// LASTUPDATED is non-nullable and reads as DateTime.MinValue until set, while Created
        /// starts null.
        /// </summary>
        public DateTime LASTUPDATED
        {
            set { _lastupdated = value; }
            get { return _lastupdated; }
        }
        public string UserCode
        {
            set { _usercode = value; }
            get { return _usercode; }
        }
        public DateTime? Created
        {
            set { _created = value; }
            get { return _created; }
        }
        public int? CreateID
        {
            set { _createid = value; }
            get { return _createid; }
        }
        public string Password
        {
            set { _password = value; }
            get { return _password; }
        }
        public int? DefaultSubjectID
        {
            set { _defaultsubjectid = value; }
            get { return _defaultsubjectid; }
        }
        #endregion Model

    }
}
