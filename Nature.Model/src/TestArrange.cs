/*
 * Holds one test arrangement: its paper, admin user, begin and end times, flags and a student
 * count, as mutable fields behind plain properties. Being marked Serializable, it can go through
 * runtime serialization, which copies its fields, private ones included.
 */
using System;

namespace Nature.Model 
{
	/// <summary>
	/// TestArrange object for Nature. 
	/// </summary>
    [Serializable]
    public class TestArrange
    {
        #region Members
        private int _studentcount;
        /// <summary>
        /// This public field also backs AdminUserName, so writes through either are seen by both;
        /// it is null until set.
        /// </summary>
        public string _adminusername;
		private int _testarrangeid;
		private int _paperid;
		private int _adminuserid;
		private string _testarrangename;
		/// <summary>
		/// Both times are plain DateTime and read DateTime.MinValue until set; no check keeps begin
		/// before end.
		/// </summary>
		private DateTime _testbegintime;
		private DateTime _testendtime;
		private bool _begintestflag;
		private bool _alreadytest;
		/// <summary>
		/// IsFreeTimeStart and IsInRandomGroup are ints here, not bools, so any integer is stored
		/// as given.
		/// </summary>
		private int _isfreetimestart;
		private int _isinrandomgroup;
        #endregion


		#region Public_Properties
        public int Studentcount
        {
            set { _studentcount = value; }
            get { return _studentcount; }
        }

        public string AdminUserName
        {
            set { _adminusername = value; }
            get { return _adminusername; }
        }

		public int TestArrangeID
		{
			set{ _testarrangeid=value;}
			get{return _testarrangeid;}
		}

		public int PaperID
		{
			set{ _paperid=value;}
			get{return _paperid;}
		}

		public int AdminUserID
		{
			set{ _adminuserid=value;}
			get{return _adminuserid;}
		}

		public string TestArrangeName
		{
			set{ _testarrangename=value;}
			get{return _testarrangename;}
		}

		public DateTime TestBeginTime
		{
			set{ _testbegintime=value;}
			get{return _testbegintime;}
		}

		public DateTime TestEndTime
		{
			set{ _testendtime=value;}
			get{return _testendtime;}
		}

		public bool BeginTestFlag
		{
			set{ _begintestflag=value;}
			get{return _begintestflag;}
		}

		public bool AlreadyTest
		{
			set{ _alreadytest=value;}
			get{return _alreadytest;}
		}

		public int IsFreeTimeStart
		{
			set{ _isfreetimestart=value;}
			get{return _isfreetimestart;}
		}

		public int IsInRandomGroup
		{
			set{ _isinrandomgroup=value;}
			get{return _isinrandomgroup;}
        }
        
		#endregion
	}
}
