/*
 * Records the value of one feature for one problem within a subject, together with difficulty and
 * division figures and a last-update time.
 */
using System;

namespace Nature.Model
{
	public class PROBLEMSFEATURES
	{
        public PROBLEMSFEATURES()
        {

        }
        public int ProblemID
		{
			get { return problemID;  }
			set { problemID = value; }
		}
		public int FeatureID
		{
			get { return featureID;  }
			set { featureID = value; }
		}
		public int SubjectID
		{
			get { return subjectID;  }
			set { subjectID = value; }
		}
		public float Value
		{
			get { return value;  }
			// The backing field shares the name value with the setter's implicit parameter, so the
			// setter must write this.value. A plain value = value would only assign the parameter
			// to itself and leave the field unchanged.
			set { this.value = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}
		public float Difficulty
		{
			get { return difficulty;  }
			set { difficulty = value; }
		}
		public float Division
		{
			get { return division;  }
			set { division = value; }
		}

		private int problemID;
		private int featureID;
		private int subjectID;
		private float value;
		private DateTime lastupdated;
		private float difficulty;
		private float division;
	}
}
