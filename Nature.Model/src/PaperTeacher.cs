/*
 * Assigns a teacher user to a paper together with a scoring rule string, all settable. The class
 * is marked Serializable so serializers that require that attribute can use it, and ScoreRule
 * starts as null.
 */
using System;
namespace Nature.Model{

	/// <summary>
	/// PaperTeacher:实体类
	/// </summary>
	[Serializable]
	public class PaperTeacher
	{
		public PaperTeacher()
		{}
		#region Model
		private int _paperid;
		private int _teacheruserid;
		private string _scorerule;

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
		public string ScoreRule
		{
			set{ _scorerule=value;}
			get{return _scorerule;}
		}
		#endregion Model

	}
}
