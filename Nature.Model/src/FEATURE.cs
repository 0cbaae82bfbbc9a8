/*
 * Describes a feature as mutable properties, with an enum naming its two kinds and value equality
 * on id and name. The range values Minimum, Maximum, ValueIncrement and DefaultValue are stored as
 * given, and nothing here keeps them consistent with each other.
 */
using System;


namespace Nature.Model
{
	public class FEATURE
	{
        public FEATURE()
        {

        }
        /// <summary>
        /// TYPE_LIST is 0 and TYPE_NUMBER is 1. Enumeration and Scalar are aliases with the same
        /// values, so (FEATURETYPE)1 equals both TYPE_NUMBER and Scalar, and converting such a
        /// value to a string may print either name.
        /// </summary>
        public enum FEATURETYPE { TYPE_LIST, TYPE_NUMBER, Enumeration = TYPE_LIST, Scalar = TYPE_NUMBER };

        /// <summary>
        /// Two features are equal when FeatureID and Name both match by case-sensitive ordinal
        /// comparison. Every other property, including Type and the range fields, is ignored, and a
        /// null or non-FEATURE argument yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var feature = obj as FEATURE;
            if (feature == null) return false;
            return (featureID == feature.FeatureID) && (name == feature.Name);
        }
        


        public int FeatureID
		{
			get { return featureID;  }
			set { featureID = value; }
		}
		public FEATUREFORMAT Featureformat
		{
			get { return featureformat;  }
			set { featureformat = value; }
		}
		public int FeatureNumber
		{
			get { return featureNumber;  }
			set { featureNumber = value; }
		}
		/// <summary>
		/// Type is a plain int rather than a FEATURETYPE, so comparing it with the enum needs a
		/// cast: Type == (int)FEATURETYPE.Scalar is the same test as Type == 1.
		/// </summary>
		public int Type
		{
			get { return type;  }
			set { type = value; }
		}
		public int SubjectSensitive
		{
			get { return subjectSensitive;  }
			set { subjectSensitive = value; }
		}
		public int UsePartitions
		{
			get { return usePartitions;  }
			set { usePartitions = value; }
		}
		public float Minimum
		{
			get { return minimum;  }
			set { minimum = value; }
		}
		public float Maximum
		{
			get { return maximum;  }
			set { maximum = value; }
		}
		public float ValueIncrement
		{
			get { return valueIncrement;  }
			set { valueIncrement = value; }
		}
		public float DefaultValue
		{
			get { return defaultValue;  }
			set { defaultValue = value; }
		}
		public int System
		{
			get { return system;  }
			set { system = value; }
		}
		public float Significance
		{
			get { return significance;  }
			set { significance = value; }
		}
		public string ExtPropertiesmeta
		{
			get { return extPropertiesmeta;  }
			set { extPropertiesmeta = value; }
		}
		public string Name
		{
			get { return name;  }
			set { name = value; }
		}
		public string Description
		{
			get { return description;  }
			set { description = value; }
		}
		public string Scripts
		{
			get { return scripts;  }
			set { scripts = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}
		public DateTime? Created
		{
			get { return created;  }
			set { created = value; }
		}
		public int CreateID
		{
			get { return createID;  }
			set { createID = value; }
		}
		public string FeatureCode
		{
			get { return featureCode;  }
			set { featureCode = value; }
		}

		private int featureID;
		private FEATUREFORMAT featureformat;
		private int featureNumber ;
		private int type ;
		private int subjectSensitive ;
		private int usePartitions ;
		/// <summary>
		/// All numeric range fields default to 0. Minimum is not checked against Maximum, and
		/// DefaultValue is not checked against either.
		/// </summary>
		private float minimum ;
		private float maximum ;
		private float valueIncrement ;
		private float defaultValue ;
		private int system ;
		private float significance ;
		private string extPropertiesmeta = string.Empty;
		private string name = string.Empty;
		private string description = string.Empty;
		private string scripts = string.Empty;
		private DateTime lastupdated;
		/// <summary>
		/// created starts null while lastupdated reads as DateTime.MinValue, so testing whether
		/// each is unset takes a different check.
		/// </summary>
		private DateTime? created = null;
		private string featureCode = string.Empty;
		private int createID ;
	}
}
