/*
 * Holds one student's state within a test arrangement: ids for the student, arrangement and paper,
 * name fields, a commit status and date, login data, a current position, a finished-problem count
 * and an Online flag. Marked Serializable, so runtime serialization copies all its fields; the
 * properties do no checks or updates of one another.
 */
using System;

namespace Nature.Model 
{
	/// <summary>
	/// TestStudent object for Nature. 
	/// </summary>
    [Serializable]
    public class TestStudent
    {
        #region Members
        private int _testarrangeid;
		private int _studentuserid;
		private int _paperid;
		/// <summary>
		/// These string fields have no initializers, so unlike the string.Empty defaults elsewhere
		/// in the model they read null until assigned.
		/// </summary>
		private string _position;
		private string _username;
		private string _chinesename;
		private int _commitstatus;
		/// <summary>
		/// CommitDate and LoginDate are nullable and read null until set; LoginTimes and
		/// FinishedProblems are plain counters that this class never increments.
		/// </summary>
		private DateTime? _commitdate;
        private DateTime? _logindate;
        private string _curposition;
        private int _logintimes;
        private int _finishedproblems;

        private bool _online;
        #endregion


		#region Public_Properties
		public int TestArrangeID
		{
			set{ _testarrangeid=value;}
			get{return _testarrangeid;} 
		}
		public int StudentUserID
		{
			set{ _studentuserid=value;}
			get{return _studentuserid;} 
		}
		public int PaperID
		{
			set{ _paperid=value;}
			get{return _paperid;} 
		}
		public string Position
		{
			set{ _position=value;}
			get{return _position;} 
		}
		public string UserName
		{
			set{ _username=value;}
			get{return _username;} 
		}
		public string ChineseName
		{
			set{ _chinesename=value;}
			get{return _chinesename;} 
		}
		public int CommitStatus
		{
			set{ _commitstatus=value;}
			get{return _commitstatus;} 
		}
		public DateTime? CommitDate
		{
			set{ _commitdate=value;}
			get{return _commitdate;} 
		}

        public DateTime? LoginDate
        {
            set { _logindate = value; }
            get { return _logindate; }
        }

        public int LoginTimes
        {
            set { _logintimes = value; }
            get { return _logintimes; }
        }

        public string CurPosition
        {
            set { _curposition = value; }
            get { return _curposition; }
        }

        public int FinishedProblems
        {
            set { _finishedproblems = value; }
            get { return _finishedproblems; }
        }

        public bool Online
        {
            set { _online = value; }
            get { return _online; }
        }
		#endregion
	}
}
