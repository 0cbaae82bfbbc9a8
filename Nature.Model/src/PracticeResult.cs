/*
 * Holds the outcome of one problem within one practice: the answer text, whether it was scored,
 * the score, whether it was right and the time spent.
 */
namespace Nature.Model
{
	public class PracticeResult
	{
        public PracticeResult()
        {

        }
        public int PracticeID
		{
			get { return practiceID;  }
			set { practiceID = value; }
		}
		public int ProblemID
		{
			get { return problemID;  }
			set { problemID = value; }
		}
		public string Result
		{
			get { return result;  }
			set { result = value; }
		}
		/// <summary>
		/// Scored and Right are separate flags, both false by default, and Score stays 0 until it
		/// is set.
		/// </summary>
		public bool Scored
		{
			get { return scored;  }
			set { scored = value; }
		}
		public double Score
		{
			get { return score;  }
			set { score = value; }
		}
		public bool Right
		{
			get { return right;  }
			set { right = value; }
		}
		public int TimeSpend
		{
			get { return timeSpend;  }
			set { timeSpend = value; }
		}

		private int practiceID ;
		private int problemID ;
		private string result = string.Empty;
		private bool scored ;
		private double score ;
		private bool right ;
		private int timeSpend ;
	}
}
