/*
 * Records that a given teacher user handles a given problem on a given paper, as three int ids. It
 * is marked Serializable and does no validation.
 */
using System;
namespace Nature.Model{

	/// <summary>
	/// PaperTeacherProblem:实体类
	/// </summary>
	[Serializable]
	public class PaperTeacherProblem
	{
		public PaperTeacherProblem()
		{}
		#region Model
		private int _paperid;
		private int _teacheruserid;
		private int _problemid;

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
		public int ProblemID
		{
			set{ _problemid=value;}
			get{return _problemid;}
		}
		#endregion Model

	}
}
