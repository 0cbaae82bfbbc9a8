/*
 * Holds one student's answers and marking outcome for one paper as plain settable properties, with
 * no validation or behaviour of its own.
 */
namespace Nature.Model
{
	public class Answersheet
	{
        public Answersheet()
        {

        }
		public int PaperID
		{
			get { return _paperid;  }
			set { _paperid = value; }
		}
		public string StudentId
		{
			get { return _studentid;  }
			set { _studentid = value; }
		}
		public string StudentName
		{
			get { return _studentname;  }
			set { _studentname = value; }
		}
		public string Results
		{
			get { return _results;  }
			set { _results = value; }
		}
		public double Score
		{
			get { return _score;  }
			set { _score = value; }
		}
		public string Notes
		{
			get { return _notes;  }
			set { _notes = value; }
		}
		public bool Passed
		{
			get { return _passed;  }
			set { _passed = value; }
		}
		public bool Scored
		{
			get { return _scored;  }
			set { _scored = value; }
		}

		private int _paperid;
		/// <summary>
		/// These string fields have no initialisers and so start as null, unlike most entities
		/// here, which default to string.Empty. Callers must handle a null Results, Notes or name
		/// until each is set.
		/// </summary>
		private string _studentid;
		private string _studentname;
		private string _results;
		private string _notes;
		private double _score = 0d;
		private bool _scored = false;
		private bool _passed = false;
	}
}
