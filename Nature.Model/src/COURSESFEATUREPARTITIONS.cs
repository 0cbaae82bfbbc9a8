/*
 * Associates a course with a feature partition and stores a default weight and a last-update time
 * for that pairing, all as unchecked settable properties.
 */
using System;

namespace Nature.Model
{
	public class COURSESFEATUREPARTITIONS
	{
        public COURSESFEATUREPARTITIONS()
        {

        }
        public int CourseID
		{
			get { return courseID;  }
			set { courseID = value; }
		}
		public int FeaturepartitionID
		{
			get { return featurepartitionID;  }
			set { featurepartitionID = value; }
		}
		public float Defaultweight
		{
			get { return defaultweight;  }
			set { defaultweight = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}

		private int courseID;
		private int featurepartitionID;
		/// <summary>
		/// The weight is a float that starts at 0, with no range enforced.
		/// </summary>
		private float defaultweight;
		private DateTime lastupdated;
	}
}
