/*
 * Records that a given teacher user is linked to a given student user for a given paper, as three
 * int ids with no validation. The class is marked Serializable.
 */
using System;
namespace Nature.Model{

	/// <summary>
	/// PaperTeacherStudent:实体类
	/// </summary>
	[Serializable]
	public class PaperTeacherStudent
	{
		public PaperTeacherStudent()
		{}
		#region Model
		private int _paperid;
		private int _teacheruserid;
		private int _studentuserid;

		public int PaperID
		{
			set{ _paperid=value;}
			get{return _paperid;}
		}
		public int TeacherUserID
		{
			set{ _teacheruserid=value;}
			get{return _teacheruserid;}
		}
		public int StudentUserID
		{
			set{ _studentuserid=value;}
			get{return _studentuserid;}
		}
		#endregion Model

	}
}
