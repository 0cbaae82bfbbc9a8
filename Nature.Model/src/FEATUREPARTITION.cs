/*
 * Describes one partition of a feature: a reference to the owning FEATURE object plus the
 * partition's own number, range, text and audit fields, all freely settable.
 */
using System;


namespace Nature.Model
{
	public class FEATUREPARTITION
	{
        public FEATUREPARTITION()
        {

        }
        public int FeaturepartitionID
		{
			get { return featurepartitionID;  }
			set { featurepartitionID = value; }
		}
		/// <summary>
		/// Holds a FEATURE reference rather than an id. It starts null, so reading
		/// Feature.FeatureID on a new partition throws NullReferenceException until Feature is
		/// assigned.
		/// </summary>
		public FEATURE Feature
		{
			get { return feature;  }
			set { feature = value; }
		}
		public int FeaturepartitionNumber
		{
			get { return featurepartitionNumber;  }
			set { featurepartitionNumber = value; }
		}
		/// <summary>
		/// These bounds are stored separately from the owning feature's Minimum and Maximum, and
		/// nothing keeps them inside that range.
		/// </summary>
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
		public string ExtProperties
		{
			get { return extProperties;  }
			set { extProperties = value; }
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
		public string FeaturepartitionCode
		{
			get { return featurepartitionCode;  }
			set { featurepartitionCode = value; }
		}

		private int featurepartitionID;
		private FEATURE feature;
		private int featurepartitionNumber ;
		private float minimum ;
		private float maximum ;
		private string extProperties = string.Empty;
		private string name = string.Empty;
		private string description = string.Empty;
		private DateTime lastupdated;
		private DateTime? created = null;
		private int createID ;
		/// <summary>
		/// Unlike the other text fields, featurepartitionCode has no initialiser and so starts as
		/// null.
		/// </summary>
		private string featurepartitionCode;
	}
}
